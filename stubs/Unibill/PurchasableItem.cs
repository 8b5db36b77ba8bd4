// Stand-in for Unibill (in-app billing): PurchasableItem, a product of the store, by its id.
public class PurchasableItem
{
    public string Id { get; private set; }

    internal PurchasableItem(string id)
    {
        Id = id;
    }
}
