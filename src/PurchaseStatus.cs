/// <summary>
/// Outcome of a purchase: complete, too little money, or an error.
/// </summary>
public enum PurchaseStatus
{
	COMPLETE,
	INSUFFICIENT_FUNDS,
	ERROR
}
