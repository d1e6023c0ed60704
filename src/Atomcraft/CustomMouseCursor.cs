/*
 * Drives a cursor overlay made of five child texture nodes, one per bulk size, of which at most
 * one is visible at a time. SetState copies a settings snapshot, chooses which size node to show,
 * tints the overlay red or white by IsSpecific, and snaps it onto an 8-pixel tile grid. Init, run
 * from _Ready, must fill SizeNodes before any visual refresh.
 */
using Godot;

namespace Atomcraft;

public partial class CustomMouseCursor : Control
{
    // Variables --------------------------------------------------------------

    public CustomMouseCursorState State { get; private set; }
    public bool IsPrecision => State == CustomMouseCursorState.Precision;
    public bool IsSpecific { get; private set; }
    public short HoveredMaterialIndex { get; private set; } = -1;

    public Vector2 TilePos { get; private set; } = new(0, 0);
    public int BulkSize { get; private set; } = 3;

    private Godot.TextureRect[] SizeNodes;

    private Color RedTransparent = new(1, 0, 0, 0.5f);
    private Color WhiteTransparent = new(1, 1, 1, 0.5f);
    private static readonly Vector2 CURSOR_OFFSET = new(4, 4);

    private const int MIN_BULK_SIZE = 0;
    private const int MAX_BULK_SIZE = 4;
    private const int CURSOR_SIZE_COUNT = 5;


    // Public methods ---------------------------------------------------------

    public int GetSpiralSize()
    {
        return GetSpiralSize(BulkSize);
    }

    /// <summary>
    /// Returns the square of the size, so bulk size 3 gives 9; sizes 0 and 1 both give 1, and
    /// anything outside 0..8 gives 0.
    /// </summary>
    public static int GetSpiralSize(int bulksize)
    {
        switch (bulksize)
        {
            case MIN_BULK_SIZE: return 1;
            case 1: return 1;
            case 2: return 2 * 2;
            case 3: return 3 * 3;
            case 4: return 4 * 4;
            case 5: return 5 * 5;
            case 6: return 6 * 6;
            case 7: return 7 * 7;
            case 8: return 8 * 8;
            default: return 0;
        }
    }

    /// <summary>
    /// Stops at MAX_BULK_SIZE, so calling this at 4 leaves the size and visuals unchanged.
    /// </summary>
    public void IncreaseBulkSize()
    {
        if (BulkSize >= MAX_BULK_SIZE) return;

        BulkSize++;
        SetBulkSize(BulkSize);
    }

    public void DecreaseBulkSize()
    {
        if (BulkSize <= MIN_BULK_SIZE) return;

        BulkSize--;
        SetBulkSize(BulkSize);
    }


    // Private methods --------------------------------------------------------

    private void SetBulkSize(int size)
    {
        if (size < MIN_BULK_SIZE || size > MAX_BULK_SIZE)
        {
            GD.PrintErr($"CustomMouseCursor: SetBulkSize: Invalid size {size}. Must be between {MIN_BULK_SIZE} and {MAX_BULK_SIZE}.");
            return;
        }

        BulkSize = size;
        RefreshVisual();
    }

    /// <summary>
    /// Shows only the node whose index equals the chosen size; a size outside 0..4 hides every
    /// node.
    /// </summary>
    private void RefreshVisual(int overrideBulkSize = -1)
    {
        for (int i = 0; i < SizeNodes.Length; i++)
        {
            // The -1 default means no override, so the stored BulkSize is used.
            if (overrideBulkSize != -1)
                SizeNodes[i].Visible = (i == overrideBulkSize);
            else
                SizeNodes[i].Visible = (i == BulkSize);
        }
    }

    public override void _Ready()
    {
        Init();
    }

    /// <summary>
    /// Expects children named Size_0 to Size_4 and starts with all of them hidden.
    /// </summary>
    public void Init()
    {
        SizeNodes = new Godot.TextureRect[CURSOR_SIZE_COUNT];

        for (int i = 0; i < CURSOR_SIZE_COUNT; i++)
        {
            var node = GetNode<Godot.TextureRect>($"Size_{i}");
            node.Visible = false;
            SizeNodes[i] = node;
        }
    }

    public void SetState(CustomMouseCursorSettings settings)
    {
        State = settings.State;
        HoveredMaterialIndex = settings.HoveredMaterialIndex;
        BulkSize = settings.BulkSize;
        TilePos = settings.TilePos;

        // Precision always shows node 0 whatever BulkSize holds; any other state leaves the
        // visible node as it was.
        if (State == CustomMouseCursorState.Bulk)
            RefreshVisual();

        else if (State == CustomMouseCursorState.Precision)
            RefreshVisual(0);

        IsSpecific = settings.IsSpecific;
        Modulate = (IsSpecific) ? RedTransparent : WhiteTransparent;

        // Tile (2,5) maps to (2*8+4, 5*8+4) = (20,44).
        GlobalPosition = TilePos * 8 + CURSOR_OFFSET;
    }
}
