/*
 * Shows one item an NPC will buy: its name, icon, price and whether the local player owns it, and
 * sends a sell message when pressed. Init must run once to bind child nodes before SetItem, which
 * stores the item, NPC name and NPC state and calls Refresh. Process shows a countdown while the
 * NPC is within 300 seconds of its last purchase.
 */
using Godot;
using System;

namespace Atomcraft;

public partial class NPCSellItem : Control
{
	private Godot.Label Label;
	private TextureRect TextureRect;
	private TextureRect Checkmark;
	private TextureRect X;
	private UIPrice Price;
	private Godot.Button Button;
	private Godot.Label LabelSell;
    private Godot.Control Cooldown;
    private Godot.Label LabelCooldown;
    private Godot.Label LabelCooldownTimer;

	private string NpcActorTypeName;
	private SaveData_NPCState NPCState;
	private NPCSellable NpcSellable;

    /// <summary>
    /// Seconds left on the NPC's cooldown, 0 with no state or once elapsed; e.g. last sold at
    /// session time 100, now 250, gives 300 - 150 = 150.
    /// </summary>
    float CooldownTimerRemaining
    {
        get {
            if (NPCState == null)
            {
                return 0;
            }
            float timeSinceLastSoldAnItem = Simulation.SessionTime - NPCState.LastTimeTheyWereSoldAnItem;
            float cooldownTimerDuration = 300f;
            float timeRemaining = Mathf.Max(0, cooldownTimerDuration - timeSinceLastSoldAnItem);
            return timeRemaining;
        }
    }

	public void OnSold()
	{
	}

	/// Call this exactly once to initialize the UI
	public NPCSellItem Init()
	{
		Label = GetNode<Godot.Label>("Label");
		TextureRect = GetNode<TextureRect>("TextureRect");
		Checkmark = GetNode<TextureRect>("Checkmark");
		X = GetNode<TextureRect>("X");
		Price = GetNode<UIPrice>("Price").Init();
		Button = GetNode<Godot.Button>("Button");
        Button.Pressed += OnButtonPressed;
		LabelSell = Button.GetNode<Godot.Label>("Label");
        Cooldown = GetNode<Control>("Cooldown");
        LabelCooldown = Cooldown.GetNode<Godot.Label>("LabelCooldown");
        LabelCooldownTimer = Cooldown.GetNode<Godot.Label>("LabelCooldownTimer");

		return this;
	}

	private void OnButtonPressed()
	{
		// Sends the tool name, NPC type name, local player and current tick; NpcSellable must
		// already be set by SetItem.
		ClientMsg_Sell.SendMessage(NpcSellable.ToolType.Name, NpcActorTypeName, Game.LocalPlayerId, Simulation.CurrentState.Tick);
	}

	public void SetItem(NPCSellable npcSellable, string npcActorTypeName, SaveData_NPCState npcState)
	{
		NpcSellable = npcSellable;
		NpcActorTypeName = npcActorTypeName;
		NPCState = npcState;
		Refresh();
	}

	public void Refresh()
	{
		// Does nothing until an item is set and a local player snapshot exists.
		if (NpcSellable == null || Game.LocalPlayerSnapshot == null) {
			return;
		}

		Label.Text = Tr(NpcSellable.ToolType.LocId.ToUpper());
		TextureRect.Texture = NpcSellable.ToolType.ToolbarIcon;
		int price = Tunables.GetValueOfEquipment(NpcSellable.ToolType.Name);
		Price.SetPrice(new MaterialCost(Materials.CURRENCY, price));

		int equipmentId = Data.ToolTypes.GetIDFromName(NpcSellable.ToolType.Name);
		bool hasEquipment = Game.LocalPlayerSnapshot.HasEquipment(equipmentId);
		// Selling is only enabled when the local player holds this equipment, and the checkmark
		// and X mirror that.
		Button.Disabled = !hasEquipment;

		Checkmark.Visible = hasEquipment;
		X.Visible = !hasEquipment;
		LabelSell.Text = Tr("NPC_SELL");
	}

    public void Process(float delta)
    {
        Cooldown.Visible = CooldownTimerRemaining > 0;
        if (Cooldown.Visible) {
            LabelCooldown.Text = Tr("NPC_SELL_ITEM_COOLDOWN");
            // Rounds up, so the label reads 1 rather than 0 during the last fraction of a second.
            LabelCooldownTimer.Text = Mathf.CeilToInt(CooldownTimerRemaining).ToString();
        }
    }
}
