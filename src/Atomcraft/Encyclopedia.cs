/*
 * Runs the encyclopedia screen as a UI page that holds a periodic table and three material tabs,
 * and switches which of them is visible. Init finds the child nodes, wires the tab and close
 * buttons, and builds a static page list whose order other methods rely on by index. A tab press
 * stores the chosen page id, moves the highlight onto that button and calls OnOpen, which shows
 * the matching page and hides the others. Init must run before SetPlanetTypeID, GetTabForState or
 * Process.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class Encyclopedia : UIPage

{
	public override PageId ID { get; } = PageId.Encyclopedia;

	/// <summary>
	/// Set in Init, so SetPlanetTypeID only works after Init has run.
	/// </summary>
	private static Encyclopedia Instance;
	public static int PlanetTypeID { get; private set; }
	private EncyclopediaPageId EncyclopediaPageId;
	public static EncyclopediaPage CurrentPage;

	private Button ButtonElements;
	private Button ButtonSolids;
	private Button ButtonLiquids;
	private Button ButtonGases;
	private Button ButtonParticles;
	private Button ButtonAnomalies;
	private ColorRect TabSelector;
	private List<Button> TabButtons;

	private TextureButton TextureButtonClose;

	private static List<EncyclopediaPage> EncyclopediaPages;

	public static void SetPlanetTypeID(int planetTypeID)
	{
		PlanetTypeID = planetTypeID;
		// Re-runs OnOpen so the page on screen is opened again under the new PlanetTypeID.
		Instance.OnOpen();
	}

	public static PlanetType CurrentPlanetType => PlanetTypes.Get(PlanetTypeID);

	public override UIPage Init()
	{
		Instance = this;

		ButtonElements = GetNode<Button>("ButtonElements");
		ButtonSolids = GetNode<Button>("ButtonSolids");
		ButtonLiquids = GetNode<Button>("ButtonLiquids");
		ButtonGases = GetNode<Button>("ButtonGases");
		ButtonParticles = GetNode<Button>("ButtonParticles");
		ButtonAnomalies = GetNode<Button>("ButtonAnomalies");
		ButtonElements.Connect("pressed", new(this, nameof(OnButtonElementsPressed)));
		ButtonSolids.Connect("pressed", new(this, nameof(OnButtonSolidsPressed)));
		ButtonLiquids.Connect("pressed", new(this, nameof(OnButtonLiquidsPressed)));
		ButtonGases.Connect("pressed", new(this, nameof(OnButtonGasesPressed)));
		// OpenEncyclopediaPage indexes this list with (int)pageId, so its order must follow the
		// enum values: if Solids is 1, entry 1 must be ButtonSolids.
		TabButtons = new() { ButtonElements, ButtonSolids, ButtonLiquids, ButtonGases };
		
		TabSelector = GetNode<ColorRect>("TabSelector");
		EncyclopediaMaterials solids = GetNode<EncyclopediaMaterials>("Solids");
		solids.Init();
		solids.SetMaterialState(MaterialState.Solid);
		solids.SetEncyclopediaPageId(EncyclopediaPageId.Solids);
		EncyclopediaMaterials liquids = GetNode<EncyclopediaMaterials>("Liquids");
		liquids.Init();
		liquids.SetMaterialState(MaterialState.Liquid);
		liquids.SetEncyclopediaPageId(EncyclopediaPageId.Liquids);
		EncyclopediaMaterials gases = GetNode<EncyclopediaMaterials>("Gases");
		gases.Init();
		gases.SetMaterialState(MaterialState.Gas);
		gases.SetEncyclopediaPageId(EncyclopediaPageId.Gases);
		// GetTabForState reads entries 1 to 3 by position, so solids, liquids and gases must stay
		// in these slots.
		EncyclopediaPages = new()
		{
			GetNode<EncyclopediaPeriodicTable>("PeriodicTable").Init(),
			solids,
			liquids,
			gases
		};

		TextureButtonClose = GetNode<TextureButton>("TextureButtonClose");
		TextureButtonClose.Connect("pressed", new(this, nameof(OnButtonClosePressed)));

		return this;
	}
	public void OnButtonElementsPressed() => OpenEncyclopediaPage(EncyclopediaPageId.PeriodicTable);
	public void OnButtonSolidsPressed() => OpenEncyclopediaPage(EncyclopediaPageId.Solids);
	public void OnButtonLiquidsPressed() => OpenEncyclopediaPage(EncyclopediaPageId.Liquids);
	public void OnButtonGasesPressed() => OpenEncyclopediaPage(EncyclopediaPageId.Gases);
	public void OnButtonParticlesPressed() => OpenEncyclopediaPage(EncyclopediaPageId.Particles);
	public void OnButtonAnomaliesPressed() => OpenEncyclopediaPage(EncyclopediaPageId.Anomalies);
	void OpenEncyclopediaPage(EncyclopediaPageId pageId)
	{
		EncyclopediaPageId = pageId;
		int index = (int)pageId;
		Button button = TabButtons[index];
		// The -6 offset puts the selector 6 pixels up and left of the button. A button at (100,
		// 20) puts it at (94, 14).
		TabSelector.Position = new Vector2(button.Position.X, button.Position.Y) + new Vector2(-6, -6);
		OnOpen();
	}

	public static EncyclopediaMaterials GetTabForState(MaterialState materialState)
	{
		// Any state other than the three listed gives null.
		return materialState switch
		{
			MaterialState.Solid => (EncyclopediaMaterials)EncyclopediaPages[1],
			MaterialState.Liquid => (EncyclopediaMaterials)EncyclopediaPages[2],
			MaterialState.Gas => (EncyclopediaMaterials)EncyclopediaPages[3],
			_ => null,
		};
	}

	/// <summary>
	/// EncyclopediaPageId holds the enum's zero value until a tab is pressed. Each page is either
	/// opened and shown or closed and hidden.
	/// </summary>
	public override void OnOpen()
	{
		foreach (EncyclopediaPage page in EncyclopediaPages)
		{
			if (page.ID == EncyclopediaPageId)
			{
				CurrentPage = page;
				page.OnOpen();
				page.Show();
			}
			else
			{
				page.OnClose();
				page.Hide();
			}
		}
	}
	public override void OnClose() { }
	public override void OnLocalizationChanged()
	{

	}
	public void OnButtonClosePressed()
	{
		Game.UI.SetUIPage(PageId.Gameplay);
	}

	/// <summary>
	/// CurrentPage is only set once OnOpen has matched a page, so Process depends on that having
	/// happened.
	/// </summary>
	public override void Process(float delta) => CurrentPage.Process(delta);
}
