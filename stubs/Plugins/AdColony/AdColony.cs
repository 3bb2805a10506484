// Stand-in for the AdColony ad SDK: every configured zone has an ad ready; a query reports the
// zone's availability through OnAdAvailabilityChange and a show reports at once through
// OnVideoFinished. With AdsAvailable false the zones report none and a show reports not shown.
using System;
using UnityEngine;

public static class AdColony {
	public static Action<bool, string> OnAdAvailabilityChange;
	public static Action<bool> OnVideoFinished;

	static string[] _zones = new string[0];
	static bool _adsAvailable = true;

	/// <summary>Switch for hosts and tests; a change is reported for every configured zone.</summary>
	public static bool AdsAvailable {
		get { return _adsAvailable; }
		set {
			_adsAvailable = value;
			foreach (string zone in _zones) ReportAvailability(zone);
		}
	}

	public static void Configure(string appVersion, string appId, string[] zoneIds) {
		Debug.Log("AdColony: Configure " + appVersion + " " + appId);
		_zones = zoneIds;
	}

	public static bool IsVideoAvailable(string zoneId) { return ReportAvailability(zoneId); }

	public static bool IsV4VCAvailable(string zoneId) { return ReportAvailability(zoneId); }

	public static void ShowVideoAd(string zoneId) { Show("ShowVideoAd", zoneId); }

	public static void ShowV4VC(bool popup, string zoneId) { Show("ShowV4VC", zoneId); }

	static bool ReportAvailability(string zoneId) {
		bool available = _adsAvailable && Array.IndexOf(_zones, zoneId) >= 0;
		if (OnAdAvailabilityChange != null) OnAdAvailabilityChange(available, zoneId);
		return available;
	}

	static void Show(string method, string zoneId) {
		bool shown = _adsAvailable && Array.IndexOf(_zones, zoneId) >= 0;
		Debug.Log("AdColony: " + method + " " + zoneId + (shown ? "" : " (no ad)"));
		if (OnVideoFinished != null) OnVideoFinished(shown);
	}
}
