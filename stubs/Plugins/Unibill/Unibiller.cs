// Stand-in for the Unibill in-app billing library: a biller that answers unpaid. It is ready with
// the product ids the scripts name, a purchase ends in onPurchaseFailed, purchase counts stay 0 and
// a restore restores nothing. Only tests may set TestPurchaseSucceeds to make purchases complete.
// As the real library answers only once the store has replied, the ready and restore answers come
// on a later frame (the next Update of an object kept across scene loads), never inside the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unibill.Impl {
	public enum BillingPlatform { GooglePlay, AmazonAppstore }
}

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem {
	public string Id { get; private set; }
	public string name { get; private set; }
	public string localizedPriceString { get; private set; }
	public string isoCurrencySymbol { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }

	public PurchasableItem(string id, string name, decimal price) {
		Id = id;
		this.name = name;
		priceInLocalCurrency = price;
		isoCurrencySymbol = "USD";
		localizedPriceString = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
	}
}

public class PurchaseEvent {
	public PurchasableItem PurchasedItem { get; private set; }
	public string Receipt { get; private set; }

	public PurchaseEvent(PurchasableItem item, string receipt) {
		PurchasedItem = item;
		Receipt = receipt;
	}
}

public static class Unibiller {
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<bool> onTransactionsRestored;

	public static Unibill.Impl.BillingPlatform BillingPlatform { get; set; }

	/// <summary>Tests only: while true, a purchase completes (onPurchaseCompleteEvent) and is counted.</summary>
	public static bool TestPurchaseSucceeds;

	static readonly PurchasableItem[] _items = {
		new PurchasableItem("bungeemummy.scarabs.100", "Pile of Scarabs", 0.99m),
		new PurchasableItem("bungeemummy.scarabs.220", "Pouch of Scarabs", 1.99m),
		new PurchasableItem("bungeemummy.scarabs.490", "Sack of Scarabs", 3.99m),
		new PurchasableItem("bungeemummy.scarabs.900", "Magical Crate of Scarabs", 6.99m),
		new PurchasableItem("bungeemummy.scarabs.2400", "Crate of Scarabs", 16.99m),
		new PurchasableItem("bungeemummy.scarabs.6900", "Chest of Scarabs", 44.99m),
		new PurchasableItem("bungeemummy.scarabs.18500", "Sarcophagus of Scarabs", 99.99m),
		new PurchasableItem("bungeemummy.adfreeversion", "Ad Free Version", 1.99m),
	};
	static readonly Dictionary<string, int> _purchaseCounts = new Dictionary<string, int>();

	/// <summary>Tests only: drops every subscriber, purchase count and the paid switch.</summary>
	public static void Reset() {
		onBillerReady = null;
		onPurchaseCancelled = null;
		onPurchaseFailed = null;
		onPurchaseCompleteEvent = null;
		onTransactionsRestored = null;
		_purchaseCounts.Clear();
		TestPurchaseSucceeds = false;
		BillingPlatform = Unibill.Impl.BillingPlatform.GooglePlay;
	}

	public static void Initialise(object runtimeProducts = null) {
		AnswerLater(() =>
		{
			Debug.Log("Unibiller: ready");
			if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
		});
	}

	public static PurchasableItem GetPurchasableItemById(string id) {
		return Array.Find(_items, i => i.Id == id);
	}

	public static int GetPurchaseCount(string id) {
		int count;
		return _purchaseCounts.TryGetValue(id, out count) ? count : 0;
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload = "") {
		if (item != null && TestPurchaseSucceeds) {
			_purchaseCounts[item.Id] = GetPurchaseCount(item.Id) + 1;
			Debug.Log("Unibiller: purchase completed " + item.Id);
			if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, "test-receipt-" + item.Id + "-" + _purchaseCounts[item.Id]));
			return;
		}
		Debug.Log("Unibiller: purchase failed " + (item == null ? "(unknown item)" : item.Id));
		if (onPurchaseFailed != null) onPurchaseFailed(item);
	}

	public static void restoreTransactions() {
		AnswerLater(() =>
		{
			Debug.Log("Unibiller: nothing to restore");
			if (onTransactionsRestored != null) onTransactionsRestored(true);
		});
	}

	static void AnswerLater(Action answer)
	{
		GameObject answering = new GameObject("Unibiller");
		UnityEngine.Object.DontDestroyOnLoad(answering);
		answering.AddComponent<UnibillerAnswer>()._answer = answer;
	}
}

/// <summary>Gives one answer of the biller in its first Update, then goes.</summary>
sealed class UnibillerAnswer : MonoBehaviour {
	internal Action _answer;

	void Update() {
		Destroy(gameObject);
		_answer();
	}
}
