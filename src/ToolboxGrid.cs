/*
 * Holds the toolbox screen's three slot groups (8 toolbar, 3 gear, 32 equipment) in static lists
 * that Init fills once. It refreshes them from the local player's simulation snapshot every frame
 * and handles picking up, swapping and trashing items with the mouse or a gamepad action. Process
 * does this only while the hub's toolbox tab is open: it syncs contents, finds the slot under the
 * cursor (also through the HUD toolbar slots), shows its tooltip, tints slots, then acts on a
 * click. HeldToolboxSlotId and HeldSlot are set together on pick-up and cleared together on drop,
 * trash or ClearHeldToolboxSlot, and item moves are written into the snapshot with SetContents,
 * where -1 means empty.
 */
using Atomcraft;
using Godot;
using System;
using System.Collections.Generic;

public partial class ToolboxGrid : Control
{
	/// <summary>
	/// Parent containers of the three groups; each slot's rect is in its own container's local
	/// coordinates, so the mouse must be converted per container before hit-testing.
	/// </summary>
	private static Control Equipment;
	private static Control Gear;
	private static Control Toolbar;

	public static List<ToolboxSlot> EquipmentSlots { get; private set; }
	public static List<ToolboxSlot> GearSlots { get; private set; }
	public static List<ToolboxSlot> ToolSlots { get; private set; }

	/// <summary>
	/// Null when nothing is held; otherwise a slot type plus an index into the matching list, which
	/// GetSlot resolves.
	/// </summary>
	public static ToolboxSlotId? HeldToolboxSlotId { get; private set; }

	/// <summary>
	/// HoveredSlot is recomputed every Process frame. HeldSlot keeps the held slot itself so the
	/// swap can check the reverse direction (hovered item into held slot).
	/// </summary>
	private static IToolSlot HoveredSlot = null;
	private static IToolSlot HeldSlot = null;

	private static TextureRect TrashCan;
	private static bool IsHoveringTrashCan => TrashCan.IsHovered();

	/// <summary>
	/// The larger offset is used while an item is held, pushing the tooltip further right of the
	/// cursor.
	/// </summary>
	private static readonly Vector2 EMPTY_CURSOR_TOOLTIP_OFFSET = new(32, 0);
	private static readonly Vector2 FILLED_CURSOR_TOOLTIP_OFFSET = new(64, 0);

	/// <summary>
	/// OnPutDown is called only when the held index is in range for its list, so a stale id cannot
	/// throw, and the held state is cleared either way. Unlike the drop paths in Process, this
	/// neither clears the slot's tool type nor calls ToolbarHUD.OnPutDown.
	/// </summary>
	public static void ClearHeldToolboxSlot()
	{
		if (HeldToolboxSlotId is not null)
		{
			if (HeldToolboxSlotId.Value.SlotType is ToolboxSlotType.Tool)
			{
				if (HeldToolboxSlotId.Value.SlotIndex >= 0 && HeldToolboxSlotId.Value.SlotIndex < ToolSlots.Count)
				{
					ToolSlots[HeldToolboxSlotId.Value.SlotIndex].OnPutDown();
				}
			}
			else if (HeldToolboxSlotId.Value.SlotType is ToolboxSlotType.Gear)
			{
				if (HeldToolboxSlotId.Value.SlotIndex >= 0 && HeldToolboxSlotId.Value.SlotIndex < GearSlots.Count)
				{
					GearSlots[HeldToolboxSlotId.Value.SlotIndex].OnPutDown();
				}
			}
			else if (HeldToolboxSlotId.Value.SlotType is ToolboxSlotType.Equipment)
			{
				if (HeldToolboxSlotId.Value.SlotIndex >= 0 && HeldToolboxSlotId.Value.SlotIndex < EquipmentSlots.Count)
				{
					EquipmentSlots[HeldToolboxSlotId.Value.SlotIndex].OnPutDown();
				}
			}
		}

		HeldToolboxSlotId = null;

		HeldSlot = null;
	}

