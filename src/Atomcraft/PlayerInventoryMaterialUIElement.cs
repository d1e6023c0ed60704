/*
 * Displays one of the local player's material stacks as a row with its name, count, weight, phase
 * indicator and an 8x8 icon, and lets the player put that material into the current HUD slot. Init
 * must run first, because it resolves the child nodes and creates the image and texture that Show
 * repaints. Show stores the material id that the select button and the tooltip later read.
 */
using Godot;
using System;

namespace Atomcraft;

public partial class PlayerInventoryMaterialUIElement : Control
{
	private LocalizedLabel   LabelMaterialName;
	private LocalizedLabel   LabelCount;
	private LocalizedLabel   LabelWeight;
	private Button           ButtonSelect;
	private PhaseOfMatterUIElement PhaseOfMatterUIElement;
	private Image            Image;
	private ImageTexture     ImageTexture;
	private Sprite2D         Icon;

	public int      SlotId          { get; set; }
	public short    MaterialTypeId  { get; private set; }
	public Weight   WeightOfStack   { get; private set; }

	private const   int      WIDTH  =  8;

	public PlayerInventoryMaterialUIElement Init(int slotId)
	{
		SlotId = slotId;
		LabelMaterialName = GetNode<LocalizedLabel>("LabelMaterialName");
		LabelCount        = GetNode<LocalizedLabel>("LabelCount");
		LabelWeight       = GetNode<LocalizedLabel>("LabelWeight");
		ButtonSelect      = GetNode<Button>("ButtonSelect");
		ButtonSelect.Pressed += OnButtonSelectPressed;
		Icon              = GetNode<Sprite2D>("Icon");
		
		Image = Image.CreateEmpty(8, 8, false, Image.Format.Rgba8);
		ImageTexture = new ImageTexture();
		ImageTexture.CreateFromImage(Image);

		Icon.Texture = ImageTexture;

		PhaseOfMatterUIElement = GetNode<PhaseOfMatterUIElement>("PhaseOfMatter").Init();
		return this;
	}
	public void OnLocalizationChanged()
	{
		LabelMaterialName.OnLocalizationChanged();
		LabelCount       .OnLocalizationChanged();
		LabelWeight      .OnLocalizationChanged();
	}
	private void OnButtonSelectPressed()
	{
		GD.Print($"PlayerInventoryMaterialUIElement->OnButtonSelectPressed");
		// Outside creative mode the material must still be in some inventory slot, and a result of
		// -1 means it is in none, so nothing is assigned; in creative mode any shown material can
		// be picked.
		if (Game.SaveData_World.Mode != WorldMode.Creative
		 && Game.LocalPlayerSnapshot.GetFirstInventorySlotIdWithMaterial(MaterialTypeId) == -1)
		{
			GD.PrintErr($"PlayerInventoryMaterialUIElement->OnButtonSelectPressed: couldn't find inventory slot with material type id {MaterialTypeId}");
			return;
		}
		// The icon's global position is passed as the fly-in origin for the material entering the
		// selected HUD slot.
		Game.Inventory.ApplyMaterialTypeIdToInventorySlot(
			hudSlotIndex:		Inventory.CurrentSlotIndex,
			materialTypeId:		MaterialTypeId,
			flyInFromPosition:	Icon.GlobalPosition
		);
		// A value of -1 means the material has no pickup sound, so playback is skipped.
		int pickupSound = AudioCueTypes.GetPickupSound(MaterialTypeId);
		if (pickupSound != -1)
		{
			Audio.Play(index: pickupSound);
		}
	}
	public void Show(short materialTypeId)
	{
		// The id is stored before the lookup, so even when the lookup fails, the button and
		// tooltip use this new id while the labels keep their previous text.
		MaterialTypeId = materialTypeId;
		BaseMaterial baseMaterial = Materials.TryGetBaseMaterial(materialTypeId);
		if (baseMaterial == null)
		{
			GD.PrintErr($"PlayerInventoryMaterialUIElement->Show: couldn't find material type id {materialTypeId}");
			return;
		}
		LabelMaterialName.Text = baseMaterial.GetLocalizedNameWithBackup();
		int count = Game.LocalPlayerSnapshot.GetAmountOfMaterial(MaterialTypeId);
		LabelCount.Text = count.ToString();
		LabelCount.Visible = !Game.IsInCreativeMode;

		// Rows run from y 7 down to 0 and columns from 0 to 7. A pixel with no color for the
		// current animation tick is cleared to transparent, so nothing from a previously shown
		// material remains.
		for (int y = WIDTH-1; y >= 0; y--)
		{
			for (int x = 0; x < WIDTH; x++)
			{
				if (baseMaterial != null
				 && MaterialColorIndex.TryGetColor(MaterialTypeId, x, y, Gameplay.AnimTick, out Color color))
				{
					Image.SetPixel(x, y, color);
				}
				else
				{
					Image.SetPixel(x, y, Colors.Transparent);
				}
			}
		}
		Icon.Texture = ImageTexture.CreateFromImage(Image);
		PhaseOfMatterUIElement.SetBaseMaterial(baseMaterial);
		// A large count can make the product wrap negative. A negative result is clamped to
		// Int32.MaxValue - 1 and flagged so the weight label turns red.
		int weightOfStack = baseMaterial.Weight * count;
		bool isUnlimitedMass = false;
		if (weightOfStack < 0)
		{
			weightOfStack = Int32.MaxValue - 1;
			isUnlimitedMass = true;
		}
		WeightOfStack = new Weight(weightOfStack);
		LabelWeight.Text = WeightOfStack.ToString();
		LabelWeight.Modulate = isUnlimitedMass ? Colors.Red : Colors.White;
		LabelWeight.Visible = !Game.IsInCreativeMode;

		Visible = true;
	}
	public string GetTooltipString()
	{
		string str = "";
		BaseMaterial baseMaterial = Materials.TryGetBaseMaterial(MaterialTypeId);
		if (baseMaterial == null)
		{
			return str;
		}
		string materialName = baseMaterial.GetLocalizedNameWithBackup();
		string formula = Utils.ReplaceDigitsWithSubscript(baseMaterial.Formula);
		bool hasFormula = !string.IsNullOrEmpty(formula);
		string lineZero = materialName + (hasFormula ? " (" + formula + ")" : "") + "\n";
		// With the MaterialGuide upgrade, the hint text gets the material name in place of %1;
		// without it, a different hint with no name is appended.
		if (Game.LocalPlayerSaveData.HasUpgrade("MaterialGuide"))
		{
			str = lineZero + Tr("HOVERED_MATERIAL_UI_ENTRY").Replace("%1", materialName);
		}
		else
		{
			str = lineZero + Tr("HOVERED_MATERIAL_UI_ENTRY_NO_GUIDE");
		}
		return str;
	}
}
