/*
 * Shows loading progress as a page. Init stores the one instance in the static Instance field,
 * OnOpen resets the label, bar and spaceship, and SetProgress then updates all three from a
 * fraction, so OnOpen should run before progress arrives.
 */
using Godot;
using System;

namespace Atomcraft;

/// <summary>
/// The loading screen that appears when trying to get into a game.
/// </summary>
public partial class LoadingScreen : UIPage
{
	#region Constants
	// Constants
	public override PageId ID { get; } = PageId.Loading;
	#endregion
	#region References
	// Groups
	public static LoadingScreen Instance;

	// References
	private LocalizedLabel LabelProgress;
	private TextureProgressBar ProgressBar;
	private CrashingSpaceship CrashingSpaceship;
	private FrontendStars Stars;
	#endregion

	public override UIPage Init()
	{
		// Only the first page initialised becomes Instance; a later one returns null with its
		// references unset.
		if (Instance != null)
		{
			GD.PrintErr($"Gameplay instance already exists!");
			return null;
		}
		Instance = this;

		LabelProgress = GetNode<LocalizedLabel>("LabelProgress").Init();
		ProgressBar = GetNode<TextureProgressBar>("ProgressBar");
		CrashingSpaceship = GetNode<CrashingSpaceship>("CrashingSpaceship").Init();
		Stars = GetNode<FrontendStars>("Stars").Init();
		return this;
	}

	public void SetProgress(float progress)
	{
		// For example, progress 0.37 gives "37", which replaces %1 in the localized MENU_LOADING
		// text.
		string percent = $"{progress * 100f:0}";
		LabelProgress.Text = Tr("MENU_LOADING").Replace("%1", percent);
		ProgressBar.Value = progress * 100f;
		CrashingSpaceship.SetCrashProgress(progress);
	}

	public override void OnOpen()
	{
		Show();
		// The text is cleared rather than set to 0%, so none shows until the first SetProgress.
		LabelProgress.Text = "";
		ProgressBar.Value = 0;
		CrashingSpaceship.OnStartCrash();
	}

	public override void OnClose()
	{
		Hide();
	}

	public override void OnLocalizationChanged()
	{
		LabelProgress.OnLocalizationChanged();
	}

	public override void Process(float delta)
	{
	}
}