	/// <summary>
	/// Indexes the lists directly, so an out-of-range index throws ArgumentOutOfRangeException; an
	/// unknown slot type gives null. Requires Init to have run.
	/// </summary>
	public static ToolboxSlot GetSlot(ToolboxSlotId slotId)
	{
		return slotId.SlotType switch
		{
			ToolboxSlotType.Tool => ToolSlots[slotId.SlotIndex],
			ToolboxSlotType.Gear => GearSlots[slotId.SlotIndex],
			ToolboxSlotType.Equipment => EquipmentSlots[slotId.SlotIndex],
			_ => null,
		};
	}

	public static ToolboxSlot GetHeldToolboxSlot()
	{
		return HeldToolboxSlotId != null ? GetSlot((ToolboxSlotId)HeldToolboxSlotId) : null;
	}

	/// <summary>
	/// Must run before any static member reads the slot lists. It finds children by fixed names and
	/// gives each slot an id whose index equals its position in its list, plus the item kind the
	/// slot accepts. Returns this for chaining.
	/// </summary>
	public ToolboxGrid Init()
	{
		Toolbar = GetNode<Control>("Toolbar");
		Gear = GetNode<Control>("Gear");
		Equipment = GetNode<Control>("Equipment");
		TrashCan = GetNode<TextureRect>("TrashCan");

		ToolSlots = [];
		for (int i = 0; i < 8; i++)
		{
			ToolboxSlot slot = Toolbar.GetNode<ToolboxSlot>($"ToolbarSlot_{i}");

			slot.Init(
				slotId: new ToolboxSlotId
				{
					SlotIndex = i,
					SlotType = ToolboxSlotType.Tool
				},
				equipmentSlotType: EquipmentSlotType.Toolbar
				);

			ToolSlots.Add(slot);
		}

		GearSlots = [];

		// Gear index 0 is head, 1 body, 2 feet; SlotIsValidForType requires an item's SlotType to
		// equal the slot's type exactly.
		ToolboxSlot GearSlot_0 = Gear.GetNode<ToolboxSlot>("GearSlot_0");
		GearSlot_0.Init(
			slotId: new ToolboxSlotId
			{
				SlotIndex = 0,
				SlotType = ToolboxSlotType.Gear
			},
			equipmentSlotType: EquipmentSlotType.Gear_Head
			);
		GearSlots.Add(GearSlot_0);

		ToolboxSlot GearSlot_1 = Gear.GetNode<ToolboxSlot>("GearSlot_1");
		GearSlot_1.Init(
			slotId: new ToolboxSlotId
			{
				SlotIndex = 1,
				SlotType = ToolboxSlotType.Gear
			},
			equipmentSlotType: EquipmentSlotType.Gear_Body
			);
		GearSlots.Add(GearSlot_1);

		ToolboxSlot GearSlot_2 = Gear.GetNode<ToolboxSlot>("GearSlot_2");
		GearSlot_2.Init(
			slotId: new ToolboxSlotId
			{
				SlotIndex = 2,
				SlotType = ToolboxSlotType.Gear
			},
			equipmentSlotType: EquipmentSlotType.Gear_Feet
			);
		GearSlots.Add(GearSlot_2);

		EquipmentSlots = [];
		// Equipment slots accept any item. FindHoveredSlot and GetCorrespondingToolbarSlot treat
		// them as four rows of 8, mapped to toolbelt rows 1 to 4.
		for (int i = 0; i < 32; i++)
		{
			ToolboxSlot slot = Equipment.GetNode<ToolboxSlot>($"ToolboxSlot_{i}");

			slot.Init(
				slotId: new ToolboxSlotId
				{
					SlotIndex = i,
					SlotType = ToolboxSlotType.Equipment
				},
				equipmentSlotType: EquipmentSlotType.Any
				);

			EquipmentSlots.Add(slot);
		}

		return this;
	}

	/// <summary>
	/// Slot i takes snapshot entry i, so each snapshot array must be at least as long as its list.
	/// </summary>
	public static void Update(SimPlayerSnapshot snapshot)
	{
		for (int i = 0; i < ToolSlots.Count; i++)
		{
			ToolSlots[i].Update(snapshot.ToolSlots[i]);
		}

		for (int i = 0; i < GearSlots.Count; i++)
		{
			GearSlots[i].Update(snapshot.GearSlots[i]);
		}

		for (int i = 0; i < EquipmentSlots.Count; i++)
		{
			EquipmentSlots[i].Update(snapshot.EquipmentSlots[i]);
		}
	}

