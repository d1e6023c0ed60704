/*
 * Serves as the inventory tab of the hub window by handing most work to a child
 * InventoryWindowList node, which Init looks up and stores in a static field. OnOpen, Process and
 * the static OpenToMaterial all reach that list through the field, so Init has to run first. The
 * sort buttons change nothing locally; they only send a sort request stamped with the local player
 * id and the current simulation tick.
 */
using Godot;
using MessagePack;
using static Godot.MultiplayerApi;

namespace Atomcraft;

public partial class InventoryWindow : Control, IHubTabWindow
{
    /// <summary>
    /// Static, so the static OpenToMaterial can reach the list without an instance.
    /// </summary>
    private static InventoryWindowList InventoryWindowList;


    public InventoryWindow Init()
    {


        InventoryWindowList = GetNode<InventoryWindowList>( "InventoryWindowList" );
        InventoryWindowList.Init();

        return this;
    }

    public void OnOpen()
    {
        InventoryWindowList.OnOpen();
    }

    public static void OpenToMaterial( short materialTypeId )
    {
        GD.Print( $"Opening inventory to material { materialTypeId }..." );
        Gameplay.OpenHubWindowToTab( HubTab.Inventory );
        // The namespace prefix is needed because the field InventoryWindowList has the same name
        // as its type; this calls the type's static method, not the field.
        Atomcraft.InventoryWindowList.OpenToMaterial( materialTypeId );
    }

    public void OnLocalizationChanged()
    {
    }

    /// <summary>
    /// Explicit interface members that forward to Control's own Show and Hide, so code holding an
    /// IHubTabWindow toggles this node's visibility.
    /// </summary>
    void IHubTabWindow.Show() => base.Show();
    void IHubTabWindow.Hide() => base.Hide();


    private void OnAlphabetizeButtonPressed()
    {
        // The inventory is not reordered here; it changes only once the sent message is handled.
        ClientMsg_SortInventory.SendMessage( Game.LocalPlayerId, Simulation.CurrentState.Tick, InventorySortMethod.Alphabetical );
    }

    private void OnAscendingButtonPressed()
    {
        GD.Print( "Sorting inventory by size ascending..." );
        ClientMsg_SortInventory.SendMessage( Game.LocalPlayerId, Simulation.CurrentState.Tick, InventorySortMethod.SizeAscending );
    }

    private void OnDescendingButtonPressed()
    {
        GD.Print( "Sorting inventory by size descending..." );
        ClientMsg_SortInventory.SendMessage( Game.LocalPlayerId, Simulation.CurrentState.Tick, InventorySortMethod.SizeDescending );
    }

    public void Process( float delta )
    {
        // The null-conditional makes this a no-op until Init has set the list.
        InventoryWindowList?.Process( delta );
    }
}
