/*
 * Hub tab for crafting that owns three child panels. Init looks them up by node name and must run
 * before any other member, since the fields stay null until then. OnOpen re-applies localized text
 * and then refreshes. Refresh and Process pass each call on to the children in a fixed order.
 */
namespace Atomcraft;

using Godot;

public partial class CraftingWindow : Control, IHubTabWindow
{
    public CraftablesPanel CraftablesPanel { get; private set; }
    public CurrentCraftablePanel CurrentCraftablePanel { get; private set; }
    private CraftingLockedScreen CraftingLockedScreen;

    /// <summary>
    /// The value each child's Init returns is what gets stored, so each Init must return its own
    /// node.
    /// </summary>
    public CraftingWindow Init()
    {
        CurrentCraftablePanel = GetNode<CurrentCraftablePanel>("CurrentCraftablePanel").Init();
        CraftablesPanel = GetNode<CraftablesPanel>("CraftablesPanel").Init();
        CraftingLockedScreen = GetNode<CraftingLockedScreen>("CraftingLockedScreen").Init();
        return this;
    }

    public void OnOpen()
    {
        GD.Print("CraftingWindow->OnOpen");
        OnLocalizationChanged();
        Refresh();
    }

    public void OnLocalizationChanged()
    {
        CraftablesPanel.OnLocalizationChanged();
        CurrentCraftablePanel.OnLocalizationChanged();
    }

    public void Refresh()
    {
        CurrentCraftablePanel.Refresh();
        CraftablesPanel.Refresh();
        // Covers the tab until the ship's crafting system works, showing what its repair costs.
        CraftingLockedScreen.SetPrices(Data.SpaceshipSystems["Crafting"].CostMaterialTypeIds);
        CraftingLockedScreen.Refresh();
    }

    public void Process(float delta)
    {
        CurrentCraftablePanel.Process(delta);
        CraftablesPanel.Process(delta);
        CraftingLockedScreen.Process(delta);
    }

    /// <summary>
    /// These explicit interface members send the hub's Show and Hide calls to Godot's own
    /// CanvasItem visibility methods.
    /// </summary>
    void IHubTabWindow.Show() => Show();
    void IHubTabWindow.Hide() => Hide();
}