	/// <summary>
	/// Mouse position is local to parentNode, so this must be given the container of slots. The
	/// loop doesn't break, so with overlapping rects the last match sets HoveredSlot and the
	/// tooltip.
	/// </summary>
	private void ShowTooltipForHoveredSlot(Control parentNode, List<ToolboxSlot> slots)
	{
		foreach (ToolboxSlot slot in slots)
		{
			Vector2 localMousePos = parentNode.GetLocalMousePosition();
			if (slot.GetRect().HasPoint(localMousePos))
			{
				HoveredSlot = slot;

				Gameplay.Tooltip.Show(
					slot.GetTooltipString(),
					GetGlobalMousePosition() + (HeldToolboxSlotId == null ? EMPTY_CURSOR_TOOLTIP_OFFSET : FILLED_CURSOR_TOOLTIP_OFFSET)
					);
			}
		}
	}

	/// <summary>
	/// Returns whether the item in srcSlotId's slot may go into targetSlot. A null source or an
	/// empty source slot passes; a null target fails. Example: an item with SlotType Gear_Body
	/// fails over GearSlot_0 (Gear_Head) but passes over any equipment slot.
	/// </summary>
	private bool SlotIsValidForType(IToolSlot targetSlot, ToolboxSlotId? srcSlotId)
	{
		if (srcSlotId is null) return true;

		ToolboxSlot heldSlot = GetSlot((ToolboxSlotId)srcSlotId);
		if (heldSlot is null)
		{
			GD.PrintErr($"HoveredSlotIsValidForType: Held slot not found for ID {srcSlotId}");
			return false;
		}

		// No item in slot -> valid for everything
		if (heldSlot.ToolType is null) return true;

		if (targetSlot is null) return false;

		// Check against the hovered slot's limitations
		return targetSlot.SlotId.SlotType switch
		{
			// "Tools" can only contain tools meant for the toolbar
			ToolboxSlotType.Tool => heldSlot.ToolType.SlotType is EquipmentSlotType.Toolbar,

			// "Gear" slots can only contain gear for that respective slot
			ToolboxSlotType.Gear => heldSlot.ToolType.SlotType == targetSlot.EquipmentSlotType,

			// "Inventory" slots can contain items for any slot
			ToolboxSlotType.Equipment => true,

			_ => false
		};
	}

