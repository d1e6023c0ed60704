using Godot;
using System.Collections.Generic;

namespace Atomcraft;

/// <summary>
/// The page from which users can join public Friend-Invite sessions directly.
/// </summary>
public partial class JoinGameMenu : UIPage
{
	#region Constants
	// Constants
	public override PageId ID { get; } = PageId.JoinGameMenu;
	#endregion
	#region References
	// References
	private Label LabelTitle;
	private List<JoinLobbyButton> LobbyButtons;
	private BasicButton ButtonBack;
	#endregion
	#region Private Variables
	// Localization IDs
	private const string LOC_ID_TITLE = "MENU_JOINGAME_TITLE";
	private const string LOC_ID_BACK = "MENU_JOINGAME_BUTTON_BACK";
	#endregion

	public override UIPage Init()
	{
		LabelTitle = GetNode<Label>("LabelTitle");
		LabelTitle.Text = Tr(LOC_ID_TITLE);

		LobbyButtons = [];
		// Exactly four slots, ButtonFriend_0 to ButtonFriend_3, must exist in the scene; any extra
		// friends with open sessions are not listed.
		for (int i = 0; i < 4; i++)
		{
			var lobbyButton = GetNode<JoinLobbyButton>($"ButtonFriend_{i}");
			lobbyButton.Init();
			lobbyButton.Hide();
			LobbyButtons.Add(lobbyButton);
		}

		ButtonBack = GetNode<BasicButton>("ButtonBack")
			.Init(LOC_ID_BACK);
		ButtonBack.Connect(Button.SignalName.Pressed, Callable.From(OnButtonBackPressed));
		return this;
	}

	public override void OnOpen()
	{
		// A lobby Steam asked to join before a profile was chosen is joined now that one is.
		if (Game.PendingLobbyId != null)
		{
			string lobbyId = Game.PendingLobbyId;
			Game.PendingLobbyId = null;
			Game.JoinLobby(lobbyId);
			return;
		}

		// Get open sessions
		IEnumerable<Steamworks.Friend> friends = Steamworks.SteamFriends.GetFriends();

		// Hide all buttons first
		foreach (var btn in LobbyButtons)
		{
			// Buttons shown on an earlier open keep stale friends unless hidden again here.
			btn.Hide();
		}

		// Show buttons which have open join sessions
		int activeCount = 0;
		foreach (var friend in friends)
		{
			// Stops once every slot is filled, so friends past the fourth open session are skipped
			// rather than overflowing the list.
			if (activeCount >= LobbyButtons.Count)
			{
				break;
			}
			// A friend counts as hosting only when the "lobby_id" rich presence key is set; this
			// value is what the button later hands to the client session.
			var lobby_id = friend.GetRichPresence("lobby_id");
			if (lobby_id != null)
			{
				var btn = LobbyButtons[activeCount];
				btn.ApplySettings(friend.Name, lobby_id);
				btn.Show();
				activeCount++;
			}
		}

		// Select button
		if (activeCount > 0)
		{
			// Slots fill from index zero, so the first button is visible whenever any session was
			// found.
			LobbyButtons[0].GrabFocus();
		}
		else
		{
			ButtonBack.GrabFocus();
		}
	}

	public override void OnClose()
	{
	}

	#region Localization
	private void OnButtonBackPressed()
	{
		Game.UI.SetUIPage(PageId.MultiplayerMenu);
	}

	public override void OnLocalizationChanged()
	{
		LabelTitle.Text = Tr(LOC_ID_TITLE);
		ButtonBack.OnLocalizationChanged();
	}
	#endregion
	public override void Process(float delta)
	{
	}
}
