/*
 * Runs a staged reveal in which the backing fades in, then a localized text crawl plays, then the
 * detector animation fades in, and finally a button appears. Each stage starts from the previous
 * stage's tween Finished event or crawl callback, so the order is fixed by those hooks. Pressing
 * the button closes the dialog, sends the quest step and returns to the gameplay page. Init must
 * run before ShowDialog.
 */
using Godot;

namespace Atomcraft
{
	public partial class ArtifactDetectorDialog : Control
	{
		TextureRect					Backing;
		TextCrawl					TextCrawl;
		AnimatedSprite2D			ArtifactDetectorAnim;
		Button						ButtonGetArtifactDetector;

		/// <summary>
		/// Caches the child nodes and hides them, so ShowDialog can assume a blank state; it
		/// returns this so it can be chained after GetNode.
		/// </summary>
		public ArtifactDetectorDialog Init()
		{
			Backing		= GetNode<TextureRect>("Backing");

			TextCrawl	= GetNode<TextCrawl>("TextCrawl").Init();
			TextCrawl.Text		= "";

			ArtifactDetectorAnim		= GetNode<AnimatedSprite2D>("ArtifactDetectorAnim");
			ArtifactDetectorAnim.Hide();

			ButtonGetArtifactDetector	= GetNode<Button>("ButtonGetArtifactDetector");
			ButtonGetArtifactDetector.Connect(Button.SignalName.Pressed, Callable.From(OnButtonGetArtifactDetectorPressed));
			ButtonGetArtifactDetector.Hide();

			Hide();

			return this;
		}

		public void OnBackingFadeInFinished()
		{
			string txt				= Tr("TEXT_CRAWL_SCANNER");

			// The crawl is allowed to be skipped, and it calls OnTextCrawlFinished when done,
			// which starts the next stage.
			TextCrawl.StartReadingInCrawlText(txt, 0.04f, OnTextCrawlFinished, allowSkip: true);
		}

		public void OnTextCrawlFinished()
		{
			ArtifactDetectorAnim.Show();

			ArtifactDetectorAnim.Play("default");

			ArtifactDetectorAnim.Modulate = Consts.TRANSPARENT_WHITE;

			Tween tween							= ArtifactDetectorAnim.CreateTween();

			// Animates only the alpha channel, to 1 over one second, from the value set just
			// above.
			tween.TweenProperty(ArtifactDetectorAnim, "modulate:a", 1.0f, 1.0f)
				.SetTrans(Tween.TransitionType.Sine)
				.SetEase(Tween.EaseType.InOut);

			tween.Finished						+= OnArtifactDetectorFadeInFinished;
		}

		public void OnArtifactDetectorFadeInFinished()
		{
			ButtonGetArtifactDetector.Show();

			ButtonGetArtifactDetector.GrabFocus();
		}

		public void OnButtonGetArtifactDetectorPressed()
		{
			Hide();

			ClientMsg_QuestStep.SendMessage(QuestStep.GotArtifactDetector, Game.LocalPlayerId, Game.Tick);

			Game.UI.SetUIPage(PageId.Gameplay, false);
		}

		public void ShowDialog()
		{
			// Resets every stage first, so a second opening replays the full sequence instead of
			// showing the button straight away.
			Backing.Hide();

			TextCrawl.Text		= "";

			ArtifactDetectorAnim.Hide();
			
			ButtonGetArtifactDetector.Hide();

			Show();

			Backing.Modulate = Consts.TRANSPARENT_BLACK;
			Backing.Show();

			Tween tween							= Backing.CreateTween();

			// The backing stops at 0.75 alpha, so the game stays partly visible behind it.
			tween.TweenProperty(Backing, "modulate:a", 0.75f, 1.0f)
				.SetTrans(Tween.TransitionType.Sine)
				.SetEase(Tween.EaseType.InOut);

			tween.Finished						+= OnBackingFadeInFinished;
		}

		/// <summary>
		/// Godot does not call this method itself, because it is not _Process, so the owner must
		/// forward delta each frame for the crawl to advance.
		/// </summary>
		public void Process(float delta)
		{
			TextCrawl.Process(delta);
		}
	}
}
