/*
 * Runs a HUD bar of three selectable particle accelerator slots, one for each beam type. Init
 * registers the bar as the static Instance, binds slot i to the beam type whose value is i, hooks
 * up each slot's button and selects slot 0. Mouse clicks and the next/previous handlers all go
 * through SetSelectedSlot. The static BeamType reads the selected slot and falls back to Proton.
 */
using Godot;
using Godot.Bridge;


namespace Atomcraft;

public partial class ParticleAcceleratorBarHUD : Control
{
	public const int MAX_SLOTS = 3;

	public static ParticleAcceleratorBarHUD Instance { get; private set; }
	/// <summary>
	/// Stays -1 until Init selects slot 0, so CurrentSlot returns null before then.
	/// </summary>
	public int CurrentSlotIndex { get; private set; } = -1;
	private HUDParticleAcceleratorSlot[] Slots;
	private Button[] SlotButtons;

	public HUDParticleAcceleratorSlot CurrentSlot
	{ 
		get
		{
			if (CurrentSlotIndex < 0 || CurrentSlotIndex >= Slots.Length)
			{
				return null;
			}

			return Slots[CurrentSlotIndex];
		} 
	}

	public static ParticleAcceleratorBeamType BeamType
	{
		get
		{
			// Falls back to Proton when the bar is not yet initialized or nothing is selected, so
			// callers never get null.
			if (Instance == null)
			{
				return ParticleAcceleratorBeamType.Proton;
			}

			if (Instance.CurrentSlot == null)
			{
				return ParticleAcceleratorBeamType.Proton;
			}

			return Instance.CurrentSlot.BeamType;
		}
	}

	public ParticleAcceleratorBarHUD Init()
	{
		Instance = this;

		Slots = new HUDParticleAcceleratorSlot[MAX_SLOTS];
		for (int i = 0; i < MAX_SLOTS; i++)
		{
			Slots[i] = GetNode<HUDParticleAcceleratorSlot>($"Slot_{i}");
			// The cast means the enum order decides which beam each slot shows: Slot_0 gets value
			// 0, Slot_1 gets value 1, and so on.
			Slots[i].Init((ParticleAcceleratorBeamType)i);
		}

		SlotButtons = new Button[MAX_SLOTS];
		for (int i = 0; i < MAX_SLOTS; i++)
		{
			SlotButtons[i] = GetNode<Button>($"Slot_{i}/Button");

			// A C# for loop shares a single i across iterations, so without this copy every lambda
			// would see the final value 3.
			int index = i;
			SlotButtons[i].Pressed += () => OnSlotButtonPressed(index);
		}


		//now setup for our current setting
		SetSelectedSlot(0);

		return this;
	}

	public void Update()
	{
		for (int i = 0; i < Slots.Length; i++)
		{
			Slots[i].Refresh();
		}
	}

	//called by no-mouse button
	public void OnNextSlotButtonPressed()
	{
		int newIndex = CurrentSlotIndex + 1;
		// Wraps forward, so from slot 2 the next slot is 0; the previous handler below wraps 0
		// back to 2.
		if (newIndex >= MAX_SLOTS)
		{
			newIndex = 0;
		}
		SetSelectedSlot(newIndex);
	}

	//called by no-mouse button
	public void OnPrevSlotButtonPressed()
	{
		int newIndex = CurrentSlotIndex - 1;
		if (newIndex < 0)
		{
			newIndex = MAX_SLOTS - 1;
		}
		SetSelectedSlot(newIndex);
	}

	//called by next/prev and buttons
	public void SetSelectedSlot(int index)
	{
		// Out-of-range indices are ignored and leave the current selection unchanged.
		if (index < 0 || index >= MAX_SLOTS)
		{
			return;
		}
		CurrentSlotIndex = index;

		for (int i = 0; i < MAX_SLOTS; i++)
		{
			Slots[i].SetSelected(i == CurrentSlotIndex);
		}
	}

	//called by button press
	private void OnSlotButtonPressed(int index)
	{
		if (index < 0 || index >= MAX_SLOTS)
		{
			return;
		}

		SetSelectedSlot(index);

	}
}
