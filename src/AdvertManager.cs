/*
 * Shows adverts from four networks through one shared instance, trying the next network whenever
 * one has nothing ready or reports a failure, and finally calling the caller back with true or
 * false. Each public request stores its callback in one shared field and starts a fixed chain.
 * Interstitials run Chartboost, AdColony, Unity Ads, then Vungle. Save-me videos run Vungle, Unity
 * Ads, AdColony, then Chartboost, and store videos follow the same order except that a failed
 * Unity Ads store video goes straight to Chartboost. The SDK events subscribed in Init and the
 * per-call result handlers decide whether to track and report success or move on, so Init must run
 * before any Show call.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using ChartboostSDK;
using System;

public class AdvertManager {

	// Constants
	private const string UNITY_ADS_PLAY_STORE_APP_ID = "YOUR_UNITY_ADS_PLAY_STORE_GAME_ID";
	private const string UNITY_ADS_ITUNES_APP_ID = "YOUR_UNITY_ADS_ITUNES_GAME_ID";
	private const string VUNGLE_PLAY_STORE_APP_ID = "YOUR_VUNGLE_PLAY_STORE_APP_ID";
	private const string VUNGLE_ITUNES_APP_ID = "YOUR_VUNGLE_ITUNES_APP_ID";

	// Static Variables
	private static AdvertManager _instance;

	// Public Members
	public enum InterstitialAdvertProvider { 
		AdColony,
		Chartboost,
		UnityAds,
		Vungle,
		Random
	} 

	// Private Members
	private Action<bool> _onAdvertDone;
	private AdColonyHandler _adColony;

	/// <summary>
	/// Private Constructor
	/// </summary>
	private AdvertManager() {}

	#region Properties
	/// <summary>
	/// Created on first access, and the constructor is private, so all callers share one callback
	/// field and one set of SDK subscriptions.
	/// </summary>
	public static AdvertManager Instance {
		get {
			if (_instance == null) {
				_instance = new AdvertManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Created on first access, so Init's AdColony.Init call and every later AdColony advert use
	/// the same handler.
	/// </summary>
	public AdColonyHandler AdColony {
		get {
			if (_adColony == null) {
				_adColony = new AdColonyHandler();
			}
			return _adColony;
		}
	}
	#endregion

	#region Public Methods 
	/// <summary>
	/// Initializes the advert manager. This function should only be called once when the application starts.
	/// </summary>
	public void Init() {
		
		// Initialise AdColony
		AdColony.Init();

		// Initialise Chartboost
		Chartboost.didDisplayInterstitial += CBInterstitialShown;
		// These handlers are added with +=, so a second Init would attach them again and each
		// Chartboost event would then invoke the callback twice. A rewarded video counts as shown
		// only when it is closed.
		Chartboost.didFailToLoadInterstitial += CBInterstitialFailed;
		Chartboost.didCloseRewardedVideo += CBRewardedVideoShown;
		Chartboost.didFailToLoadRewardedVideo += CBRewardedVideoFailed;

		// Initialize Unity Ads
		Advertisement.allowPrecache = true;
		Advertisement.Initialize(UNITY_ADS_PLAY_STORE_APP_ID, false);

		// Initialize Vungle
		Vungle.onAdEndedEvent += OnVungleAdEnded;
		// This event is the only success signal for Vungle adverts, and OnVungleAdEnded reports
		// true whenever it fires.
		Vungle.init(VUNGLE_PLAY_STORE_APP_ID, VUNGLE_ITUNES_APP_ID);
	}

	/// <summary>
	/// Shows an Interstitial Advert from Chartboost.
	/// </summary>
	public void ShowInterstitial(Action<bool> onAdvertDone) {
		// The result comes back later through CBInterstitialShown or CBInterstitialFailed, not
		// from this call.
		_onAdvertDone = onAdvertDone;
		ShowChartboostInterstitial();
	}

	/// <summary>
	/// Shows a save me video advert.
	/// </summary>
	/// <param name="onAdvertDone">Action to perform when/if the advert completes.</param>
	public void ShowSaveMeAd(Action<bool> onAdvertDone) {
		_onAdvertDone = onAdvertDone;
		// The callback may be invoked by any of the four networks. It gets false only if
		// Chartboost, the last step, fails.
		ShowVungleSaveMeVideo();
	}

	/// <summary>
	/// Shows a store advert.
	/// </summary>
	/// <param name="onAdvertDone">Action to perform when/if the advert completes.</param>
	public void ShowStoreAd(Action<bool> onAdvertDone) {
		_onAdvertDone = onAdvertDone;
		ShowVungleStoreVideo();
	}
	#endregion

	#region Private Methods 
	/// <summary>
	/// Shows a advert at random from one of the services
	/// </summary>
	private void ShowRandomInterstitial() {
		float rand = UnityEngine.Random.Range(0, 101);
		if (rand <= 25) {
			ShowAdColonyInterstitial();
		}
		else if (rand <= 50) {
			ShowChartboostInterstitial();
		}
		else if (rand <= 75) {
			ShowUnityAdsInterstitial();
		}
		else {
			ShowVungleInterstitial();
		}
	}

	#region Vungle
	/// <summary>
	/// This is the last step of the interstitial chain. If Vungle has nothing available, the
	/// request ends here with false; otherwise OnVungleAdEnded reports true.
	/// </summary>
	public void ShowVungleInterstitial() {
		Debug.Log("Showing Vungle interstitial...");
		if (Vungle.isAdvertAvailable()) {
			Vungle.playAd(false, string.Empty);
		}
		else if (_onAdvertDone != null) {
			_onAdvertDone(false);
		}
	}

	public void ShowVungleSaveMeVideo() {
		Debug.Log("Showing Game Over Advert from Vungle...");
		// Passes true where the interstitial passes false. When nothing is available, the chain
		// moves on to Unity Ads.
		if (Vungle.isAdvertAvailable()) {
			Vungle.playAd(true, string.Empty);
		}
		else {
			ShowUnityAdsSaveMeVideo();
		}
	}

	public void ShowVungleStoreVideo() {
		Debug.Log("Showing Store Earn Advert from Vungle...");
		if (Vungle.isAdvertAvailable()) {
			Vungle.playAd(true, string.Empty);
		}
		else {
			ShowUnityAdsStoreVideo();
		}
	}
	#endregion

	#region AdColony
	public void ShowAdColonyInterstitial() {
		Debug.Log("Showing Advert from AdColony...");
		// AdColonyHandler reports through the given delegate with a flag, and false moves on to
		// Unity Ads in AdColonyInterstitialShown.
		AdColony.ShowAdvert(AdColonyInterstitialShown);
	}

	public void ShowAdColonySaveMeVideo() {
		Debug.Log("Showing Advert from AdColony...");
		AdColony.ShowAdvert(AdColonySaveMeShown);
	}

	public void ShowAdColonyStoreVideo() {
		Debug.Log("Showing Advert from AdColony...");
		AdColony.ShowStoreAdvert(AdColonyStoreAdShown);
	}
	#endregion

	#region Chartboost
	public void ShowChartboostInterstitial() { 
		Debug.Log("Showing Interstitial Advert from Chartboost...");
		// Nothing is returned here; the outcome arrives through the Chartboost events subscribed
		// in Init.
		Chartboost.showInterstitial(CBLocation.Default);
	}
	
	public void ShowChartboostSaveMeVideo() { 
		Debug.Log("Showing Game Over Advert from Chartboost...");
		// Save-me and store requests both use the rewarded video at the default location, so they
		// differ only in which callback is waiting.
		Chartboost.showRewardedVideo(CBLocation.Default);
	}

	public void ShowChartboostStoreVideo() {
		Debug.Log("Showing Store Earn Advert from Chartboost...");
		Chartboost.showRewardedVideo(CBLocation.Default);
	}
	#endregion

	#region Unity Ads
	public void ShowUnityAdsInterstitial() { 
		Debug.Log("Showing Interstitial Advert from UnityAds...");
		// Each Unity Ads request uses its own zone and passes to the next network when that zone
		// is not ready. pause is false so the game is not paused while the advert shows.
		if (Advertisement.isReady("pictureZone")) {
			ShowOptions options = new ShowOptions(); 
			options.pause = false;
			options.resultCallback = OnUnityAdsInterstitialShown;
			Advertisement.Show("pictureZone", options);
		}
		else {
			ShowVungleInterstitial();
		}
	}
	
	public void ShowUnityAdsSaveMeVideo() { 
		Debug.Log("Showing Game Over Advert from UnityAds...");
		if (Advertisement.isReady("defaultVideoAndPictureZone")) {
			ShowOptions options = new ShowOptions(); 
			options.pause = false;
			options.resultCallback = OnUnityAdsSaveMeShown;
			Advertisement.Show("defaultVideoAndPictureZone", options);
		}
		else {
			ShowAdColonySaveMeVideo();
		}
	}

	public void ShowUnityAdsStoreVideo() {
		Debug.Log("Showing Store Earn Advert from UnityAds...");
		if (Advertisement.isReady("rewardedVideoZone")) {
			ShowOptions options = new ShowOptions(); 
			options.pause = false;
			options.resultCallback = OnUnityAdsStoreShown;
			Advertisement.Show("rewardedVideoZone", options);
		}
		else {
			ShowAdColonyStoreVideo();
		}
	}
	#endregion

	#region Chartboost Callbacks
	/// <summary>
	/// Counts the impression and reports success as soon as the interstitial is displayed, not when
	/// it closes.
	/// </summary>
	private void CBInterstitialShown(CBLocation location) {
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "Chartboost", "Interstitial", 1);
		Debug.Log("Chartboost interstitial shown");
		if (_onAdvertDone != null) {
			_onAdvertDone(true);
		}
	}

	private void CBInterstitialFailed(CBLocation location, CBImpressionError error) {
		Debug.Log(string.Format("Failed Location: {0}. Error {1}", location.ToString(), error));
		// Moves to the next network instead of reporting, so a failed Chartboost interstitial
		// never calls back false directly.
		ShowAdColonyInterstitial();
	}

	private void CBRewardedVideoShown(CBLocation location) {
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "Chartboost", "RewardedVideo", 1);
		Debug.Log(string.Format("Success Location: {0}", location.ToString()));
		if (_onAdvertDone != null) {
			_onAdvertDone(true);
		}
	}

	private void CBRewardedVideoFailed(CBLocation location, CBImpressionError error) {
		Debug.Log(string.Format("Failed Location: {0}. Error: {1}", location.ToString(), error.ToString()));
		// This ends both rewarded chains: the failure is tracked and the caller gets false.
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "Failed", string.Empty, 1);
		
		if (_onAdvertDone != null) {
			_onAdvertDone(false);
		}
	}
	#endregion

	#region Adcolony Callbacks
	private void AdColonyInterstitialShown(bool shown) {
		if (shown) {
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "AdColony", "Interstitial", 1);
			if (_onAdvertDone != null) {
				_onAdvertDone(true);
			}
		}
		else {
			ShowUnityAdsInterstitial();
		}
	}
	
	private void AdColonySaveMeShown(bool shown) {
		if (shown) {
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "AdColony", "RewardedVideo", 1);
			if (_onAdvertDone != null) {
				_onAdvertDone(true);
			}
		}
		else {
			ShowChartboostSaveMeVideo();
		}
	}

	private void AdColonyStoreAdShown(bool shown) {
		if (shown) {
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "AdColony", "RewardedVideo", 1);
			if (_onAdvertDone != null) {
				_onAdvertDone(true);
			}
		}
		else {
			ShowChartboostStoreVideo();
		}
	}
	#endregion

	#region Unity Ads Callbacks
	private void OnUnityAdsInterstitialShown(ShowResult showResult) {
		// Skipped counts as shown, so the callback gets true even when the player does not watch
		// to the end. Only Failed passes the request on.
		if (showResult == ShowResult.Finished || showResult == ShowResult.Skipped) {
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "UnityAds", "Interstitial", 1);
			if (_onAdvertDone != null) {
				_onAdvertDone(true);
			}
		}
		else {
			ShowVungleInterstitial();
		}
	}
	
	private void OnUnityAdsStoreShown(ShowResult showResult) {
		if (showResult == ShowResult.Finished || showResult == ShowResult.Skipped) {
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "UnityAds", "RewardedVideo", 1);
			if (_onAdvertDone != null) {
				_onAdvertDone(true);
			}
		}
		else {
			// A failed store video goes straight to Chartboost, while a failed save-me video in
			// OnUnityAdsSaveMeShown goes to AdColony first.
			ShowChartboostStoreVideo();
		}
	}

	private void OnUnityAdsSaveMeShown(ShowResult showResult) {
		if (showResult == ShowResult.Finished || showResult == ShowResult.Skipped) {
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "UnityAds", "RewardedVideo", 1);
			if (_onAdvertDone != null) {
				_onAdvertDone(true);
			}
		}
		else {
			ShowAdColonySaveMeVideo();
		}
	}
	#endregion

	#region Vungle Callbacks
	private void OnVungleAdEnded() {
		// Tracked without an advert type, so Vungle interstitials and rewarded videos share one
		// analytics entry.
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ShownAdverts", "Vungle", string.Empty, 1);
		if (_onAdvertDone != null) {
			_onAdvertDone(true);
		}
	}
	#endregion
	#endregion
}
