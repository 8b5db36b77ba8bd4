// Stand-in for Unibill (in-app billing): Unibiller, the billing front. No store is behind it:
// initialisation succeeds, every purchase fails (nothing is paid) and restoring finds nothing.
// Callbacks are raised at once, inside the call that causes them, to every subscriber.
using System;

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchasableItem> onPurchaseFailed;
    // No store dialog exists to cancel, so this is never raised.
#pragma warning disable CS0067
    public static event Action<PurchasableItem> onPurchaseCancelled;
#pragma warning restore CS0067

    private static bool completeNextPurchase;

    // Initialisation errors; initialisation never fails here, so there are none.
    public static string Errors
    {
        get { return string.Empty; }
    }

    public static void Initialise()
    {
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    public static void initiatePurchase(string purchasableId, string developerPayload)
    {
        PurchasableItem item = new PurchasableItem(purchasableId);
        if (completeNextPurchase)
        {
            completeNextPurchase = false;
            onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(item));
            return;
        }
        onPurchaseFailed?.Invoke(item);
    }

    // Nothing was ever bought, so there is nothing to restore and no callback.
    public static void restoreTransactions()
    {
    }

    /// <summary>
    /// FOR TESTS ONLY: makes the next initiatePurchase complete instead of failing, once.
    /// Nothing in the game or the stand-ins calls this.
    /// </summary>
    public static void CompleteNextPurchaseForTest()
    {
        completeNextPurchase = true;
    }
}
