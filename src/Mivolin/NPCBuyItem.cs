/*
 * Shows one tool that an NPC sells, as a row with its name, icon, currency price and buy button,
 * plus an out-of-stock overlay. Init must run first, because it finds the child nodes and hooks
 * the button. SetItem and SetState store their input and then call Refresh, which rebuilds the
 * display and enables the button only when the local player can afford the price. Pressing the
 * button sends a buy message naming the tool, the NPC actor type, the local player and the current
 * simulation tick.
 */
namespace Atomcraft;

using Godot;

public partial class NPCBuyItem : Control
{
    private Label Label;
    private TextureRect TextureRect;
    private UIPrice Price;
    private Button Button;
    private Label LabelBuy;

    private Control OutOfStock;
    private Label LabelOutOfStock;

    private string NpcActorTypeName;
    private NPCBuyable NPCBuyable;
    private NPCBuyItemState State;

    public void SetState(NPCBuyItemState state)
    {
        State = state;
        Refresh();
    }

    public NPCBuyItem Init()
    {
        Label = GetNode<Label>("Label");
        TextureRect = GetNode<TextureRect>("TextureRect");
        Price = GetNode<UIPrice>("Price").Init();
        Button = GetNode<Button>("Button");
        Button.Pressed += OnButtonPressed;
        LabelBuy = Button.GetNode<Label>("Label");

        OutOfStock = GetNode<Control>("OutOfStock");
        LabelOutOfStock = OutOfStock.GetNode<Label>("Label");

        return this;
    }

    void OnButtonPressed()
    {
        // The request carries the tick at press time, not the tick of the last Refresh.
        ClientMsg_Buy.SendMessage(NPCBuyable.ToolType.Name, NpcActorTypeName, Game.LocalPlayerId, Simulation.CurrentState.Tick);
    }

    public void SetItem(NPCBuyable npcBuyable, string npcActorTypeName)
    {
        NPCBuyable = npcBuyable;
        NpcActorTypeName = npcActorTypeName;
        Refresh();
    }

    public void Refresh()
    {
        // If SetState is called before SetItem, it only stores the state, and nothing is drawn
        // until an item and a local player snapshot both exist.
        if (NPCBuyable == null || Game.LocalPlayerSnapshot == null)
        {
            return;
        }

        Label.Text = Tr(NPCBuyable.ToolType.LocId.ToUpper());
        TextureRect.Texture = NPCBuyable.ToolType.ToolbarIcon;

        var cost = Tunables.GetCostOfEquipment(NPCBuyable.ToolType.Name);
        Price.SetPrice(new MaterialCost(Materials.CURRENCY, cost));

        // The affordability check reads the cost that SetPrice stored one line above, so these two
        // steps must stay in this order.
        var result = Game.LocalPlayerSnapshot.CanAffordMaterialCost(Price.MaterialCost);
        Price.ShowCheckmark(result);
        Button.Disabled = !result;

        // The overlay is shown only for the OutOfStock state and is hidden for every other state.
        OutOfStock.Visible = State == NPCBuyItemState.OutOfStock;
        LabelOutOfStock.Text = Tr("NPC_OUT_OF_STOCK");
        LabelBuy.Text = Tr("NPC_BUY");
    }
}
