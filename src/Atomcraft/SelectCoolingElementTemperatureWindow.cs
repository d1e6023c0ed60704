/*
 * Lets the player choose one of three cooling-element temperatures, then on accept sets every
 * queued cell in the simulation field to the matching cooling-element material. Positions are
 * queued through the static AddPositionToList once Init has created the list. Button presses set
 * SelectedTemperatureIndex, which accept maps to a material id. Both accept and close clear the
 * queue before closing. All fields are static, so the selection and queued cells are shared by
 * instances and survive reopening.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class SelectCoolingElementTemperatureWindow : UIWindow
{
	private static Button ButtonAccept;
	private static TextureButton CloseButton;
	private static LocalizedLabel LabelTitle;
	private static LocalizedLabel LabelCurrentTemperature;
	private static LocalizedLabel LabelAcceptButton;

	static int SelectedTemperatureIndex = 0; 

	/// <summary>
	/// Keys 0 to 2, each also a key in TemperatureIndexToMaterialTypeId; per the comments below, a
	/// lower value gives more heat transfer.
	/// </summary>
	static Dictionary<int, short> TemperatureIndexToHeat = new Dictionary<int, short>()
	{
		{0, 0}, // max heat transfer
		{1, 150},
		{2, 273}, // min heat transfer
	};

	/// <summary>
	/// Shares keys with TemperatureIndexToHeat, so selecting index 1 shows 150 and accept writes
	/// COOLING_ELEMENT_150.
	/// </summary>
	static Dictionary<int, short> TemperatureIndexToMaterialTypeId = new Dictionary<int, short>()
	{
		{0, Materials.COOLING_ELEMENT},
		{1, Materials.COOLING_ELEMENT_150},
		{2, Materials.COOLING_ELEMENT_273},
	};

	static List<LocalizedLabel> TemperatureLabels = new List<LocalizedLabel>();

	/// <summary>
	/// Null until Init runs; AddPositionToList, ClearPositionList and ProgrammableCellCount depend
	/// on Init having been called.
	/// </summary>
	static private List<Vector2I> ProgrammableCells;

	public override WindowId ID { get => WindowId.SelectCoolingElementTemperatureWindow; }

    public static int ProgrammableCellCount { get => ProgrammableCells.Count; }

	public static void ClearPositionList()
	{
		ProgrammableCells.Clear();
	}

	public static void AddPositionToList(Vector2I position)
	{
		ProgrammableCells.Add(position);
	}
			

	public override SelectCoolingElementTemperatureWindow Init()
	{
		GD.Print($"SelectCoolingElementTemperatureWindow.Init()");

		CloseButton = GetNode<TextureButton>("CloseButton");
		CloseButton.Pressed += OnCloseButtonPressed;

		LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("MAT_SOLID_COOLING_ELEMENT");
		LabelCurrentTemperature = GetNode<LocalizedLabel>("LabelCurrentTemperature").Init("SELECT_COOLING_ELEMENT_WINDOW_CURRENT_TEMPERATURE");


		ButtonAccept = GetNode<Button>("ButtonAccept");
		ButtonAccept.Pressed += OnPressedButtonAccept;
		LabelAcceptButton = ButtonAccept.GetNode<LocalizedLabel>("Label").Init("SELECT_MATERIAL_WINDOW_ACCEPT_BUTTON");

		// This runs before TemperatureLabels is rebuilt below, so the button captions are filled
		// only when OnOpen calls this again.
		OnLocalizationChanged();

		ProgrammableCells = new List<Vector2I>();
		TemperatureLabels = new List<LocalizedLabel>();

		// The bound 3 matches the node names Button1 to Button3 and the dictionary keys 0 to 2.
		for (int i = 0; i < 3; i++)
		{
			// A per-pass copy so each closure keeps its own index instead of the shared loop
			// variable, which ends at 3.
			int buttonIndex = i;
			Button button = GetNode<Button>($"Button{buttonIndex+1}");
			LocalizedLabel label = button.GetNode<LocalizedLabel>("Label");
			TemperatureLabels.Add(label);

			button.Pressed += () => { 
				GD.Print($"SelectCoolingElementTemperatureWindow->ButtonTemperature{buttonIndex}.Pressed"); 
				SetCurrentTemperature(buttonIndex);
			};
		}

		return this;
	}

	public void SetCurrentTemperature(int index)
	{
		// An index outside the map keeps the previous selection and shows "???" in the label.
		if (TemperatureIndexToHeat.TryGetValue(index, out var temperature))
		{
			GD.Print($"SelectCoolingElementTemperatureWindow->SetCurrentTemperature({index}) => {temperature}");
			SelectedTemperatureIndex = index;
			LabelCurrentTemperature.Text = Tr("SELECT_COOLING_ELEMENT_WINDOW_CURRENT_TEMPERATURE").Replace("%1", new Temperature(temperature).ToString());
		}
		else
		{
			LabelCurrentTemperature.Text = Tr("SELECT_COOLING_ELEMENT_WINDOW_CURRENT_TEMPERATURE").Replace("%1", "???");
		}

	}

	void OnCloseButtonPressed()
	{
		ClearPositionList();
	   	Gameplay.CloseCurrentWindow();
	}
	
	private void OnPressedButtonAccept()
	{
		// For example, after pressing Button3 the index is 2, and each queued cell becomes
		// COOLING_ELEMENT_273.
		if (TemperatureIndexToMaterialTypeId.TryGetValue(SelectedTemperatureIndex, out var materialId))
		{
			foreach(var cell in ProgrammableCells)
			{
				Simulation.CurrentState.Field.Set(cell.X, cell.Y, materialId);
			}
		}
		// Cleared after writing, so the same cells are not written again on the next accept.
		ClearPositionList();
	   	Gameplay.CloseCurrentWindow();
	}

    public override void OnOpen()
    {
		OnLocalizationChanged();
    }

    public override void OnClose()
    {
    }

    public override void OnLocalizationChanged()
    {
		LabelTitle.OnLocalizationChanged();
		LabelCurrentTemperature.OnLocalizationChanged();
		LabelAcceptButton.OnLocalizationChanged();
		// Label i shows the temperature stored under key i, so the on-screen button order follows
		// the dictionary keys.
		for (int index=0; index<TemperatureLabels.Count; index++)
		{
			if (TemperatureIndexToHeat.TryGetValue(index, out var temperature))
			{
				TemperatureLabels[index].Text = new Temperature(temperature).ToString();
			}
		}
    }

    public override void Process(float delta)
    {
    }
}
