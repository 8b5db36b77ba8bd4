// Stand-in for Unibill (in-app billing): PurchaseEvent, what a completed purchase reports.
public class PurchaseEvent
{
    public PurchasableItem PurchasedItem { get; private set; }

    internal PurchaseEvent(PurchasableItem purchasedItem)
    {
        PurchasedItem = purchasedItem;
    }
}
