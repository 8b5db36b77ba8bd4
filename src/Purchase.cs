/*
 * Charges in-game purchases against GameState balances and keeps a table of store product ids
 * mapped to reward arrays. The cost-and-membership Item overload picks the currency, then
 * delegates to the PaymentType overload, which checks the chosen balance again before spending.
 * ItemForGold spends gold directly, skipping any cash conversion.
 */
using System;
using System.Collections;
using UnityEngine;

public class Purchase
{
	#region Single Items
	
	/// <summary>
	/// Logs the id and reports completion without reading or changing any balance.
	/// </summary>
	public static PurchaseStatus IAP(string id)
	{
		Debug.Log("IAP Purchase: " + id);
		
		return PurchaseStatus.COMPLETE;
	}
	
	/// <summary>
	/// Cash is preferred only when it covers the cost and the item is open to this player.
	/// Otherwise the converted gold price is tried. For example, a members-only item bought by a
	/// non-member with enough cash still falls through to the gold check.
	/// </summary>
	public static PurchaseStatus Item(int cashCost, bool membersOnly)
	{
		Debug.Log("Members only? " + membersOnly);
		Debug.Log("Is Member? " + GameState.IsMember);
		int goldCost = Utility.CashCostToGoldCost(cashCost);
		
		// If player has sufficient funds, charge him for it
		if ( GameState.Cash >= cashCost )
		{
			if ( !membersOnly || (membersOnly && GameState.IsMember) )
			{
				return Purchase.Item(cashCost, PaymentType.CASH);
			}
		}
		
		if ( GameState.Gold >= goldCost )
		{
			return Purchase.Item(cashCost, PaymentType.GOLD);
		}
		
		Debug.Log("Couldn't purchase, insufficient funds!");
		return PurchaseStatus.INSUFFICIENT_FUNDS;
	}
	
	public static PurchaseStatus Item(int cashCost)
	{
		return Purchase.Item(cashCost, false);
	}
	
	/// <summary>
	/// A cost equal to the gold balance is accepted, because only a strictly greater cost is
	/// rejected.
	/// </summary>
	public static PurchaseStatus ItemForGold(int goldCost)
	{
		if ( goldCost > GameState.Gold )
		{
			return PurchaseStatus.INSUFFICIENT_FUNDS;
		}
		else
		{
			GameState.SpendGold(goldCost);
			return PurchaseStatus.COMPLETE;
		}
	}
	
	/// <summary>
	/// ERROR comes back only when the payment type is neither CASH nor GOLD. The gold price is
	/// always derived from cashCost.
	/// </summary>
	public static PurchaseStatus Item(int cashCost, PaymentType paymentType)
	{
		int goldCost = Utility.CashCostToGoldCost(cashCost);
		
		Debug.Log("Cash Balance: " + GameState.Cash);
		Debug.Log("Gold Balance: " + GameState.Gold);
		
		if ( paymentType == PaymentType.CASH )
		{
			if ( cashCost > GameState.Cash )
			{
				return PurchaseStatus.INSUFFICIENT_FUNDS;
			}
			else
			{
				GameState.SpendCash(cashCost);
				return PurchaseStatus.COMPLETE;
			}
		}
		else if ( paymentType == PaymentType.GOLD )
		{
			if ( goldCost > GameState.Gold )
			{
				return PurchaseStatus.INSUFFICIENT_FUNDS;
			}
			else
			{
				GameState.SpendGold(goldCost);
				return PurchaseStatus.COMPLETE;
			}
		}
		
		return PurchaseStatus.ERROR;
	}
	
	#endregion Single Items
	
	#region Variables
	
	/// <summary>
	/// The static constructor fills this table before Purchase is first used.
	/// </summary>
	public static Hashtable PurchasableItems;
	
	static Purchase()
	{
		// { gold, cash, membership}
		Purchase.PurchasableItems = new Hashtable();
		Purchase.PurchasableItems["com.brivoria.nolimit.50goldb"] = new int[]{50,0,0};
		Purchase.PurchasableItems["com.brivoria.nolimit.100gold"] = new int[]{100,0,0};
		Purchase.PurchasableItems["com.brivoria.nolimit.300gold"] = new int[]{250,0,0};
		Purchase.PurchasableItems["com.brivoria.nolimit.500gold"] = new int[]{500,0,0};
		Purchase.PurchasableItems["com.brivoria.nolimit.750gold"] = new int[]{750,0,0};
		Purchase.PurchasableItems["com.brivoria.nolimit.5000cash"] = new int[]{0,5000,0};
		Purchase.PurchasableItems["com.brivoria.nolimit.membership"] = new int[]{100,0,1};
		Purchase.PurchasableItems["com.brivoria.nolimit.membership2"] = new int[]{100,0,1};
		Purchase.PurchasableItems["com.brivoria.nolimit.membershipyearly"] = new int[]{100,0,1};
		Purchase.PurchasableItems["com.brivoria.nolimit.tip"] = new int[]{0,0,0};
	}
	
	#endregion
}
