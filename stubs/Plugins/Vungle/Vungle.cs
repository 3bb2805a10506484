// Stand-in for the Vungle ad SDK: an ad is always available and reports its end at once through
// onAdEndedEvent; with AdsAvailable false none is available and playAd shows nothing.
using System;
using UnityEngine;

public static class Vungle {
	/// <summary>Switch for hosts and tests: false makes isAdvertAvailable answer false.</summary>
	public static bool AdsAvailable = true;

	public static event Action onAdEndedEvent;

	public static void init(string androidAppId, string iosAppId) {
		Debug.Log("Vungle: init " + androidAppId);
	}

	public static bool isAdvertAvailable() { return AdsAvailable; }

	public static void playAd(bool incentivized, string user) {
		Debug.Log("Vungle: playAd incentivized=" + incentivized + (AdsAvailable ? "" : " (no ad)"));
		if (AdsAvailable && onAdEndedEvent != null) onAdEndedEvent();
	}
}
