/*
 * A Godot control that draws one cell of a periodic table and lets the player feed matching
 * inventory materials into that element's restoration total. Init must run first: it resolves the
 * six child nodes and applies the per-element settings that Refresh and Process rely on. Refresh
 * picks which layers are visible for a status. Process, given the frame delta by its caller,
 * brightens the undiscovered border as the mouse nears and fills the progress bar from world save
 * data. It also handles clicks, promotes the cell to Restored, shows a tooltip and saves world
 * header data at most once per interval.
 */
using Godot;

namespace Atomcraft;

public partial class PeriodicTableElement : Control
{
	TextureRect BGDiscovered;
	TextureRect BGCompletelyFilled;
	TextureRect BorderUndiscovered;
	TextureRect BorderDiscovered;
	TextureRect ElementSymbol;
	TextureProgressBar TextureProgressBar;

	/// <summary>
	/// Reads through Settings, so using it before Init throws a NullReferenceException.
	/// </summary>
	public int AtomicNumber => Settings.AtomicNumber;

	public PeriodicTableElementStatus Status { get; private set; }

	private PeriodicTableElementSettings Settings;

	/// <summary>
	/// Recomputed on every read from the current global rect and mouse position; Process reads it
	/// twice per frame.
	/// </summary>
	private bool IsHovered => GetGlobalRect().HasPoint(GetGlobalMousePosition());

	private float TimeSinceLastSave = 0f;
	/// <summary>
	/// -1 means no baseline yet, so the first save tick only records the count and never saves.
	/// </summary>
	private int LastSavedGatheredCount = -1;
	const float SAVE_INTERVAL = 5f;

	private const float UNDISCOVERED_MODULATE_MULTIPLIER = 0.5f;

	private Vector2 Centerpoint => GetGlobalRect().Position + GetGlobalRect().Size / 2f;

