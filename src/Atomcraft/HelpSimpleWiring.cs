/*
 * Sets up a help page with a title and three example labels, each tied to a localization key, and
 * keeps the title in step with the current language. Init must run before any other member, since
 * the others use the label fields it fills. Init also wires the escape button so that pressing it
 * closes the help screen through HelpGuideSystem. OnOpen refreshes the title and shows the page,
 * and OnClose hides it and releases focus.
 */
using Godot;

namespace Atomcraft
{
	public partial class HelpSimpleWiring : HelpScreen
	{
		TextureRect Dimmer;
		Button ButtonEscape;
		LocalizedLabel LabelTipsPage;
		LocalizedLabel LabelExample1;
		LocalizedLabel LabelExample2;
		LocalizedLabel LabelExample3;
		LocalizedLabel LabelTitle;
		/// <summary>
		/// Title key passed to Init, kept so that Refresh can translate it again after a language
		/// change.
		/// </summary>
		string LocIdTitle;

		public override HelpGuideNodeId ID => HelpGuideNodeId.SimpleWiring;

		/// <summary>
		/// Children are looked up by their paths under this node. Init returns this so that callers
		/// can chain onto it.
		/// </summary>
		public override HelpSimpleWiring Init(string locIdTitle)
		{
			LocIdTitle = locIdTitle;
			Dimmer = GetNode<TextureRect>("Dimmer");
			LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_PIXEL_CRAFTING_1");
			LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_PIXEL_CRAFTING_2");
			LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_PIXEL_CRAFTING_3");
			LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_PIXEL_CRAFTING_4");
			LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LocIdTitle);
			ButtonEscape = GetNode<Button>("ButtonEscape");
			ButtonEscape.Pressed += OnButtonEscapePressed;
			return this;
		}

		public override void OnOpen()
		{
			Refresh();
			Visible = true;
		}

		public override void OnLocalizationChanged()
		{
			// Each label handles the change itself, then Refresh sets the title from Tr for the
			// new language.
			LabelTipsPage.OnLocalizationChanged();
			LabelExample1.OnLocalizationChanged();
			LabelExample2.OnLocalizationChanged();
			LabelExample3.OnLocalizationChanged();
			LabelTitle.OnLocalizationChanged();
			Refresh();
		}
		void OnButtonReturnToTitlePressed()
		{
			Refresh();
			Gameplay.CloseCurrentWindow();
		}

		public void OnButtonEscapePressed()
		{
            GD.Print("HelpSimpleWiring: Escape pressed, closing help book.");
            HelpGuideSystem.CloseHelpScreen();
        }

		/// <summary>
		/// Sets only the title here; the other labels get their text through their own
		/// OnLocalizationChanged calls.
		/// </summary>
		void Refresh()
		{
			LabelTitle.Text = Tr(LocIdTitle);
		}

		public override void OnClose()
		{
			ReleaseFocus();
			Visible = false;
		}
		public override void Process(float delta)
		{
		}
	}
}
