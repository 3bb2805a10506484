// Stand-in for the HoneyTracks analytics library: each tracked event is logged with Debug.Log.
using System.Collections.Generic;
using UnityEngine;

namespace HoneyTracks {
	public class Item {
		public string id, name, category;

		public Item(string id, string name, string category) {
			this.id = id;
			this.name = name;
			this.category = category;
		}

		public override string ToString() { return name + "#" + id; }
	}

	public class GameCurrency {
	}
}

public class HoneyTracksManagerBase {
	static readonly Dictionary<string, HoneyTracksManagerBase> _spaces = new Dictionary<string, HoneyTracksManagerBase>();
	readonly string _space;

	HoneyTracksManagerBase(string space) { _space = space; }

	public static HoneyTracksManagerBase Space(string space) {
		HoneyTracksManagerBase tracker;
		if (!_spaces.TryGetValue(space, out tracker)) {
			tracker = new HoneyTracksManagerBase(space);
			_spaces[space] = tracker;
		}
		return tracker;
	}

	public void TrackFeatureUsage(string feature, string subFeature, string detail = "", int value = 1) {
		Log("TrackFeatureUsage", feature, subFeature, detail, value);
	}

	public void TrackVirtualCurrencyPurchase(int amount, string currencyName, string category, double price, string priceCurrency, double revenue, string revenueCurrency) {
		Log("TrackVirtualCurrencyPurchase", amount, currencyName, category, price, priceCurrency, revenue, revenueCurrency);
	}

	public void TrackVirtualGoodsItemPurchase(string category, HoneyTracks.Item item, double price, string currencyName, HoneyTracks.GameCurrency currency, int amount, bool flag) {
		Log("TrackVirtualGoodsItemPurchase", category, item, price, currencyName, amount, flag);
	}

	public void TrackSignup() { Log("TrackSignup"); }

	public void TrackLogin() { Log("TrackLogin"); }

	public void TrackLogout() { Log("TrackLogout"); }

	/// <summary>
	/// Only logs the call; the real library sends each tracked event to the HoneyTracks service.
	/// </summary>
	void Log(string method, params object[] args) {
		Debug.Log(string.Format("HoneyTracks[{0}].{1}({2})", _space, method, string.Join(", ", args)));
	}
}
