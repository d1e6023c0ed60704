/// <summary>
/// Outcome of a purchase: success, or a lack of money or inventory space.
/// </summary>
public enum BuyResult
{
	Success,
	NotEnoughMoney,
	NotEnoughInventorySpace,
}
