// Stand-in for Unity Ads (UnityEngine.Advertisements): every zone is ready and a show calls its
// resultCallback at once with Finished; with AdsAvailable false no zone is ready and a show fails.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		/// <summary>Switch for hosts and tests: false makes isReady answer false and Show fail.</summary>
		public static bool AdsAvailable = true;

		public static bool allowPrecache;

		public static void Initialize(string appId, bool testMode = false) {
			Debug.Log("UnityAds: Initialize " + appId);
		}

		public static bool isReady(string zoneId = null) { return AdsAvailable; }

		public static void Show(string zoneId = null, ShowOptions options = null) {
			Debug.Log("UnityAds: Show " + zoneId + (AdsAvailable ? "" : " (no ad)"));
			if (options != null && options.resultCallback != null)
				options.resultCallback(AdsAvailable ? ShowResult.Finished : ShowResult.Failed);
		}
	}
}
