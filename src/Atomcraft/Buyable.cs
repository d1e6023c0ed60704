/*
 * Shows a purchasable material as a coloured square and plays a short scale-and-rotate wobble
 * after StartWobble. Init must run before ApplySettings, and Process must be called each frame to
 * animate.
 */
using Godot;

namespace Atomcraft;

public partial class Buyable : Control
{
	private ColorRect ColorRect;
	private short MaterialTypeId;
	
	public BaseMaterial BaseMaterial
	{
		get
		{
			return Materials.TryGetBaseMaterial(MaterialTypeId);
		}
	}

	public int Price
	{
		get;
		private set;
	}
	
	public int PriceFor64
	{
		get
		{
			return Price * 32;
		}
	}
	
	private float WOBBLE_SIZE_INCREASE = 0.25f;
	private float WOBBLE_DURATION = 0.35f;
	private float WOBBLE_ROTATION = 5.0f;
	
	private float WobbleRemainingDuration = 0.0f;
	private bool IsRight = false;
	
	public void Init()
	{
		ColorRect = GetNode<ColorRect>("ColorRect");
	}

	public void ApplySettings(short materialTypeId, int price)
	{
		MaterialTypeId = materialTypeId;
		Price = price;

		ColorRect.Color = BaseMaterial.Color;
	}
	
	public void StartWobble(bool isRight)
	{
		IsRight = isRight;
		WobbleRemainingDuration = WOBBLE_DURATION;
	}

	public void Process(float delta)
	{
		if (WobbleRemainingDuration > 0.0f)
		{
			WobbleRemainingDuration -= delta;
			
			// This is the sine of the remaining fraction, 0 at start and end and peaking midway:
			// with 0.175 of 0.35 seconds left it gives sin(π/2)=1, so the scale is 1.25. On the
			// frame the time runs out it clamps to 0, restoring scale 1 and rotation 0.
			float remaining_proportion = Mathf.Sin(Mathf.Clamp(WobbleRemainingDuration / WOBBLE_DURATION, 0.0f, 1.0f) * Mathf.Pi);
			float scale_increase = remaining_proportion * WOBBLE_SIZE_INCREASE;
			float rotation_radians = remaining_proportion * WOBBLE_ROTATION * 2.0f * Mathf.Pi;
			
			if (IsRight)
				rotation_radians *= -1.0f;
			
			ColorRect.Scale = new Vector2(1.0f + scale_increase, 1.0f + scale_increase);
			ColorRect.Rotation = rotation_radians;
		}		
	}
}
