/// <summary>
/// A store product's price and currency, empty until the store has answered.
/// </summary>
public class IAPProduct
{
    public string price = string.Empty;
    public string currency = string.Empty;
}
