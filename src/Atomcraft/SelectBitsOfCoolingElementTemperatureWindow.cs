/*
 * Lets the player pick one of three cooling element temperatures and apply it to a batch of field
 * cells. Callers queue cells with AddPositionToList, and each of the three temperature buttons
 * calls SetCurrentTemperature. Accept writes the material id for the selected index into every
 * queued cell of the current simulation field. Both Accept and Close empty the queue and close the
 * window. All state is static, so every instance shares it and it persists between openings.
 */
using Atomcraft;
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class SelectBitsOfCoolingElementTemperatureWindow
    : UIWindow
{
    public override WindowId ID { get => WindowId.SelectBitsOfCoolingElementTemperatureWindow; }
    static Button ButtonAccept;
    static TextureButton CloseButton;
    /// <summary>
    /// Not reset by OnOpen, so a reopened window keeps the last choice. It starts at index 0, the
    /// zero-heat entry.
    /// </summary>
    static int SelectedTemperatureIndex = 0;
    /// <summary>
    /// Keys 0 to 2 match the nodes Button1 to Button3 and the material table below. The values are
    /// the heat shown on labels.
    /// </summary>
    static Dictionary<int, short> TemperatureIndexToHeat = new Dictionary<int, short> {
        { 0, 0 },
		{ 1, 150 },
		{ 2, 273 }
	};
    /// <summary>
    /// Shares its indexes with the heat table; for example, index 1 writes COOLING_ELEMENT_150 into
    /// the field.
    /// </summary>
    static Dictionary<int, short> TemperatureIndexToMaterialTypeId = new Dictionary<int, short> {
        { 0, Materials.COOLING_ELEMENT },
        { 1, Materials.COOLING_ELEMENT_150 },
        { 2, Materials.COOLING_ELEMENT_273 }
    };
    static List<LocalizedLabel> TemperatureLabels = new List<LocalizedLabel>();
    static LocalizedLabel LabelTitle;
    static LocalizedLabel LabelCurrentTemperature;
    static LocalizedLabel LabelAcceptButton;



    /// <summary>
    /// Null until Init runs, so ProgrammableCellCount and the add and clear helpers work only after
    /// Init. Duplicate positions are kept and simply set twice.
    /// </summary>
    static List<Vector2I> ProgrammableCells;
    public static int ProgrammableCellCount { get => ProgrammableCells.Count; }

    public static void ClearPositionList() => ProgrammableCells.Clear();
    public static void AddPositionToList(Vector2I position) => ProgrammableCells.Add(position);

    public override SelectBitsOfCoolingElementTemperatureWindow Init()
    {
        GD.Print("SelectBitsOfCoolingElementTemperatureWindow.Init()");
        CloseButton = GetNode<TextureButton>("CloseButton");
        CloseButton.Pressed += OnCloseButtonPressed;
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("MAT_SOLID_COOLING_ELEMENT");
        LabelCurrentTemperature = GetNode<LocalizedLabel>("LabelCurrentTemperature").Init("SELECT_COOLING_ELEMENT_WINDOW_CURRENT_TEMPERATURE");
        ButtonAccept = GetNode<Button>("ButtonAccept");
        ButtonAccept.Pressed += OnPressedButtonAccept;
        LabelAcceptButton = ButtonAccept.GetNode<LocalizedLabel>("Label").Init("SELECT_MATERIAL_WINDOW_ACCEPT_BUTTON");

        // Runs before TemperatureLabels is rebuilt, so on the first Init the button texts are
        // still empty; OnOpen fills them later.
        OnLocalizationChanged();
        ProgrammableCells = new List<Vector2I>();

        TemperatureLabels = new List<LocalizedLabel>();
        for (int i = 0; i < 3; i++)
        {
            // A fresh copy per pass, so each Pressed lambda captures its own index rather than the
            // shared loop variable.
            int buttonIndex = i;
            Button buttonTemperature = GetNode<Button>($"Button{buttonIndex + 1}");
            LocalizedLabel localizedLabelTemperature = buttonTemperature.GetNode<LocalizedLabel>("Label");
            TemperatureLabels.Add(localizedLabelTemperature);
            buttonTemperature.Pressed += () =>
            {
                GD.Print($"SelectBitsOfCoolingElementTemperatureWindow->ButtonTemperature{buttonIndex}.Pressed");
                SetCurrentTemperature(buttonIndex);
            };
        }

        return this;
    }

    public void SetCurrentTemperature(int index)
    {
        if (TemperatureIndexToHeat.TryGetValue(index, out var temperature))
        {
            GD.Print($"SelectBitsOfCoolingElementTemperatureWindow->SetCurrentTemperature({index}) => {temperature}");
            SelectedTemperatureIndex = index;
            // Replaces the "%1" placeholder in the translated text with the formatted temperature.
            // An unknown index shows ??? and leaves the previous selection in place.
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

    void OnPressedButtonAccept()
    {
        // If the index has no material entry, no cell changes, but the queue is still cleared and
        // the window closed.
        if (TemperatureIndexToMaterialTypeId.TryGetValue(SelectedTemperatureIndex, out var materialType))
        {
            foreach (var position in ProgrammableCells)
            {
                Simulation.CurrentState.Field.Set(position.X, position.Y, materialType);
            }
        }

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
        // Label i gets the heat for index i; for example, label 2 shows 273 formatted by
        // Temperature.
        for (int i = 0; i < TemperatureLabels.Count; i++)
        {
            if (TemperatureIndexToHeat.TryGetValue(i, out var temperature))
            {
                TemperatureLabels[i].Text = new Temperature(temperature).ToString();
            }
        }
    }

    public override void Process(float delta)
    {

    }
}