	/// <summary>
	/// Checks tools, then gear, then equipment, and the first hit wins; only if none match does it
	/// fall back to the HUD toolbar slots.
	/// </summary>
	private ToolboxSlot FindHoveredSlot()
	{
		Vector2 localMousePos_Tools = Toolbar.GetLocalMousePosition();
		Vector2 localMousePos_Gear = Gear.GetLocalMousePosition();
		Vector2 localMousePos_Equipment = Equipment.GetLocalMousePosition();

		foreach (ToolboxSlot slot in ToolSlots)
		{
			Rect2 rect = slot.GetRect();
			if (rect.HasPoint(localMousePos_Tools))
			{
				return slot;
			}
		}
		foreach (ToolboxSlot slot in GearSlots)
		{
			Rect2 rect = slot.GetRect();
			if (rect.HasPoint(localMousePos_Gear))
			{
				return slot;
			}
		}
		foreach (ToolboxSlot slot in EquipmentSlots)
		{
			Rect2 rect = slot.GetRect();
			if (rect.HasPoint(localMousePos_Equipment))
			{
				return slot;
			}
		}

		// If we didn't hover over any of this page's *main* slots,
		// check the toolbar slots
		foreach (ToolbarSlot toolbarSlot in ToolbarHUD.Slots)
		{
			// In toolbox, first row of tools is also bound to the toolbar,
			// so we can merge them together
			if (toolbarSlot.IsHovered)
			{
				int toolbarSlotIndex = toolbarSlot.SlotIndex;

				// First toolbelt row shows Tools + Equipment merged together
				if (Game.LocalPlayerSaveData.CurrentToolbeltRow == 0)
				{
					// On toolbelt row 0 a HUD slot maps straight to the same tool slot index, with
					// no range check.
					return ToolSlots[toolbarSlotIndex];
				}
				else
				{
					// Calculate slot in EquipmentSlots list
					int equipmentIndex = toolbarSlotIndex + ((Game.LocalPlayerSaveData.CurrentToolbeltRow - 1) * 8);
					if (equipmentIndex >= 0 && equipmentIndex < EquipmentSlots.Count)
					{
						return EquipmentSlots[equipmentIndex];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Reverses FindHoveredSlot's mapping to find the HUD slot that shows the same item. Example:
	/// equipment 11 on row 2 gives 11 % 8 = 3 and 11 / 8 = 1, which equals 2 - 1, so HUD slot 3. On
	/// row 3 it gives null.
	/// </summary>
	private ToolbarSlot GetCorrespondingToolbarSlot(ToolboxSlotId slotId)
	{
		// If in first toolbelt row, Tools are also Toolbar slots
		if (slotId.SlotType is ToolboxSlotType.Tool && Game.LocalPlayerSaveData.CurrentToolbeltRow == 0)
		{
			return ToolbarHUD.Slots[slotId.SlotIndex];
		}
		else if (slotId.SlotType is ToolboxSlotType.Equipment && Game.LocalPlayerSaveData.CurrentToolbeltRow > 0)
		{
			// Equipment mapping
			int slotIndex = slotId.SlotIndex % 8; // Bottom 8 slots of equipment
			int toolbelt = slotId.SlotIndex / 8; // Toolbelt row of this equipment

			bool rightRow = toolbelt == Game.LocalPlayerSaveData.CurrentToolbeltRow - 1;
			bool validSlot = slotIndex >= 0 && slotIndex < ToolbarHUD.Slots.Count;

			if (rightRow && validSlot)
			{
				return ToolbarHUD.Slots[slotIndex];
			}
		}

		return null;
	}

	/// <summary>
	/// Order matters: contents are synced first, so hover, tooltip, tint and click handling all see
	/// the current frame's slots.
	/// </summary>
	public void Process(float delta)
	{
		if (HubWindow.CurrentTab is HubTab.Toolbox)
		{
			if (Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out SimPlayerSnapshot localPlayer))
			{
				Update(localPlayer);
			}

			HoveredSlot = FindHoveredSlot();
			if (HoveredSlot is not null)
			{
				Gameplay.Tooltip.Show(
					HoveredSlot.GetTooltipString(),
					GetGlobalMousePosition() + (HeldToolboxSlotId == null ? EMPTY_CURSOR_TOOLTIP_OFFSET : FILLED_CURSOR_TOOLTIP_OFFSET)
					);
			}

			// Highlight slots that can hold the held tool
			foreach (ToolboxSlot toolSlot in ToolSlots)
			{
				// A tool or gear slot that can hold the held item turns Light, which takes
				// precedence over the hover Yellow; equipment slots only show hover.
				if (HeldToolboxSlotId is not null &&
					toolSlot.CanHoldToolType(GetSlot((ToolboxSlotId)HeldToolboxSlotId).ToolType))
				{
					toolSlot.SetAppearance(ToolboxSlotAppearance.Light);
				}
				else if (toolSlot == HoveredSlot)
				{
					toolSlot.SetAppearance(ToolboxSlotAppearance.Yellow);
				}
				else
				{
					toolSlot.SetAppearance(ToolboxSlotAppearance.Normal);
				}
			}
			foreach (ToolboxSlot toolSlot in GearSlots)
			{
				if (HeldToolboxSlotId is not null &&
					toolSlot.CanHoldToolType(GetSlot((ToolboxSlotId)HeldToolboxSlotId).ToolType))
				{
					toolSlot.SetAppearance(ToolboxSlotAppearance.Light);
				}
				else if (toolSlot == HoveredSlot)
				{
					toolSlot.SetAppearance(ToolboxSlotAppearance.Yellow);
				}
				else
				{
					toolSlot.SetAppearance(ToolboxSlotAppearance.Normal);
				}
			}
			foreach (ToolboxSlot toolSlot in EquipmentSlots)
			{
				if (toolSlot == HoveredSlot)
				{
					toolSlot.SetAppearance(ToolboxSlotAppearance.Yellow);
				}
				else
				{
					toolSlot.SetAppearance(ToolboxSlotAppearance.Normal);
				}
			}

			// Either the mouse button or the gamepad action triggers the same pick-up/drop logic.
			if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_Toolbox_PickUpDrop"))
			{
				// Case 1: hovering over a slot
				if (HoveredSlot is not null)
				{
					// A held id whose slot has since emptied counts as an empty hand, so clicking
					// a filled slot then picks that slot up instead.
					bool heldSlotNotEmpty = HeldToolboxSlotId is not null && GetSlot((ToolboxSlotId)HeldToolboxSlotId).ToolType is not null;
					ToolType hoveredItemContent = HoveredSlot.ToolType;

					// If our hand is empty, and we're picking up an item
					if (!heldSlotNotEmpty && hoveredItemContent is not null)
					{
						// Both the toolbox slot and its mirrored HUD slot, if any, are marked as
						// picked up.
						HoveredSlot.OnPickUp();
						GetCorrespondingToolbarSlot(HoveredSlot.SlotId)?.OnPickUp();

						HeldToolboxSlotId = HoveredSlot.SlotId;
						HeldSlot = HoveredSlot;
					}
					// If we have an item, and swapping with hovered slot
					else if (heldSlotNotEmpty && SlotIsValidForType(HoveredSlot, HeldToolboxSlotId))
					{
						// We can't swap with ourselves
						if (HoveredSlot.SlotId != HeldToolboxSlotId)
						{
							ToolboxSlotId hoveredSlotId = HoveredSlot.SlotId;

							// Query contents of ID slot
							int hoveredSlotContent = localPlayer.GetContents(hoveredSlotId);

							// Query contents of held slot
							int heldSlotContent = localPlayer.GetContents((ToolboxSlotId)HeldToolboxSlotId);

							// Reverse check: the hovered item must fit the held slot, since the
							// swap moves it there. Example: holding a toolbar tool from a Tool
							// slot and clicking an equipment slot holding gear fails here. The
							// early return keeps the item held and skips the HUD refresh.
							if (heldSlotContent != -1 && !SlotIsValidForType(HeldSlot, HoveredSlot.SlotId))
							{
								GD.PrintErr($"Cannot place held item {heldSlotContent} from slot {HeldToolboxSlotId} into hovered slot {hoveredSlotId} because it is not valid for that slot.");
								return;
							}

							// Set contents of ID slot to ourselves
							localPlayer.SetContents(hoveredSlotId, heldSlotContent);

							// Set contents of our slot to the ID slot
							localPlayer.SetContents((ToolboxSlotId)HeldToolboxSlotId, hoveredSlotContent);
						}

						// Release the slot
						GetSlot((ToolboxSlotId)HeldToolboxSlotId).ClearToolType();
						GetSlot((ToolboxSlotId)HeldToolboxSlotId).OnPutDown();
						// Also reached when the held slot itself is clicked, which puts the item
						// back with no content change.
						ToolbarHUD.OnPutDown();

						HeldToolboxSlotId = null;

						HeldSlot = null;
					}
				}
				else if (IsHoveringTrashCan && HeldToolboxSlotId is not null)
				{
					// Get tool ID from slot
					int content = localPlayer.GetContents((ToolboxSlotId)HeldToolboxSlotId);

					// Query data for tool ID
					ToolType tooltype = Data.ToolTypes.Get(content);

					// If tool cannot be thrown away, skip
					if (tooltype is null || !tooltype.CanThrowAway)
					{
						// Content with no ToolType entry, or a kind with CanThrowAway false, stays
						// held; returning here skips the HUD refresh.
						GD.PrintErr($"Cannot throw away item {tooltype?.Name ?? "null"} from slot {HeldToolboxSlotId}");
						return;
					}

					// Writing -1 empties the slot in the snapshot.
					GD.Print($"Dropping held item from slot {HeldToolboxSlotId} into trash can.");

					// Erase contents of slot
					localPlayer.SetContents((ToolboxSlotId)HeldToolboxSlotId, -1);

					// Release the slot
					GetSlot((ToolboxSlotId)HeldToolboxSlotId).ClearToolType();
					GetSlot((ToolboxSlotId)HeldToolboxSlotId).OnPutDown();
					ToolbarHUD.OnPutDown();

					HeldToolboxSlotId = null;

					HeldSlot = null;
				}

				// Runs after every click that didn't return early, even if nothing changed.
				ToolbarHUD.Refresh();
			}
		}
	}
}
