/*
 * Shows one pixel tinted with a material's colour and eases it toward a target position each
 * frame. Init must run first to fetch the child TextureRect and set the target to the current
 * position.
 */
using Atomcraft;
using Godot;

public partial class CookingIngredientPixel : Control
{
    private TextureRect Pixel;
    private Vector2 TargetPosition;

    public CookingIngredientPixel Init()
    {
        Pixel = GetNode<TextureRect>("TextureRect");
        TargetPosition = Position;
        return this;
    }

    public void Show(short materialTypeId)
    {
        BaseMaterial material = Utils.ToMaterial(materialTypeId);
        Pixel.Modulate = material.Color;
        Show();
    }

    public void SetTargetPosition(Vector2 targetPosition)
    {
        TargetPosition = targetPosition;
    }

    public void Process(float delta)
    {
        // Each frame closes delta * 10 of the remaining gap, e.g. 0.16 at delta 0.016, which gives
        // an ease that slows near the target.
        Position = Position.Lerp(TargetPosition, delta * 10.0f);
    }
}
