/*
 * Shows the party ending. It uses the same crawl-then-confirm flow as the crash landing, and adds
 * a jumping player avatar and a group of friends. Process drives these every frame, even after the
 * text has finished.
 */
using Godot;

namespace Atomcraft;

public partial class Ending_Party : TextureRect
{
	TextCrawlWithSizeFitter TextCrawl;
	EndingAvatar PlayerAvatar;
	EndingFriends Friends;

	public void Init()
	{
		TextCrawl = GetNode<TextCrawlWithSizeFitter>("TextCrawl");
		TextCrawl.Init();
		PlayerAvatar = GetNode<EndingAvatar>("PlayerAvatar");
		PlayerAvatar.Init("Avatar", CharacterTypeIndex.Human);
		Friends = GetNode<EndingFriends>("Friends");
		Friends.Init();
		Hide();
	}

	public void EnterScene()
	{
		InterplanetaryTravel.SetFadeInDuration(1.0f);

		// Update avatar settings and headgear
		PlayerAvatar.Avatar.UpdateSettings(Game.LocalProfile.AvatarSettings);
		// The jump starts before the hat is applied, so headgear changes on an avatar that is
		// already moving.
		PlayerAvatar.StartJumpingToNewTarget();

		// Set headgear from player's current equipped hat
		if (Game.LocalPlayerSnapshot != null)
		{
			string equippedHatName = Game.LocalPlayerSnapshot.GetEquippedHatTypeName();
			if (!string.IsNullOrEmpty(equippedHatName))
			{
				HatType hatType = Data.HatTypes.Get(equippedHatName);
				PlayerAvatar.Avatar.SetHeadgear(hatType);
			}
			else
			{
				PlayerAvatar.Avatar.SetHeadgear(null);
			}
		}

		Show();
		TextCrawl.StartReadingInCrawlText(Tr("ENDING_PARTY_CODA"));
		Friends.EnterScene();

		Achievements.Grant(Achievements.ENDING_3);
		Audio.Play(AudioCueTypes.MUSIC_ENDTHEME_PART3_PARTY);
	}

	public void Process(float delta)
	{
		// These run before the crawl check, so the scene stays animated while it waits for input.
		Friends.Process(delta);
		PlayerAvatar.Process(delta);

		if (!TextCrawl.IsTextFinished)
		{
			TextCrawl.Process(delta);
		}
		else if (Input.IsActionJustPressed("UI_ACCEPT"))
		{
			// The fade-out duration matches the timer's one-second wait. The timer frees itself
			// after it returns to the main menu.
			InterplanetaryTravel.SetFadeOutDuration(1.0f);
			var fadeoutTimer = new Timer() { OneShot = true, WaitTime = 1 };
			AddChild(fadeoutTimer);
			fadeoutTimer.Start();
			fadeoutTimer.Timeout += () =>
			{
				Game.Instance.ExitToMainMenu();
				fadeoutTimer.QueueFree();
			};
		}
	}
}
