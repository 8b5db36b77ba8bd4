/*
 * Bridges the Unibill purchasing library to the game. It subscribes to the biller's events, starts
 * the biller and forwards purchase requests. Purchase results become calls on UIController and
 * grants in GameState. Handlers are attached before Initialise is called and detached in
 * OnDestroy, so the static events stop referring to this object.
 */
using UnityEngine;

public class UnibillProxy : MonoBehaviour {

    public static UnibillProxy Instance;

    public UnibillProxy() {
        Instance = this;
    }

    private void Start() {
        Unibiller.onBillerReady += this.HandleonBillerReady;
        Unibiller.onPurchaseCompleteEvent += this.HandleonPurchaseCompleteEvent;
        Unibiller.onPurchaseFailed += this.HandleonPurchaseFailed;
        Unibiller.onPurchaseCancelled += this.HandleonPurchaseCancelled;
        Unibiller.Initialise();
    }

    private void OnDestroy() {
        Unibiller.onBillerReady -= this.HandleonBillerReady;
        Unibiller.onPurchaseCompleteEvent -= this.HandleonPurchaseCompleteEvent;
        Unibiller.onPurchaseFailed -= this.HandleonPurchaseFailed;
        Unibiller.onPurchaseCancelled -= this.HandleonPurchaseCancelled;
    }

    private void HandleonPurchaseCancelled(PurchasableItem obj) {
        UIController.Instance.PurchaseCancelled();
    }

    private void HandleonPurchaseFailed(PurchasableItem obj) {
        UIController.Instance.PurchaseFailed();
    }

    public void PurchaseItem(string itemID) {
        Debug.Log("Purchasing: " + itemID);
        UIController.Instance.PurchaseStart();
        Unibiller.initiatePurchase(itemID, "");
    }

    public void RestorePurchases() {
        Unibiller.restoreTransactions();
    }

    private void HandleonPurchaseCompleteEvent(PurchaseEvent obj) {
        // Product IDs missing from the purchasable table are ignored, and the UI receives no
        // success call.
        if (Purchase.PurchasableItems.Contains(obj.PurchasedItem.Id)) {
            // The entry is read as gold, cash and a membership flag, so an entry of 100, 5000, 0
            // adds 100 gold and 5000 cash without membership.
            int[] itemArray = (int[])Purchase.PurchasableItems[obj.PurchasedItem.Id];
            GameState.AddGold(itemArray[0]);
            GameState.AddCash(itemArray[1]);
            if (itemArray[2] == 1) {
                GameState.IsMember = true;
                UIController.Instance.HideMemberPrompt();
            }
            // Any recognised purchase turns ads off, whether or not it grants membership.
            GameState.EnableAds = false;
            UIController.Instance.PurchaseSucceeded();
        }
    }

    private void HandleonBillerReady(UnibillState obj) {
        if (obj == UnibillState.CRITICAL_ERROR) {
            Debug.Log("Unibill error: " + Unibiller.Errors);
        }
        else {
            Debug.Log("Unibill is ready!");
        }
    }
}
