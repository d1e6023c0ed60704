/*
 * The periodic table page of the encyclopedia. Init binds one child node per entry in
 * Groupings.AllElements, and OnOpen refreshes each of them. ShowAtom fills the detail labels and
 * splits a 32×32 grid into nucleus cells and electron cells. Process then redraws randomly placed
 * protons, neutrons and electrons on those cells every 0.05 seconds, which makes the particles
 * flicker.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class EncyclopediaPeriodicTable : EncyclopediaPage
{
    public override EncyclopediaPageId ID { get; set; }
    private List<EncyclopediaElement> Elements;
    private TileMapLayer SubatomicTileMap;
    private ColorRect AtomColorRect;
    private Label LabelName;
    private Label LabelDescription;
    /// <summary>
    /// -1 means no atom has been chosen yet, and Process draws nothing until ShowAtom sets this.
    /// </summary>
    private int DisplayedElementId = -1;
    private List<Vector2I> NucleusPositions = new();
    private List<Vector2I> ElectronPositions = new();
    private int ProtonCount;
    private int NeutronCount;
    private int ElectronCount;
    private const float TIME_BETWEEN_UPDATES = 0.05f;
    private float TimeSinceLastUpdate;

    public override EncyclopediaPage Init()
    {
        Elements = new List<EncyclopediaElement>();
        for (int i = 0; i < Groupings.AllElements.Count; ++i)
        {
            // Scene node names start at 1, but the index passed to Init and the list position
            // start at 0, so Elements[i] is the node named Element_{i+1}.
            var element = GetNode<EncyclopediaElement>($"Element_{i + 1}");
            element.Init(i);
            Elements.Add(element);
        }

        SubatomicTileMap = GetNode<TileMapLayer>("PortraitScreen/TileMapLayer");
        AtomColorRect = GetNode<ColorRect>("PortraitScreen/ColorRect");
        LabelName = GetNode<Label>("DetailsScreen/LabelName");
        LabelDescription = GetNode<Label>("DetailsScreen/LabelDescription");

        LabelName.Text = "";
        LabelDescription.Text = "";

        return this;
    }

    public override void OnOpen()
    {
        foreach (var element in Elements)
        {
            element.Refresh();
        }
    }

    public override void OnClose() { }

    /// <summary>
    /// elementId is used as the index into both Elements and Atoms.Get, so it is the 0-based
    /// element index.
    /// </summary>
    public void ShowAtom(int elementId)
    {
        DisplayedElementId = elementId;
        AtomColorRect.Color = Elements[elementId].MaterialType.Color;
        LabelName.Text = Elements[elementId].MaterialType.Name;
        LabelDescription.Text = Elements[elementId].MaterialType.Description;

        var material = Elements[elementId].MaterialType;
        var atom = Atoms.Get(elementId);
        ProtonCount = atom.Protons;
        NeutronCount = atom.Neutrons;
        ElectronCount = atom.Electrons;

        // The nucleus grows with the isotope number. For example, IsotopeNumber 10 gives a
        // threshold of 5, so cells whose offset from (16,16) has a squared length below 5 form a
        // 13-cell blob.
        int innerRadius = atom.IsotopeNumber;
        int midX = 32 / 2;
        int midY = 32 / 2;

        SubatomicTileMap.Clear();
        NucleusPositions.Clear();
        ElectronPositions.Clear();

        // Every grid cell outside the nucleus goes into the electron list, so electrons can appear
        // anywhere else on the 32×32 grid.
        for (int x = 0; x < 32; x++)
        {
            for (int y = 0; y < 32; y++)
            {
                int dx = x - midX;
                int dy = y - midY;

                if (dx * dx + dy * dy < innerRadius * 0.5f)
                {
                    NucleusPositions.Add(new Vector2I(x, y));
                }
                else
                {
                    ElectronPositions.Add(new Vector2I(x, y));
                }
            }
        }
    }

    public override void Process(float delta)
    {
        if (DisplayedElementId == -1) return;

        TimeSinceLastUpdate += delta;
        // This throttles redraws to at most one every TIME_BETWEEN_UPDATES seconds.
        if (TimeSinceLastUpdate < TIME_BETWEEN_UPDATES) return;
        TimeSinceLastUpdate = 0;

        // Each redraw replaces the whole picture. Particles that pick the same cell overwrite each
        // other, with neutrons drawn over protons.
        SubatomicTileMap.Clear();

        for (int i = 0; i < ProtonCount; i++)
        {
            Vector2I pos = NucleusPositions[NonDeterministicRNG.RandiRange(0, NucleusPositions.Count - 1)];
            // The enum value cast to int picks the tile source, and each source uses its atlas
            // tile at (0,0).
            SubatomicTileMap.SetCell(pos, (int)EncyclopediaPeriodicTableTexture.Proton, Vector2I.Zero);
        }
        for (int i = 0; i < NeutronCount; i++)
        {
            Vector2I pos = NucleusPositions[NonDeterministicRNG.RandiRange(0, NucleusPositions.Count - 1)];
            SubatomicTileMap.SetCell(pos, (int)EncyclopediaPeriodicTableTexture.Neutron, Vector2I.Zero);
        }
        for (int i = 0; i < ElectronCount; i++)
        {
            Vector2I pos = ElectronPositions[NonDeterministicRNG.RandiRange(0, ElectronPositions.Count - 1)];
            SubatomicTileMap.SetCell(pos, (int)EncyclopediaPeriodicTableTexture.Electron, Vector2I.Zero);
        }
    }
}
