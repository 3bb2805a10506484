/*
 * Grants scarabs for three store actions: watching a store advert, sharing a post on Facebook, and
 * inviting Facebook friends. Each action first shows the activity indicator and checks the
 * connection, and InternetUnavailable is the shared failure path. Each action is limited by a
 * six-hour window measured from a timestamp in GameSettings. A missing timestamp defaults to
 * DateTime.MinValue, so a first use is always allowed. Adverts may be watched up to three times
 * per window, and the count is reset once the window has passed. Sharing and inviting are allowed
 * once per window, starting from their success callbacks. Rewards are saved locally, tracked, and
 * pushed to every TotalScarabsUI.
 */
using UnityEngine;
using System;
using Solmevik;

/// <summary>
/// This script handles the following actions:
/// 1. Rewarding Scarabs for watching adverts
/// 2. Sharing on Facebook to alow rewards
/// 3. Inviting Facebook users for scarabs.
/// </summary>
public class UIStoreEarnHandler : MonoBehaviour
{
    private const int EARN_TOTAL_SCARABS_FROM_ADVERT = 20;
    private const int EARN_TOTAL_SCARABS_FROM_SHARING_ON_FACEBOOK = 20; 
    /// <summary>
    /// Shared by all three actions; 21600 = 6 × 60 × 60.
    /// </summary>
    private const int TOTAL_TIME_BEFORE_RE_EARNING_ITEMS = 21600; //6 hours in seconds
    private const int TOTAL_VIDEO_VIEWS_ALLOWED = 3;
    private const int TOTAL_SCARABS_PER_FACEBOOK_FRIEND_INVITE = 1;
    private const string VIDEOS_WATCHED_LABEL = "{0}/{1}  watched";

    public UILabel _wathchedAdvertsLabel;

    private FacebookHandler _facebook;
    /// <summary>
    /// Blocks repeated advert taps from the click until the connection fails, the limit is hit, or
    /// the advert callback runs.
    /// </summary>
    private bool _isVideoProcessing;

    public void ShareOnFacebook()
    {
        GameManager.Instance.UIContoller.ShowActivityIndicator();
        DataManager.Instance.CheckConnection(FBShareInternetAvailable, InternetUnavailable);
    }
    
    /// <summary>
    /// This method handles the invite to friends button
    /// </summary>
    public void InviteFacebookFriends()
    {
        GameManager.Instance.UIContoller.ShowActivityIndicator();
        DataManager.Instance.CheckConnection(FBInviteInternetAvailable, InternetUnavailable);
    }
    
    /// <summary>
    /// This method handles the watch advert button event
    /// </summary>
    public void WatchAdvert()
    {
        if (_isVideoProcessing)
        {
            return;
        }

       _isVideoProcessing = true;
       GameManager.Instance.UIContoller.ShowActivityIndicator();
       DataManager.Instance.CheckConnection(AdvertInternetAvailable, InternetUnavailable);
    }

    private void UpdateScarabCount()
    {
        TotalScarabsUI[] totalScarabsUI = FindObjectsOfType<TotalScarabsUI>();
        foreach(TotalScarabsUI scarabUI in totalScarabsUI)
        {
            scarabUI.UpdateScarabsCount();
        }
    }

    #region Events

    /// <summary>
    /// Formats seconds as H:MM:SS with only minutes and seconds zero-padded; for example, 1600
    /// seconds gives 0:26:40, since 26 × 60 + 40 = 1600.
    /// </summary>
    private string ConvertSecondsToMinutes(float timeInSeconds)
    {
        TimeSpan secondsToMinutes = TimeSpan.FromSeconds(timeInSeconds);
        string seconds = secondsToMinutes.Seconds.ToString();
        
        if (seconds.ToString().Length <= 1)
        {
            seconds = string.Format("0{0}", secondsToMinutes.Seconds.ToString());
        }
        
        string minutes = secondsToMinutes.Minutes.ToString();
        
        if (minutes.ToString().Length <= 1)
        {
            minutes = string.Format("0{0}", secondsToMinutes.Minutes.ToString());
        }

        return string.Format("{0}:{1}:{2}",secondsToMinutes.Hours, minutes, seconds);
    }

    #endregion

