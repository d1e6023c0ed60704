/*
 * Whether a purchase is possible, and if not, the reason why.
 */
using Godot;

public enum CanBuyStateEnum
{
	CanBuy,
	CannotBuyNoSpace,
	CannotBuyNotEnoughMaterials,
	Error,
}
