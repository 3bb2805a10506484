/*
 * Sets up the AdColony SDK with one interstitial zone and one rewarded (V4VC) zone, choosing the
 * IDs by billing store. It tracks each zone's availability from SDK callbacks and plays adverts on
 * request. Init must run first: it configures the SDK and hooks the callbacks that set
 * IsVideoAvailable and IsV4VCAvailable. Each Show method stores its callback in _onAdvertFinished.
 * If the zone has an ad ready, OnVideoFinished later invokes that callback with the SDK's result;
 * otherwise the callback is invoked at once with false.
 */
using UnityEngine;

public class AdColonyHandler 
{
	public enum AdvertType
	{
		SaveMe,
		Earn,
        Interstitial
	}
	
	/// <summary>
	/// All three Show methods share this field, so only the most recent caller's callback receives
	/// the next OnVideoFinished result.
	/// </summary>
	private System.Action<bool> _onAdvertFinished; // bool confirms if video was shown or not
	
	public string appVersion = "1.0";
	private string appId = string.Empty;
	private string zoneInterstitialId = string.Empty;
	private string zoneRewardedVideoId = string.Empty;
	
	
	/// <summary>
	/// Stays false until OnAdAvailabilityChange reports the interstitial zone.
	/// </summary>
	public bool IsVideoAvailable {
		get; private set;
	}
	
	public bool IsV4VCAvailable {
		get; private set;
	}
	
	public void Init()
	{    
        // Amazon Appstore builds get the Amazon IDs and a store:amazon version tag; every other
        // platform takes the Google branch.
        if(Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.AmazonAppstore)
        {
            appVersion = string.Format("version:{0},store:amazon", "1.16");
            appId = "AMAZON_ADCOLONY_APP_ID"; 
            zoneInterstitialId = "AMAZON_ADCOLONY_INTERSTITIAL_ZONE_ID";
            zoneRewardedVideoId = "AMAZON_ADCOLONY_REWARDED_ZONE_ID";
        }
        else
        {
            appVersion = string.Format("version:{0},store:google", "1.16");
            appId = "GOOGLE_ADCOLONY_APP_ID"; 
            zoneInterstitialId = "GOOGLE_ADCOLONY_INTERSTITIAL_ZONE_ID";
            zoneRewardedVideoId = "GOOGLE_ADCOLONY_REWARDED_ZONE_ID";
        }
		AdColony.Configure(appVersion, appId, new string[] { zoneInterstitialId, zoneRewardedVideoId});	

		AdColony.OnAdAvailabilityChange += OnAdAvailabilityChange;
		// Assigned with = rather than +=, so this replaces any handler already set on the SDK.
		AdColony.OnVideoFinished = OnVideoFinished;
		
		AdColony.IsVideoAvailable(zoneInterstitialId);
		AdColony.IsV4VCAvailable(zoneRewardedVideoId);
	}
	
	public void OnAdAvailabilityChange(bool available, string zoneIdChanged)
	{
		// A zone ID that matches neither configured zone is ignored.
		if(zoneIdChanged == zoneInterstitialId)
		{
			IsVideoAvailable = available;
		}
		else if(zoneIdChanged == zoneRewardedVideoId)
		{
			IsV4VCAvailable = available;
		}
	}

	public void ShowAdvert(System.Action<bool> onAdvertFinished)
	{
		_onAdvertFinished = onAdvertFinished;
		if(IsVideoAvailable)
		{
			Debug.Log("AdColony triggered playing a video ad.");
			AdColony.ShowVideoAd(zoneInterstitialId);
		}
		else
		{
			Debug.Log("AdColony tried to trigger playing an ad, but the video is not available yet.");
			
			if(onAdvertFinished != null)
			{
				onAdvertFinished(false);
			}
		}
	}
	
	public void ShowSaveMeAdvert(System.Action<bool> onAdvertFinished)
	{
		_onAdvertFinished = onAdvertFinished;
		if(IsV4VCAvailable)
		{
			Debug.Log("AdColony triggered playing a save me video ad.");
			AdColony.ShowV4VC(false, zoneRewardedVideoId);
		}
		else
		{
			Debug.Log("AdColony tried to trigger playing a save me video ad, but the video is not available yet.");
			if(_onAdvertFinished != null)
			{
				_onAdvertFinished(false);
			}
		}	
	}
	
	/// <summary>
	/// Plays from the same rewarded zone as ShowSaveMeAdvert; the two differ only in their log
	/// text.
	/// </summary>
	public void ShowStoreAdvert(System.Action<bool> onAdvertFinished)
	{
		_onAdvertFinished = onAdvertFinished;
		if(IsV4VCAvailable)
		{
			Debug.Log("AdColony triggered playing an earn video ad.");
			AdColony.ShowV4VC(false, zoneRewardedVideoId);
		}
		else
		{
			Debug.Log("AdColony tried to trigger playing an earn ad, but the video is not available yet.");
			if(_onAdvertFinished != null)
			{
				_onAdvertFinished(false);
			}
		}
	}
	
	private void OnVideoFinished(bool adShown)
	{
		if(_onAdvertFinished != null)
		{
			_onAdvertFinished(adShown);
		}
	}
}
