/// <summary>
/// The currency a price is paid in: cash, or gold.
/// </summary>
public enum PaymentType
{
	CASH,
	GOLD
}
