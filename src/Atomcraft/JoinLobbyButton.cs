using Godot;
namespace Atomcraft;

/// <summary>
/// Represents a friend's open game that players can join.
/// </summary>
public partial class JoinLobbyButton : Button
{
	#region References
	// References
	private Label Label;
	#endregion
	#region Private Variables
	private string LobbyIdstr;
	#endregion

	public void Init()
	{
		Label = GetNode<Label>("Label");
		Connect(SignalName.Pressed, Callable.From(OnButtonPressed));
	}

	public void ApplySettings(string friendName, string lobbyIdstr)
	{
		Label.Text = friendName;
		LobbyIdstr = lobbyIdstr;
	}

	private void OnButtonPressed()
	{
		// Uses the lobby id string exactly as read from the friend's rich presence; it is empty
		// until ApplySettings runs.
		Game.StartClientSession(LobbyIdstr);
	}
}
