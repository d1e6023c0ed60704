/*
 * Builds the spaceship interior page: Init finds its child nodes, sets up three repairable ship
 * systems with their repair costs and tooltip settings, and wires the exit button back to
 * gameplay. OnOpen refreshes localized text, shows the artifact detector dialog while no quest
 * step is active, and pauses the local server when offline. OnClose unpauses it, so the two calls
 * must run in pairs. Each frame, Process hides the shared tooltip and then steps every repairable,
 * the dialog and the menu.
 */
using Godot;

using System.Collections.Generic;

namespace Atomcraft;

public partial class SpaceshipInterior : UIPage
{
	public override PageId ID { get; } = PageId.SpaceshipInterior;

	private Button ButtonExit;

	private List<SpaceshipRepairable> Repairables = new List<SpaceshipRepairable>();

	private SpaceshipMenu SpaceshipMenu;

	private TooltipRepair TooltipRepair;

	private ArtifactDetectorDialog ArtifactDetectorDialog;

	/// <summary>
	/// Static so other classes can reach this page's tooltip; it stays null until Init sets it.
	/// </summary>
	public static Tooltip Tooltip { get; private set; }

	public override UIPage Init()
	{
		ButtonExit = GetNode<Button>("ButtonExit");
		ButtonExit.Connect("pressed", new Callable(this, nameof(OnButtonClosePressed)));

		if (Game.VERBOSE)
			GD.Print("SpaceshipInterior.Init " + ButtonExit);

		SpaceshipMenu = GetNode<SpaceshipMenu>("SpaceshipMenu").Init();
		
		# region Repairables
		// Each system is found by node name and set up with its settings before it joins the list
		// that Process and the hover queries walk.
		var engine = GetNode<SpaceshipRepairable>("Engine");
		engine.Init(new SpaceshipSystemSettings(){
			SystemName = "Engine",
			LocIdRepairMsg = "TOOLTIP_REPAIR_ENGINE",
			RepairMsgOffset = new Vector2(-100, -150),
			RepairCosts = new Dictionary<short, int>{
				{Materials.SILICON, 64}
			}
		});
		Repairables.Add(engine);

		var navigation = GetNode<SpaceshipRepairable>("Navigation");
		navigation.Init(new SpaceshipSystemSettings()
		{
			SystemName = "Navigation",
			LocIdRepairMsg = "TOOLTIP_REPAIR_NAVIGATION",
			RepairMsgOffset = new Vector2(-450, -50),
			TargetPage = PageId.SpaceshipNavigation,
			RepairCosts = new Dictionary<short, int>{
				{Materials.SILICON, 64}
			}
		});
		Repairables.Add(navigation);

		var materialsScience = GetNode<SpaceshipRepairable>("MaterialsScience");
		materialsScience.Init(new SpaceshipSystemSettings()
		{
			SystemName = "MaterialsScience",
			LocIdRepairMsg = "TOOLTIP_REPAIR_MATERIALS_SCIENCE",
			RepairMsgOffset = new Vector2(-100, -150),
			TargetPage = PageId.SpaceshipNavigation,
			RepairCosts = new Dictionary<short, int>{
				{Materials.WATER, 1}
			}
		});
		Repairables.Add(materialsScience);
		
		
		#endregion

		Tooltip = GetNode<Tooltip>("Tooltip").Init();

		TooltipRepair = GetNode<TooltipRepair>("TooltipRepair");
		TooltipRepair.Init();

		ArtifactDetectorDialog = GetNode<ArtifactDetectorDialog>("ArtifactDetectorDialog").Init();

		return this;
	}

	public override void OnOpen()
	{
		// Runs the same refresh as a language change, so labels are current each time the page
		// opens.
		OnLocalizationChanged();

		// Until the quest has started, the ship's scanner offers the artifact detector.
		if (Game.LocalQuestStep == QuestStep.None)
			ArtifactDetectorDialog.ShowDialog();

		// Pausing happens only in offline play; OnClose undoes it under the same check.
		if(!Game.IsOnline)
			Game.Server.SetPaused(true);
	}

	public override void OnClose()
	{
		if (!Game.IsOnline)
			Game.Server.SetPaused(false);
	}

	public override void OnLocalizationChanged()
	{
		SpaceshipMenu.OnLocalizationChanged();

		Tooltip.OnLocalizationChanged();
	}

	public void OnButtonClosePressed()
	{
		if (Game.VERBOSE)
			GD.Print("SpaceshipInterior.OnClosePressed");

		Game.UI.SetUIPage(PageId.Gameplay, false);
	}

    private SpaceshipRepairable JustHoveredRepairable
    {
        // Returns the first unfixed repairable, in list order, whose just-hovered flag is set, or
        // null if none is.
        get
		{
			foreach (var repairable in Repairables)
				if(repairable.IsJustHovered && !repairable.IsFixed)
					return repairable;
			return null;
        }
    }

    private bool IsAnythingHovered
    {
        get
		{
			foreach (var repairable in Repairables)
				if(repairable.IsHovered && !repairable.IsFixed)
					return true;
			return false;
        }
    }

	public override void Process(float delta)
    {
		// Hidden first each frame, so the tooltip stays hidden unless something later in this
		// frame shows it again.
		Tooltip.Hide();

		foreach (var repairable in Repairables)
			repairable.Process(delta);

		ArtifactDetectorDialog.Process(delta);
		SpaceshipMenu.Process(delta);
    }
}
