/*
 * Lets the player pick one of four heating temperatures for a set of grid cells collected
 * beforehand. On accept, it writes the material id mapped to the chosen index into each of those
 * cells in the simulation field. Callers fill the static cell list through AddPositionToList after
 * Init has created it. The buttons set SelectedTemperatureIndex, and both accept and close empty
 * the list before closing the window. All state is static, so it is shared by every instance and
 * kept between openings.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class SelectBitsOfHeatingElementTemperatureWindow : UIWindow
{
	private static Button ButtonAccept;
	private static TextureButton CloseButton;
	private static LocalizedLabel LabelTitle;
	private static LocalizedLabel LabelCurrentTemperature;
	private static LocalizedLabel LabelAcceptButton;

	/// <summary>
	/// Key into both dictionaries; nothing here resets it, so it keeps its last value across
	/// openings.
	/// </summary>
	static int SelectedTemperatureIndex = 0; 

	/// <summary>
	/// Button index to the temperature shown on that button and in the current-temperature label;
	/// for example, pressing Button3 selects index 2 and shows 1500 through Temperature.
	/// </summary>
	static Dictionary<int, short> TemperatureIndexToHeat = new Dictionary<int, short>()
	{
		{0, 500},
		{1, 1000},
		{2, 1500},
		{3, 2000},
	};

	/// <summary>
	/// Looked up with SelectedTemperatureIndex on accept; an index with no entry leaves the field
	/// unchanged.
	/// </summary>
	static Dictionary<int, short> TemperatureIndexToMaterialTypeId = new Dictionary<int, short>();

	static List<LocalizedLabel> TemperatureLabels = new List<LocalizedLabel>();

	/// <summary>
	/// Null until Init runs, so AddPositionToList, ClearPositionList and ProgrammableCellCount need
	/// Init to have been called first.
	/// </summary>
	static private List<Vector2I> ProgrammableCells;

	public override WindowId ID { get => WindowId.SelectBitsOfHeatingElementTemperatureWindow; }

    public static int ProgrammableCellCount { get => ProgrammableCells.Count; }

	public static void ClearPositionList()
	{
		ProgrammableCells.Clear();
	}

	public static void AddPositionToList(Vector2I position)
	{
		ProgrammableCells.Add(position);
	}
			

	public override SelectBitsOfHeatingElementTemperatureWindow Init()
	{
		GD.Print($"SelectBitsOfHeatingElementTemperatureWindow.Init()");

		CloseButton = GetNode<TextureButton>("CloseButton");
		CloseButton.Pressed += OnCloseButtonPressed;

		LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("MAT_SOLID_HEATING_ELEMENT");
		LabelCurrentTemperature = GetNode<LocalizedLabel>("LabelCurrentTemperature").Init("SELECT_HEATING_ELEMENT_WINDOW_CURRENT_TEMPERATURE");


		ButtonAccept = GetNode<Button>("ButtonAccept");
		ButtonAccept.Pressed += OnPressedButtonAccept;
		LabelAcceptButton = ButtonAccept.GetNode<LocalizedLabel>("Label").Init("SELECT_MATERIAL_WINDOW_ACCEPT_BUTTON");

		// This runs before TemperatureLabels is rebuilt below, so the button labels get their text
		// only on OnOpen.
		OnLocalizationChanged();

		ProgrammableCells = new List<Vector2I>();
		TemperatureLabels = new List<LocalizedLabel>();

		for (int i = 0; i < 4; i++)
		{
			// Copied on each pass so each lambda captures its own index; capturing i directly
			// would give every button the value 4 left after the loop.
			int buttonIndex = i;
			Button button = GetNode<Button>($"Button{buttonIndex+1}");
			LocalizedLabel label = button.GetNode<LocalizedLabel>("Label");
			TemperatureLabels.Add(label);

			button.Pressed += () => { 
				GD.Print($"SelectBitsOfHeatingElementTemperatureWindow->ButtonTemperature{buttonIndex}.Pressed"); 
				SetCurrentTemperature(buttonIndex);
			};
		}

		return this;
	}

	public void SetCurrentTemperature(int index)
	{
		// An unknown index keeps the previous selection and shows "???" in place of %1.
		if (TemperatureIndexToHeat.TryGetValue(index, out var temperature))
		{
			GD.Print($"SetCurrentTemperature({index}) => {temperature}");
			SelectedTemperatureIndex = index;
			LabelCurrentTemperature.Text = Tr("SELECT_HEATING_ELEMENT_WINDOW_CURRENT_TEMPERATURE").Replace("%1", new Temperature(temperature).ToString());
		}
		else
		{
			LabelCurrentTemperature.Text = Tr("SELECT_HEATING_ELEMENT_WINDOW_CURRENT_TEMPERATURE").Replace("%1", "???");
		}

	}

	void OnCloseButtonPressed()
	{
		ClearPositionList();
	   	Gameplay.CloseCurrentWindow();
	}
	
	private void OnPressedButtonAccept()
	{
		if (TemperatureIndexToMaterialTypeId.TryGetValue(SelectedTemperatureIndex, out var materialId))
		{
			foreach(var cell in ProgrammableCells)
			{
				Simulation.CurrentState.Field.Set(cell.X, cell.Y, materialId);
			}
		}
		// The list is cleared whether or not anything was written, so a later accept does nothing
		// until positions are added again.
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
