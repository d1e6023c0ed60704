/*
 * Shows the crash-landing ending. Init fetches and prepares the child nodes and hides the screen.
 * EnterScene dresses the avatar from the local profile and equipped hat, starts the text crawl,
 * grants the achievement and plays the music. The owner calls Process each frame to advance the
 * crawl and then wait for confirmation.
 */
using Godot;

namespace Atomcraft;

public partial class Ending_CrashLanding : TextureRect
{
	TextCrawlWithSizeFitter TextCrawl;
	Avatar Avatar;

	public void Init()
	{
		TextCrawl = GetNode<TextCrawlWithSizeFitter>("TextCrawl");
		TextCrawl.Init();

		Avatar = GetNode<Avatar>("Avatar");
		ActorType avatar_type = Data.ActorTypes.Get("Avatar");
		Avatar.Init(avatar_type);

		Hide();
	}

	public void EnterScene()
	{
		InterplanetaryTravel.SetFadeInDuration(1.0f);

		// Update avatar settings and headgear
		Avatar.UpdateSettings(Game.LocalProfile.AvatarSettings);

		// Set headgear from player's current equipped hat
		if (Game.LocalPlayerSnapshot != null)
		{
			// With no snapshot, the avatar keeps whatever headgear it already had.
			string equippedHatName = Game.LocalPlayerSnapshot.GetEquippedHatTypeName();
			if (!string.IsNullOrEmpty(equippedHatName))
			{
				HatType hatType = Data.HatTypes.Get(equippedHatName);
				Avatar.SetHeadgear(hatType);
			}
			else
			{
				// An empty hat name clears any headgear.
				Avatar.SetHeadgear(null);
			}
		}

		Show();
		TextCrawl.StartReadingInCrawlText(Tr("ENDING_CRASH_LANDING_CODA"));

		Achievements.Grant(Achievements.ENDING_1);
		Audio.Play(AudioCueTypes.MUSIC_ENDTHEME_PART3_CRASH);
	}

	public void Process(float delta)
	{
		if (!TextCrawl.IsTextFinished)
		{
			TextCrawl.Process(delta);
		}
		else if (Input.IsActionJustPressed("UI_ACCEPT"))
		{
			InterplanetaryTravel.SetFadeOutDuration(1.0f);
			// The one-second wait matches the fade-out set just above, so the exit to the main
			// menu happens after the fade.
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
