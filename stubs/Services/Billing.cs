// Stand-in for the Unibill billing plugin (the app store's in-app purchases). Billing is not
// rebuilt: the store knows the game's own products, read from its product table (GoogleFu DB_IAP),
// and answers unpaid: a purchase ends as failed, a restore finds nothing. Only a test's own call
// to ApproveNextPurchaseForTest makes one purchase succeed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StubSupport;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }
public enum PurchaseType { Consumable, NonConsumable, Subscription }

public class PurchasableItem
{
	public string Id { get; internal set; }
	public PurchaseType PurchaseType { get; internal set; }
	public string localizedTitle { get; internal set; }
	public string localizedPriceString { get; internal set; }
	public decimal priceInLocalCurrency { get; internal set; }
	public string isoCurrencySymbol { get; internal set; }
}

namespace Unibill
{
	public enum PurchaseFailureReason { UNKNOWN, DEVICE_NOT_SUPPORTED, PAYMENT_DECLINED, ProductNotAvailable, UserCancelled, BillerNotReady }

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; internal set; }
		public string Receipt { get; internal set; }
		public string TransactionId { get; internal set; }
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; internal set; }
		public PurchaseFailureReason Reason { get; internal set; }
		public string Message { get; internal set; }
	}
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<Unibill.PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<Unibill.PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseDeferred;
	public static event Action<bool> onTransactionsRestored;

	static readonly List<PurchasableItem> items = new List<PurchasableItem> ();
	static readonly Dictionary<string, int> purchases = new Dictionary<string, int> ();
	static string approvedReceipt;

	/// <summary>Reads the game's product table and reports the store ready.</summary>
	public static void Initialise (IList<object> config)
	{
		items.Clear ();
		Type table = AppDomain.CurrentDomain.GetAssemblies ().Select (a => a.GetType ("GoogleFu.DB_IAP")).FirstOrDefault (t => t != null);
		if (table != null) {
			object db = table.GetProperty ("Instance").GetValue (null);
			foreach (object row in (IEnumerable)table.GetField ("Rows").GetValue (db)) {
				Func<string, string> col = name => row.GetType ().GetField (name)?.GetValue (row)?.ToString () ?? "";
				string price = col ("_price");
				items.Add (new PurchasableItem {
					Id = col ("_applegoogleproductid"),
					PurchaseType = col ("_consumable") == "X" ? PurchaseType.Consumable : PurchaseType.NonConsumable,
					localizedTitle = col ("_name"),
					localizedPriceString = price,
					priceInLocalCurrency = decimal.TryParse (price.TrimStart ('$'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal p) ? p : 0m,
					isoCurrencySymbol = "USD",
				});
			}
		}
		onBillerReady?.Invoke (items.Count > 0 ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
	}

	public static PurchasableItem GetPurchasableItemById (string id) { return items.FirstOrDefault (i => i.Id == id); }
	public static int GetPurchaseCount (PurchasableItem item) { return purchases.TryGetValue (item.Id, out int n) ? n : 0; }
	public static void clearTransactions () { purchases.Clear (); }

	/// <summary>For a test only: the next purchase succeeds with this store receipt.</summary>
	public static void ApproveNextPurchaseForTest (string receipt) { approvedReceipt = receipt; }

	public static void initiatePurchase (PurchasableItem item, string developerPayload)
	{
		// The store answers a moment later, as the store's own sheet does.
		if (approvedReceipt != null) {
			string receipt = approvedReceipt;
			approvedReceipt = null;
			purchases [item.Id] = GetPurchaseCount (item) + 1;
			TweenRunner.Later (1f, () => onPurchaseCompleteEvent?.Invoke (new Unibill.PurchaseEvent { PurchasedItem = item, Receipt = receipt, TransactionId = "test-" + purchases [item.Id] }));
			return;
		}
		Debug.Log ("[Billing] purchase of " + item.Id + " declined: no payment here");
		TweenRunner.Later (1f, () => onPurchaseFailed?.Invoke (new Unibill.PurchaseFailedEvent { PurchasedItem = item, Reason = Unibill.PurchaseFailureReason.PAYMENT_DECLINED, Message = "payment declined" }));
	}

	/// <summary>Nothing was bought, so a restore finds nothing.</summary>
	public static void restoreTransactions ()
	{
		TweenRunner.Later (1f, () => onTransactionsRestored?.Invoke (true));
	}
}
