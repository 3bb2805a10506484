// Stand-in for the Chartboost ad SDK: an ad is always ready and reported shown at once through
// the events; with AdsAvailable false every show reports a failure to load instead.
using System;
using UnityEngine;

namespace ChartboostSDK {
	public sealed class CBLocation {
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string _name;

		CBLocation(string name) { _name = name; }

		public override string ToString() { return _name; }
	}

	public enum CBImpressionError { Internal, NoAdFound }

	public static class Chartboost {
		/// <summary>Switch for hosts and tests: false makes every show fail with NoAdFound.</summary>
		public static bool AdsAvailable = true;

		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

		public static void showInterstitial(CBLocation location) {
			Debug.Log("Chartboost: showInterstitial " + location + (AdsAvailable ? "" : " (no ad)"));
			if (!AdsAvailable) {
				if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
			}
			else if (didDisplayInterstitial != null) didDisplayInterstitial(location);
		}

		public static void showRewardedVideo(CBLocation location) {
			Debug.Log("Chartboost: showRewardedVideo " + location + (AdsAvailable ? "" : " (no ad)"));
			if (!AdsAvailable) {
				if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
			}
			else if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
		}
	}
}
