/*
 * Shows the end-of-demo page, with a Continue button that returns to gameplay and a flashing
 * wishlist button. Opening it pauses the server when not online, and closing it unpauses. Init
 * must run first, because OnOpen and Process use the buttons it fetches.
 */
using Godot;

namespace Atomcraft;
public partial class DemoCompletionScreen : UIPage
{
	public static DemoCompletionScreen Instance { get; private set; }
	public override PageId ID { get; } = PageId.DemoCompletionScreen;

	private BasicButton ButtonContinue;
	private BasicButton ButtonWishlist;

	public override UIPage Init()
	{
		// Instance stays null until Init runs.
		Instance = this;

		ButtonContinue = GetNode<BasicButton>("ButtonContinue");
		ButtonContinue.Init("MENU_IN_GAME_BUTTON_CONTINUE");
		ButtonContinue.Connect(BasicButton.SignalName.Pressed, new Callable(this, nameof(OnButtonContinuePressed)));

		ButtonWishlist = GetNode<BasicButton>("ButtonWishlist");
		ButtonWishlist.Init("MENU_MAIN_BUTTON_WISHLIST");
		// Game.Instance must already exist when Init runs.
		ButtonWishlist.Pressed += Game.Instance.OnButtonWishlistPressed;
		ButtonWishlist.SetLabelFlashing(true);

		return this;
	}

	private void OnButtonContinuePressed()
	{
		GD.Print("Continue button pressed");
		Game.UI.SetUIPage(PageId.Gameplay, false);
	}

	public override void OnOpen()
	{
		// Online sessions keep running; only an offline game pauses.
		if (!Game.IsOnline)
		{
			Game.Server.SetPaused(true);
		}

		ButtonContinue.GrabFocus();
	}

	public override void OnClose()
	{
		if (!Game.IsOnline)
		{
			Game.Server.SetPaused(false);
		}
	}

	public override void OnLocalizationChanged()
	{
	}

	public override void Process(float delta)
	{
		// Passes the frame delta on to the wishlist button.
		ButtonWishlist.Process(delta);
	}
}