    protected void OnEnable()
    {
        // Resets the advert count when the window has passed, so the label shows 0/3 instead of a
        // stale count.
        double secondsSinceLastVideoWatch = DateTime.Now.Subtract(DataManager.Instance.GameSettings.Get<DateTime>("StoreWatchAdvertDone", DateTime.MinValue)).TotalSeconds;
        if(secondsSinceLastVideoWatch >= TOTAL_TIME_BEFORE_RE_EARNING_ITEMS)
        {
            DataManager.Instance.GameSettings.Set<int>("StoreVideosWatched", 0);
        }
        // A fresh FacebookHandler is created on every enable and used for both posting and
        // inviting.
        _facebook = new FacebookHandler();
        
        _wathchedAdvertsLabel.text = string.Format(VIDEOS_WATCHED_LABEL, DataManager.Instance.GameSettings.Get<int>("StoreVideosWatched", 0), TOTAL_VIDEO_VIEWS_ALLOWED);
    }

    private void FBShareInternetAvailable()
    {
        // The share cooldown is only written in OnShareSucceeded, so a share that never reaches
        // that callback starts no wait.
        double secondsSinceLastShare = DateTime.Now.Subtract(DataManager.Instance.GameSettings.Get<DateTime>("StoreShareDone", DateTime.MinValue)).TotalSeconds;
        if(secondsSinceLastShare >= TOTAL_TIME_BEFORE_RE_EARNING_ITEMS)
        {
            if (SignInManager.Instance.Facebook.IsSignedIn)
            {
                GameManager.Instance.UIContoller.HideActivityIndicator();
                _facebook.WallFeed(null, "Bungee Mummy", "www.swinggame.example", "Swing and bungee launch to solve ridiculous puzzles, complete exciting challenges and win real-life 3D printable rewards in this awesome, fast-paced, adventure game.", null, OnShareSucceeded);
            }
            else
            {
				// When not yet signed in, the indicator stays up through sign-in and is hidden by
				// OnFacebookSignInShareSuccess, which then posts, or by OnFacebookSignInFailed.
				SignInManager.Instance.Facebook.SignIn(OnFacebookSignInShareSuccess, OnFacebookSignInFailed);
            }
        }
        else
        {
            GameManager.Instance.UIContoller.HideActivityIndicator();
            // For example, 20000 seconds after the last share the wait shown is 21600 − 20000 =
            // 1600 seconds, displayed as 0:26:40.
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("You can share your next post in {0}.", ConvertSecondsToMinutes(TOTAL_TIME_BEFORE_RE_EARNING_ITEMS - (float)secondsSinceLastShare)), "Ok", string.Empty, false, null, null);
        }
    }

    private void InternetUnavailable()
    {
        _isVideoProcessing = false;
        GameManager.Instance.UIContoller.HideActivityIndicator();
        GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Internet connection is not available.", "Ok", string.Empty, false, null, null);
    }
    
    private void AdvertInternetAvailable()
    {
        // Repeats the reset from OnEnable, because the window may have run out while the panel
        // stayed open.
        double secondsSinceLastVideoWatch = DateTime.Now.Subtract(DataManager.Instance.GameSettings.Get<DateTime>("StoreWatchAdvertDone", DateTime.MinValue)).TotalSeconds;
        if(secondsSinceLastVideoWatch >= TOTAL_TIME_BEFORE_RE_EARNING_ITEMS)
        {
            DataManager.Instance.GameSettings.Set<int>("StoreVideosWatched", 0);
        }
        
        int totalVideosWatched = DataManager.Instance.GameSettings.Get<int>("StoreVideosWatched", 0);
        // With a limit of 3, counts 0, 1 and 2 may watch; at 3, the time left is shown instead and
        // the processing flag is cleared.
        if(totalVideosWatched < TOTAL_VIDEO_VIEWS_ALLOWED)
        {
            AdvertManager.Instance.ShowStoreAd(OnWatchAdvertCompleted);
        }
        else
        {
            _isVideoProcessing = false;
            GameManager.Instance.UIContoller.HideActivityIndicator();
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("You can watch another advert in {0}.", ConvertSecondsToMinutes(TOTAL_TIME_BEFORE_RE_EARNING_ITEMS - (float)secondsSinceLastVideoWatch)), "Ok", string.Empty, false, null, null);
        }
    }

    private void FBInviteInternetAvailable()
    {
        double secondsSinceLastInvite = DateTime.Now.Subtract(DataManager.Instance.GameSettings.Get<DateTime>("StoreInviteDone", DateTime.MinValue)).TotalSeconds;
        if(secondsSinceLastInvite >= TOTAL_TIME_BEFORE_RE_EARNING_ITEMS)
        {
            if (SignInManager.Instance.Facebook.IsSignedIn)
            {
                GameManager.Instance.UIContoller.HideActivityIndicator();
                _facebook.AppRequestAsFriendSelector(OnFriendInvitationSucceeded);
            }
            else
            {
				SignInManager.Instance.Facebook.SignIn(OnFacebookSignInInviteSuccess, OnFacebookSignInFailed);
            }
        }
        else
        {
            GameManager.Instance.UIContoller.HideActivityIndicator();
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("You can invite friends in {0}.", ConvertSecondsToMinutes(TOTAL_TIME_BEFORE_RE_EARNING_ITEMS - (float)secondsSinceLastInvite)), "Ok", string.Empty, false, null, null);
        }
	}

    private void OnWatchAdvertCompleted(bool watchedVideo)
    {
        _isVideoProcessing = false;
        GameManager.Instance.UIContoller.HideActivityIndicator();
        if(watchedVideo)
        {
            DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, EARN_TOTAL_SCARABS_FROM_ADVERT);
            DataManager.Instance.SaveAllLocal();
            UpdateScarabCount();
            
            int totalVideosWatched = DataManager.Instance.GameSettings.Get<int>("StoreVideosWatched", 0);
            
            // The window starts at the first advert watched after a reset, not the last one, so
            // three quick watches share one six-hour wait from the first.
            if(totalVideosWatched == 0)
            {
                DataManager.Instance.GameSettings.Set<DateTime>("StoreWatchAdvertDone", DateTime.Now);
            }
            HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("StoreEarn", "WatchAdvert", "Scarabs", EARN_TOTAL_SCARABS_FROM_ADVERT);

            // The new count is written after the timestamp check above, so the check sees the
            // count as it was before this watch.
            totalVideosWatched++;
            _wathchedAdvertsLabel.text = string.Format(VIDEOS_WATCHED_LABEL, totalVideosWatched, TOTAL_VIDEO_VIEWS_ALLOWED);
            DataManager.Instance.GameSettings.Set<int>("StoreVideosWatched", totalVideosWatched);
            DataManager.Instance.GameSettings.Save();
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("Congratulations!  You have been rewarded with {0} scarabs!", EARN_TOTAL_SCARABS_FROM_ADVERT), "Ok", string.Empty, false, null, null);
        }
        else
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Video is not available, please try again later.", "Ok", string.Empty, false, null, null);
        }
    }

    private void OnFacebookSignInShareSuccess()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();
        _facebook.WallFeed(null, "Bungee Mummy", "www.swinggame.example", "Swing and bungee launch to solve ridiculous puzzles, complete exciting challenges and win real-life 3D printable rewards in this awesome, fast-paced, adventure game.", null, OnShareSucceeded);
    }

    private void OnFacebookSignInInviteSuccess()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();
        _facebook.AppRequestAsFriendSelector(OnFriendInvitationSucceeded);
    }

    private void OnFacebookSignInFailed()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();
    }

    private void OnShareSucceeded()
    {
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, EARN_TOTAL_SCARABS_FROM_SHARING_ON_FACEBOOK);
        DataManager.Instance.SaveAllLocal();

       HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("StoreEarn", "FacebookShare", "Scarabs", EARN_TOTAL_SCARABS_FROM_SHARING_ON_FACEBOOK);
        UpdateScarabCount();
        DataManager.Instance.GameSettings.Set<DateTime>("StoreShareDone", DateTime.Now);
        DataManager.Instance.GameSettings.Save();
    }

    /// <summary>
    /// The count is capped at 100, so 150 invites earn 100 scarabs, and a count of 0 grants nothing
    /// but is still tracked and still starts the invite cooldown.
    /// </summary>
    private void OnFriendInvitationSucceeded(int friendsAppRequestsCount)
    {
        if(friendsAppRequestsCount > 100)
        {
            friendsAppRequestsCount = 100;
        }

        if(friendsAppRequestsCount > 0)
        {
            DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, TOTAL_SCARABS_PER_FACEBOOK_FRIEND_INVITE * friendsAppRequestsCount);
            DataManager.Instance.SaveAllLocal();
        }

        HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("StoreEarn", "FBTotalInvitedFriends", "Scarabs", TOTAL_SCARABS_PER_FACEBOOK_FRIEND_INVITE * friendsAppRequestsCount);
        UpdateScarabCount();
        // The cooldown starts whenever this callback runs, whatever the number of friends invited.
        DataManager.Instance.GameSettings.Set<DateTime>("StoreInviteDone", DateTime.Now);
        DataManager.Instance.GameSettings.Save();
    }
}
