/*
 * Trade tab for an NPC, with one buy item and one sell item plus currency and timer labels. Init
 * must run before the other members, because it resolves the child nodes and stores both items in
 * static fields. As a result, the static OnBought and OnSold act on whichever window ran Init
 * last. ApplySettings fills the items from the NPC type and its saved state, Refresh redraws the
 * currency label and both items, and Process passes frame time to the sell item.
 */
using Godot;
using System;

namespace Atomcraft;

public partial class NpcTradeWindow : Control, INpcTabWindow
{
    /// <summary>
    /// Static, so every window instance shares these two items.
    /// </summary>
    private static NPCBuyItem BuyItem;
    private static NPCSellItem SellItem;

    private Label LabelTimer;
    private Label LabelAmount;

    public static void OnBought()
    {
        // Marks the single buy item out of stock, the same state ApplySettings restores when
        // ItemsBought is above zero.
        BuyItem.SetState(NPCBuyItemState.OutOfStock);
    }

    public static void OnSold()
    {
        SellItem.OnSold();
    }

    public NpcTradeWindow Init()
    {
        BuyItem = GetNode<NPCBuyItem>("BuyItem").Init();
        SellItem = GetNode<NPCSellItem>("SellItem").Init();

        Control labels = GetNode<Control>("Labels");
        LabelTimer = labels.GetNode<Label>("LabelTimer");
        LabelAmount = labels.GetNode<Label>("LabelAmount");

        return this;
    }

    /// <summary>
    /// Explicit interface members that forward to Control's own Show and Hide.
    /// </summary>
    void INpcTabWindow.Show()
    {
        base.Show();
    }

    void INpcTabWindow.Hide()
    {
        base.Hide();
    }

    public void OnOpen()
    {
        Refresh();
    }

    public void ApplySettings(SaveData_NPCState npcState, NPCType npcType)
    {
        // Only the first buyable and sellable are shown, and an empty list makes index 0 throw.
        BuyItem.SetItem(npcType.Buyables[0], npcType.NPCActorTypeName);
        BuyItem.SetState(npcState.ItemsBought > 0 ? NPCBuyItemState.OutOfStock : NPCBuyItemState.Open);
        SellItem.SetItem(npcType.Sellables[0], npcType.NPCActorTypeName, npcState);
    }

    public void Refresh()
    {
        // Without a snapshot the amount label keeps its old text, but both items still refresh.
        if (Game.LocalPlayerSnapshot != null)
        {
            // Set label
            BaseMaterial currency = Materials.CURRENCY.ToMaterial();
            int amount = Game.LocalPlayerSnapshot.GetAmountOfMaterial(Materials.CURRENCY);
            string name = currency.GetLocalizedNameWithBackup();

            // With 250 currency, "%1" becomes "250" and "%2" becomes the currency's localized
            // name.
            LabelAmount.Text = Tr("NPC_TRADE_LABEL_AMOUNT").Replace("%1", amount.ToString()).Replace("%2", name);
        }

        BuyItem.Refresh();
        SellItem.Refresh();
    }

    public void Process(float delta)
    {
        SellItem.Process(delta);
    }
}
