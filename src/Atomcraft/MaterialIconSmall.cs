/*
 * Draws a material as an 8x8 pixel icon, using colors from MaterialColorIndex cut to a droplet or
 * cloud shape for liquids and gases, and shows status badges over it. Init fetches the child nodes
 * and wires up button events, so it must run before SetBaseMaterial or Process. OnButtonGuiInput
 * records which mouse button went down in a static field, and OnButtonPressed reads it to open the
 * guide on left click or the inventory on right click. Each Process call hides every badge and
 * then shows a check, spaceship or X depending on where the material is held.
 */
using Godot;

namespace Atomcraft;

public partial class MaterialIconSmall : Control
{
	public short BaseMaterialTypeId { get; private set; }

	Image Image = null!;
	ImageTexture ImageTexture = null!;
	TextureRect Outline = null!;
	Sprite2D Icon = null!;
	Button Button = null!;
	TextureRect Check = null!;
	TextureRect X = null!;
	TextureRect Spaceship = null!;
	const int WIDTH = 8;
	int Amount;

	public BaseMaterial? BaseMaterial { get; private set; }

	/// <summary>
	/// Masks are indexed [y, x]; true cells are drawn and false cells stay transparent.
	/// </summary>
	readonly static bool[,] MASK_LIQUID = new bool[,]
	{
		{ false, false, false, true, false, false, false, false },
		{ false, false, false, true, false, false, false, false },
		{ false, false, true, true, true, false, false, false },
		{ false, false, true, true, true, false, false, false },
		{ false, true, true, true, true, true, false, false },
		{ false, true, true, true, true, true, false, false },
		{ false, true, true, true, true, true, false, false },
		{ false, false, true, true, true, false, false, false },
	};

	readonly static bool[,] MASK_GAS = new bool[,]
	{
		{ false, false, true, true, false, false, false, false },
		{ false, true, true, true, true, true, false, false},
		{ true, true, true, true, true, true, true, false },
		{ true, true, true, true, true, true, false, false },
		{ false, true, true, true, true, true, true, false},
		{ false, false, true, true, true, true, true, true },
		{ false, true, true, true, true, true, true, false},
		{ false, false, true, true, true, true, false, false },
	};

	public void ShowOutline(bool show)
	{
		Outline.Visible = show;
	}

	/// <summary>
	/// States other than liquid and gas fill all 64 pixels.
	/// </summary>
	static bool GetMaskValueForPhase(int x, int y, MaterialState phase)
	{
		if (phase == MaterialState.Liquid)
		{
			return MASK_LIQUID[y, x];
		}
		else if (phase == MaterialState.Gas)
		{
			return MASK_GAS[y, x];
		}

		return true;
	}

	public MaterialIconSmall Init()
	{
		Icon = GetNode<Sprite2D>("Icon");
		Image = Image.CreateEmpty(WIDTH, WIDTH, false, Image.Format.Rgba8);
		ImageTexture = new ImageTexture();
		ImageTexture.CreateFromImage(Image);
		Icon.Texture = ImageTexture;

		Check = GetNode<TextureRect>("Check");
		X = GetNode<TextureRect>("X");
		Spaceship = GetNode<TextureRect>("Spaceship");
		Outline = GetNode<TextureRect>("Outline");

		Button = GetNode<Button>("Button");
		Button.MouseEntered += OnMouseEntered;
		Button.MouseExited += OnMouseExited;
		Button.Pressed += OnButtonPressed;
		Button.GuiInput += OnButtonGuiInput;

		Outline.Visible = false;

		return this;
	}

	void OnMouseEntered()
	{
		HoverSystem.SetHoveredControl(this);
	}

	void OnMouseExited()
	{
		HoverSystem.UnhoverControl(this);
	}

	/// <summary>
	/// Static, so it is shared by all icons and holds whichever left or right button was pressed
	/// last on any of them.
	/// </summary>
	static MouseButton MouseButtonPressed;

	void OnButtonGuiInput(InputEvent @event)
	{
		if (BaseMaterial == null)
		{
			return;
		}

		// Only presses of the left or right button update the field; other buttons leave the
		// previous value in place.
		if (@event is InputEventMouseButton mouseEvent && mouseEvent.Pressed)
		{
			if (mouseEvent.ButtonIndex == MouseButton.Left)
			{
				MouseButtonPressed = MouseButton.Left;
			}
			else if (mouseEvent.ButtonIndex == MouseButton.Right)
			{
				MouseButtonPressed = MouseButton.Right;
			}
		}
	}

	void OnButtonPressed()
	{
		if (BaseMaterial == null)
		{
			return;
		}

		if (MouseButtonPressed == MouseButton.Left)
		{
			GuideWindow.SwitchToMaterial(BaseMaterialTypeId);
		}
		else if (MouseButtonPressed == MouseButton.Right)
		{
			InventoryWindow.OpenToMaterial(BaseMaterialTypeId);
		}
	}

	public void SetBaseMaterial(short baseMaterialTypeId, int amount = 0)
	{
		BaseMaterialTypeId = baseMaterialTypeId;
		BaseMaterial = Materials.TryGetBaseMaterial(BaseMaterialTypeId);
		// On a missing material, the id and the null BaseMaterial are already stored, so clicks
		// are ignored, but the old pixels and amount stay as they were.
		if (BaseMaterial == null)
		{
			GD.PrintErr("MaterialIconSmall: SetBaseMaterial: Could not find BaseMaterial for type ID " + baseMaterialTypeId);
			return;
		}

		Amount = amount;

		for (var y = WIDTH - 1; y >= 0; y--)
		{
			for (var x = 0; x < WIDTH; x++)
			{
				// Colors are sampled once at the current AnimTick, so an animated material shows a
				// still frame until SetBaseMaterial is called again.
				if (GetMaskValueForPhase(x, y, BaseMaterial.State) && MaterialColorIndex.TryGetColor(BaseMaterialTypeId, x, y, Gameplay.AnimTick, out var color))
				{
					Image.SetPixel(x, y, color);
				}
				else
				{
					Image.SetPixel(x, y, Colors.Transparent);
				}
			}
		}

		// The image changes only reach the screen once a texture is built from the image again.
		Icon.Texture = ImageTexture.CreateFromImage(Image);
	}

	public void Process(float elapsed)
	{
		// Show Check if item is in inventory
		Check.Visible = false;
		// Every badge and the outline are reset each call, so at most one badge shows, and an
		// outline set by ShowOutline lasts only until the next Process.
		X.Visible = false;
		Spaceship.Visible = false;
		Outline.Visible = false;

		var saveData = Atomcraft.Game.LocalPlayerSaveData;
		if (saveData != null && saveData.ShowIsInInventory)
		{
			var materialAmountInPlayerInventory = Atomcraft.Game.LocalPlayerSnapshot!.GetAmountOfMaterial(BaseMaterialTypeId);
			var materialAmountInSpaceship = Atomcraft.Game.LocalSpaceship.GetAmountOfMaterial(BaseMaterialTypeId);

			// The player's own inventory takes priority over the spaceship, and X marks a material
			// held in neither.
			if (materialAmountInPlayerInventory > 0)
			{
				Check.Visible = true;
			}
			else if (materialAmountInSpaceship > 0)
			{
				Spaceship.Visible = true;
			}
			else
			{
				X.Visible = true;
			}
		}
	}
}
