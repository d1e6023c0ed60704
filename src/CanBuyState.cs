/// <summary>
/// Wraps a CanBuyStateEnum, and Value is true only for CanBuy.
/// </summary>
public struct CanBuyState
{
    public CanBuyStateEnum State;

    public CanBuyState(CanBuyStateEnum state)
    {
        State = state;
    }

    public bool Value => State == CanBuyStateEnum.CanBuy;
}
