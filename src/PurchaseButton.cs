/*
 * Asks the shared UnibillProxy instance to purchase the item named by itemID.
 */
using UnityEngine;

public class PurchaseButton : MonoBehaviour
{
	public string itemID;

	public void Purchase()
	{
		UnibillProxy.Instance.PurchaseItem(itemID);
	}
}
