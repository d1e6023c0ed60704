/*
 * Builds the inventory slot grid and handles input on it. The first nine slots are toolbar nodes
 * from the scene, and further grid slots are created as the local player's snapshot reports more
 * slots. While the Inventory tab is open, Process copies the snapshot into the slots and hit-tests
 * the mouse to find the hovered slot and show its tooltip. It then turns number keys and left
 * clicks into moves between slots. A static HeldInventorySlotId (-1 for none) holds the picked-up
 * slot between frames, and the trash-can handler shares it. Moves and deletes edit the snapshot's
 * slot objects directly.
 */
using Godot;
using MessagePack;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class InventoryWindowGrid : Control
{
	/// <summary>
	/// -1 means nothing is held; any other value indexes both Slots and snapshot.InventorySlots,
	/// which share one numbering.
	/// </summary>
	public static int HeldInventorySlotId { get; private set; } = -1;
	/// <summary>
	/// A slot's list index equals its SlotId: 0–8 are toolbar slots and 9 and up are grid slots.
	/// </summary>
	public static List<InventorySlot> Slots { get; private set; }
	private static TextureButton TextureButtonTrashCan;
	private static Label LabelTrash;
	private static ScrollContainer ScrollContainer;
	private static Control Toolbar;                // Toolbar (slots 1-9)
	private static Control GridContainer;          // Scrollable grid (slots 10+)
	private static InventorySlot HoveredSlot = null; // Track currently hovered slot
	/// <summary>
	/// Added to the mouse position when placing the tooltip; the larger offset is used while a slot
	/// is held.
	/// </summary>
	private static readonly Vector2 EMPTY_CURSOR_TOOLTIP_OFFSET = new Vector2( 32, 0 );
	private static readonly Vector2 FILLED_CURSOR_TOOLTIP_OFFSET = new Vector2( 64, 0 );

	// Releases the held slot
	public static void ClearHeldInventorySlot()
	{
		// Calls OnPutDown only when the id names an existing slot, but the id is reset to -1
		// either way.
		if ( HeldInventorySlotId >= 0 && HeldInventorySlotId < Slots.Count )
		{
			Slots[ HeldInventorySlotId ].OnPutDown();
		}
		HeldInventorySlotId = -1;
	}

	public static InventorySlot GetHeldInventorySlot()
	{
		return HeldInventorySlotId == -1 ? null : Slots[ HeldInventorySlotId ];
	}

	public InventoryWindowGrid Init()
	{
		ScrollContainer = GetNode<ScrollContainer>( "ScrollContainer" );
		Toolbar = GetNode<Control>( "ToolBar" );
		GridContainer = ScrollContainer.GetNode<Control>( "GridContainer" );
		// Init must run before Update or Process, because they index this list.
		Slots = new List<InventorySlot>();

		// Toolbar slots (1-9)
		for ( int i = 0; i < 9; i++ )
		{
			if ( i < 9 )
			{
				GD.Print( "Initializing hotbar slot " + i );
				Slots.Add( Toolbar.GetNode<InventorySlot>( "Slot_" + i ) );
			}
			// Each toolbar slot gets its list index as its SlotId.
			Slots[ i ].Init( i, false );
		}

		// Grid slots are created dynamically in ExpandInventorySlots
		TextureButtonTrashCan = GetNode<TextureButton>( "TextureButtonTrashCan" );
		TextureButtonTrashCan.Pressed += OnTrashCanPressed;
		LabelTrash = GetNode<Label>( "LabelTrash" );
		return this;
	}

	public void OnTrashCanPressed()
	{
		// Does nothing without a local player snapshot or a held slot.
		if ( !Simulation.CurrentState.GetPlayerSnapshot( Avatars.LocalPlayerId, out var snapshot ) )
		{
			return;
		}

		if ( HeldInventorySlotId == -1 )
		{
			return;
		}

		GD.Print( "Deleting item in held slot..." );
		// The snapshot slot is emptied first so that the Update call below redraws the UI slot as
		// empty.
		snapshot.InventorySlots[ HeldInventorySlotId ].Clear();
		Slots[ HeldInventorySlotId ].OnPutDown();
		Slots[ HeldInventorySlotId ].Update( snapshot.InventorySlots[ HeldInventorySlotId ] );
		HeldInventorySlotId = -1;
	}

	public static void Update( SimPlayerSnapshot snapshot )
	{
		// Grows the UI to match the snapshot; for example, 30 snapshot slots against 9 UI slots
		// creates 21 grid slots with ids 9–29.
		if ( snapshot.InventorySlots.Count > Slots.Count )
		{
			GD.Print( "Expanding inventory slots in UI... from: " + Slots.Count + " to: " + snapshot.InventorySlots.Count );
			ExpandInventorySlots( snapshot );
			GD.Print( "Snapshot.InventorySlots.Count: " + snapshot.InventorySlots.Count );
			GD.Print( "Slots.Count: " + Slots.Count );
		}

		if ( snapshot.InventorySlots.Count < Slots.Count )
		{
			// If this happens, something bad's gone wrong
			GD.PrintErr( "InventoryWindowGrid->Update: snapshot has fewer inventory slots than UI! Snapshot slots: " + snapshot.InventorySlots.Count + ", UI slots: " + Slots.Count );
		}

		// After any expansion, each UI slot is redrawn from the snapshot slot at the same index.
		for ( int i = 0; i < Slots.Count; i++ )
		{
			Slots[ i ].Update( snapshot.InventorySlots[ i ] );
		}
	}

	private static void ExpandInventorySlots( SimPlayerSnapshot snapshot )
	{
		int numSlotsToMake = snapshot.InventorySlots.Count - Slots.Count;

		for ( int i = 0; i < numSlotsToMake; i++ )
		{
			var slot = Prefabs.InventorySlotPlain.Instantiate<InventorySlot>();
			// Slots.Count is read before Add, so new ids continue from the last one with no gaps.
			slot.Init( Slots.Count, false );
			GridContainer.AddChild( slot );
			Slots.Add( slot );
		}
	}

	/// <summary>
	/// Merges the amounts when both slots hold the same material (id -1 means empty); otherwise it
	/// swaps their contents. For example, 5 and 7 of the same material leave 12 in the target and 0
	/// in the source.
	/// </summary>
	private static void SwapHeldMaterialIntoSlotId( SimPlayerSnapshot snapshot, int sourceSlotId, int targetSlotId )
	{

		// Dropping a slot onto itself changes no contents and only ends the hold.
		if ( targetSlotId != sourceSlotId )
		{

			InventorySlotContents targetSlot = snapshot.InventorySlots[ targetSlotId ].GetContents();
			InventorySlotContents heldSlot = snapshot.InventorySlots[ sourceSlotId ].GetContents();

			// If the items in the slots are identical, just sum them up in one.
			if ( targetSlot.MaterialTypeId == heldSlot.MaterialTypeId && targetSlot.MaterialTypeId != -1 )
			{
				var materialQuantity = targetSlot.Amount + heldSlot.Amount;
				targetSlot.Amount = materialQuantity;
				heldSlot.Amount = 0;
				snapshot.InventorySlots[ targetSlotId ].SetContents( targetSlot );
				snapshot.InventorySlots[ sourceSlotId ].SetContents( heldSlot );
			}
			else
			{
				snapshot.InventorySlots[ targetSlotId ].SetContents( heldSlot );
				snapshot.InventorySlots[ sourceSlotId ].SetContents( targetSlot );
			}

		}
		// Only the source UI slot is redrawn here; the target catches up on the next Update call
		// from Process.
		Slots[ sourceSlotId ].OnPutDown();
		Slots[ sourceSlotId ].Update( snapshot.InventorySlots[ sourceSlotId ] );
	}

	private bool IsControlVisibleInScroll( Control control )
	{
		if ( control == null )
			return false;

		// The slot's Position is relative to the grid, so the view rectangle starts at the scroll
		// bar offsets and has the container's size.
		Rect2 controlRect = new Rect2( control.Position, control.Size );
		float scrollX = (float)ScrollContainer.GetHScrollBar().Value;
		float scrollY = (float)ScrollContainer.GetVScrollBar().Value;
		Rect2 viewRect = new Rect2( new Vector2( scrollX, scrollY ), ScrollContainer.Size );
		return controlRect.Intersects( viewRect );
	}

	public void Process( float delta )
	{
		// Nothing is refreshed or handled unless the Inventory tab is showing.
		if ( HubWindow.CurrentTab != HubTab.Inventory )
		{
			return;
		}

		// If no snapshot is found, snapshot is left at its default value and the swap calls below
		// are skipped.
		bool hasSnapshot = Simulation.CurrentState.GetPlayerSnapshot( Avatars.LocalPlayerId, out var snapshot );
		if ( hasSnapshot )
		{
			Update( snapshot );
		}

		// Recomputed every frame; if rects overlap, the last matching slot wins.
		HoveredSlot = null;
		foreach ( var slot in Slots )
		{
			// Skip slots not visible in the ScrollContainer
			if ( slot.SlotId >= 9 && !IsControlVisibleInScroll( slot ) )
				continue;

			// Calculate local mouse position relative to the correct parent
			Vector2 localMousePosition;
			// GetRect is in the parent's space, and toolbar and grid slots have different parents,
			// so the mouse is read in whichever parent the slot uses.
			if ( slot.SlotId < 9 ) // Toolbar slots (0–8)
				localMousePosition = Toolbar.GetLocalMousePosition();
			else // Grid slots (9+)
				localMousePosition = GridContainer.GetLocalMousePosition();

			if ( slot.GetRect().HasPoint( localMousePosition ) )
			{
				HoveredSlot = slot;

				// There are two possible cursor sizes because one accomodates a text bubble being attached below
				Gameplay.Tooltip.Show( slot.GetTooltipString(), GetGlobalMousePosition() + ( ( HeldInventorySlotId == -1 ) ? EMPTY_CURSOR_TOOLTIP_OFFSET : FILLED_CURSOR_TOOLTIP_OFFSET ) );
			}
		}

		// Key N moves the hovered slot's contents into toolbar slot N-1; for example, "3" targets
		// slot 2.
		if ( HoveredSlot != null && hasSnapshot )
		{
			int sourceSlotId = HoveredSlot.SlotId;
			if ( Input.IsActionJustPressed( "1" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 0 ); // Toolbar slot
			}
			if ( Input.IsActionJustPressed( "2" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 1 ); // Toolbar slot
			}
			if ( Input.IsActionJustPressed( "3" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 2 ); // Toolbar slot
			}
			if ( Input.IsActionJustPressed( "4" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 3 ); // Toolbar slot
			}
			if ( Input.IsActionJustPressed( "5" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 4 ); // Toolbar slot
			}
			if ( Input.IsActionJustPressed( "6" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 5 ); // Toolbar slot
			}
			if ( Input.IsActionJustPressed( "7" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 6 ); // Toolbar slot
			}
			if ( Input.IsActionJustPressed( "8" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 7 ); // Toolbar slot
			}
			if ( Input.IsActionJustPressed( "9" ) )
			{
				SwapHeldMaterialIntoSlotId( snapshot, sourceSlotId, 8 ); // Toolbar slot
			}
		}

		// A click with nothing held picks up a non-empty hovered slot. A click while holding drops
		// into the hovered slot, and clicking the held slot itself just puts it down.
		if ( Input.IsActionJustPressed( "LMB" ) && HoveredSlot != null )
		{
			if ( HeldInventorySlotId == -1 && HoveredSlot.Amount > 0 )
			{
				HoveredSlot.OnPickUp();
				HeldInventorySlotId = HoveredSlot.SlotId;
			}
			else if ( HeldInventorySlotId != -1 && hasSnapshot )
			{
				SwapHeldMaterialIntoSlotId( snapshot, HeldInventorySlotId, HoveredSlot.SlotId );
				HeldInventorySlotId = -1;
			}
		}

	}

}