	public PeriodicTableElement Init(PeriodicTableElementSettings settings)
	{
		Settings = settings;

		BGDiscovered = GetNode<TextureRect>("BGDiscovered");
		TextureProgressBar = GetNode<TextureProgressBar>("TextureProgressBar");
		BGCompletelyFilled = GetNode<TextureRect>("BGCompletelyFilled");
		BorderUndiscovered = GetNode<TextureRect>("BorderUndiscovered");
		BorderDiscovered = GetNode<TextureRect>("BorderDiscovered");
		ElementSymbol = GetNode<TextureRect>("ElementSymbol");

		BGDiscovered.Modulate = settings.DiscoveredBackgroundColor;
		TextureProgressBar.Modulate = settings.DiscoveredFillColor;

		BGCompletelyFilled.Texture = Settings.BGCompletelyFilled;

		// Base brightness of the undiscovered border; Process adds up to 0.5 more as the mouse
		// nears.
		BorderUndiscovered.Modulate = Colors.White * UNDISCOVERED_MODULATE_MULTIPLIER;

		BorderDiscovered.Texture = Settings.BorderDiscovered;

		ElementSymbol.Texture = Settings.ElementSymbol;

		return this;
	}
	/// <summary>
	/// Each branch sets all six layers explicitly, so no visibility is left over from the previous
	/// status; an unrecognized status is still stored but only logs an error.
	/// </summary>
	public void Refresh(PeriodicTableElementStatus status)
	{
		Status = status;

		switch (Status)
		{
			case PeriodicTableElementStatus.Undiscovered:
				BGDiscovered.Visible = false;
				TextureProgressBar.Visible = false;
				BGCompletelyFilled.Visible = false;
				BorderUndiscovered.Visible = true;
				BorderDiscovered.Visible = false;
				ElementSymbol.Visible = true;
				ElementSymbol.Modulate = Colors.Gray;
				break;
			case PeriodicTableElementStatus.Discovered:
				BGDiscovered.Visible = true;
				TextureProgressBar.Visible = true;
				BGCompletelyFilled.Visible = false;
				BorderUndiscovered.Visible = false;
				BorderDiscovered.Visible = true;
				ElementSymbol.Visible = true;
				ElementSymbol.Modulate = Colors.White;
				break;
			case PeriodicTableElementStatus.Restored:
				BGDiscovered.Visible = false;
				TextureProgressBar.Visible = false;
				BGCompletelyFilled.Visible = true;
				BorderUndiscovered.Visible = false;
				BorderDiscovered.Visible = true;
				ElementSymbol.Visible = true;
				ElementSymbol.Modulate = Colors.Black;
				break;
			default:
				GD.PrintErr("PeriodicTableElement->Refresh: unrecognized status: " + status.ToString());
				break;
		}
	}
	public void Process(float delta)
	{
		// Border Undiscovered Mouse Proximity Effect
		Vector2 mouse = GetGlobalMousePosition();
		float distanceFromCenter = Centerpoint.DistanceTo(mouse);

		// lower number means more proximity
		// this is defining the range of the proximity effect. max modulate is clamped 0-0.5.
		float dist = Mathf.Clamp(10f / distanceFromCenter, 0f, 0.5f);
		// Example: 20 px from centre gives 10/20 = 0.5, so full white (1.0); 100 px gives 0.1, so
		// 0.6. At 0 px the float division yields infinity, which the clamp caps at 0.5.
		BorderUndiscovered.Modulate = Colors.White * (UNDISCOVERED_MODULATE_MULTIPLIER + dist);

		// Update progress bar.

		AtomicNumber atomicNumber = new AtomicNumber(Settings.AtomicNumber);

		int gatheredCount = Game.SaveData_World.GetRestoredElementAmount(atomicNumber);
		int requiredForRestoration = Tunables.RepairRequirements[Settings.AtomicNumber];

		// Example: 3 gathered of 12 required gives 0.25, so the bar shows 25; the clamp holds it
		// at 100 once the requirement is met.
		float filled = Mathf.Clamp((float)gatheredCount / (float)requiredForRestoration, 0f, 1f);

		TextureProgressBar.Value = filled * 100;

		// If we're hovered, check for mouse clicks.
		// Only clicking and providing components is allowed, cannot remove.

		if (IsHovered)
		{
			// Careful!
			bool canGive = Status == PeriodicTableElementStatus.Discovered && gatheredCount < requiredForRestoration;

			string displayName = Strings.GetLocalizedElementName(Settings.AtomicNumber);

			// The localized display name is converted to a material id, and the guide opens only
			// if that id resolves to a base material.
			if (Input.IsActionJustPressed("RMB") && Game.LocalPlayerSaveData.HasUpgrade("MaterialGuide"))
			{
				short typeID = Materials.ToMaterialTypeId(displayName, false);

				if (Materials.TryGetBaseMaterial(typeID) != null)
				{
					GuideWindow.OpenToMaterial(HubTab.Guide, typeID);
				}
			}

			// IsActionPressed is true on every frame the button is held, so units keep moving each
			// frame while the cursor stays over the cell.
			if (Input.IsActionPressed("LMB") && canGive)
			{
				// If control is held, dump all of this element into the restoration requirement - up to the max -
				// regardless of hold speed.

				if (Input.IsKeyPressed(Key.Ctrl))
				{
					int shortfallInRestored = requiredForRestoration - gatheredCount;
					int playerHeldElementAmount = Game.LocalPlayerSnapshot.GetAmountOfElementInAnyForm(Settings.AtomicNumber);

					// Example: 12 required and 5 gathered leave a shortfall of 7; a player holding
					// 4 moves 4, and the loop stops early if no matching material id (-1) remains.
					int removalAmount = Mathf.Min(shortfallInRestored, playerHeldElementAmount);

					for (int i = 0; i < removalAmount; i++)
					{
						short typeId = Game.LocalPlayerSnapshot.GetFirstMaterialTypeIdInInventoryToMatchAtomicNumber(Settings.AtomicNumber);

						if (typeId == -1)
							break;

						Game.LocalPlayerSnapshot.Remove(typeId, 1);

						Game.SaveData_World.AddRestoredElement(atomicNumber, 1);
						// Refreshed so the tooltip and save check later in this frame see the new
						// total.
						gatheredCount = Game.SaveData_World.GetRestoredElementAmount(atomicNumber);
					}
				}
				else
				{
					// If shift was held this tick, bypass the reverse hold speed reduction.
					// Player must be holding on the element slot to give resources else input goes dead.

					int i_iterations = Input.IsKeyPressed(Key.Shift) ? 10 : 1;

					// Give resources provided to this Element.
					for (int i = 0; i < i_iterations; i++)
					{
						short typeId = Game.LocalPlayerSnapshot.GetFirstMaterialTypeIdInInventoryToMatchAtomicNumber(Settings.AtomicNumber);

						if (typeId == -1)
							break;

						Game.LocalPlayerSnapshot.Remove(typeId, 1);

						Game.SaveData_World.AddRestoredElement(atomicNumber, 1);
						gatheredCount = Game.SaveData_World.GetRestoredElementAmount(atomicNumber);
					}
				}
			}
		}

		// Promotion reads the world save rather than gatheredCount, and it sets Status directly
		// without calling Refresh, so this method changes no layer visibility.
		if (Status == PeriodicTableElementStatus.Discovered && Game.SaveData_World.IsElementRestored(atomicNumber))
		{
			Status = PeriodicTableElementStatus.Restored;
			HubWindow.Refresh();
			ProgressionWindow.DoFXBurst(GetGlobalMousePosition());
		}

		// Display tooltip
		if (IsHovered)
		{
			// Define the base text as the element's native name.
			string tooltipBaseText = Strings.GetLocalizedElementName(Settings.AtomicNumber) + "\n";

			// Append the element's status.
			switch (Status)
			{
				case PeriodicTableElementStatus.Undiscovered:
					tooltipBaseText += Tr("TOOLTIP_ELEMENT_UNDISCOVERED");
					break;
				case PeriodicTableElementStatus.Discovered:
					tooltipBaseText += Tr("TOOLTIP_ELEMENT_DISCOVERED");
					break;
				case PeriodicTableElementStatus.Restored:
					tooltipBaseText += Tr("TOOLTIP_ELEMENT_RESTORED");
					break;
			}

			// If the element has been discovered, add the progress to restore.
			if (Status == PeriodicTableElementStatus.Discovered)
			{
				// %1 and %2 in the translated text are replaced with the gathered and required
				// counts.
				tooltipBaseText += "\n" + Tr("TOOLTIP_ELEMENT_APPLY").Replace("%1", gatheredCount.ToString()).Replace("%2", requiredForRestoration.ToString());
				tooltipBaseText += "\n" + Tr("TOOLTIP_YOU_HAVE") + " " + Game.LocalPlayerSnapshot.GetAmountOfElementInAnyForm(Settings.AtomicNumber).ToString();
			}

			Gameplay.Tooltip.Show(tooltipBaseText, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
		}

		// Periodically save data.
		TimeSinceLastSave += delta;

		// Delta accumulates to 5 seconds; a save happens only if the count differs from the last
		// saved one, and the timer resets either way.
		if(TimeSinceLastSave >= SAVE_INTERVAL)
		{
			if (LastSavedGatheredCount == -1)
			{
				// initialize.
				LastSavedGatheredCount = gatheredCount;
			}

			if(gatheredCount != LastSavedGatheredCount)
			{
				// gathered amount has changed since last save.
				Game.SaveWorldHeaderData();
				GD.Print($"Saved world header data for element {Settings.AtomicNumber} - gathered count: {gatheredCount}");
				LastSavedGatheredCount = gatheredCount;
			}

			TimeSinceLastSave = 0f;
		}
	}
}
