/*
 * Main menu handlers wired to buttons. Each handler plays the click sound and then opens a screen
 * through GameManager's UI controller. Social sharing and achievements need a sign-in first. They
 * show the activity indicator, start an asynchronous sign-in through SignInManager and hide the
 * indicator in the success or failure callback. A failed Google sign-in offers a retry, which
 * re-enters the same callbacks. OnEnable decides whether the world map starts open and refreshes
 * the unclaimed-achievements badge.
 */
using UnityEngine;

public class MainMenuUI : MonoBehaviour 
{
	public GameObject _worldMap;
	public SoundEffectManager _buttonClick;
	public TweenColor _achievementsButton;
    private UILabel _achievementsLabel;
    /// <summary>
    /// One handler per menu instance, used for the friend-selector app request after Facebook
    /// sign-in.
    /// </summary>
    private FacebookHandler _facebook = new FacebookHandler();

    public void ShowWorldMap()
    {
        _buttonClick.Play();
        _worldMap.SetActive(true);
    }

    public void HideWorldMap()
	{
		_buttonClick.Play();
        // Scarab totals are refreshed before the map is hidden so the menu shows current counts.
        // FindObjectsOfType returns only active objects.
        foreach (TotalScarabsUI item in FindObjectsOfType<TotalScarabsUI>())
        {
            item.UpdateScarabsCount();
        }

        _worldMap.SetActive(false);
    }

	public void ShowSettings()
	{
		_buttonClick.Play();
        GameManager.Instance.UIContoller.ShowSettings();
    }

    public void SocialShare()
    {
        _buttonClick.Play();
        // If the user is already signed in, the request is sent at once. Otherwise the request
        // waits for OnFacebookSignInSuccess.
        if (SignInManager.Instance.Facebook.IsSignedIn)
        {
            _facebook.AppRequestAsFriendSelector();
        }
        else
        {
            GameManager.Instance.UIContoller.ShowActivityIndicator();
            SignInManager.Instance.Facebook.SignIn(OnFacebookSignInSuccess, OnFacebookSignInFailed);
        }
    }

    private void OnFacebookSignInSuccess()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();
        _facebook.AppRequestAsFriendSelector();
    }

    private void OnFacebookSignInFailed()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();
    }

    public void ShowStore()
    {
        _buttonClick.Play();
        GameManager.Instance.UIContoller.ShowStore(null);
    }

    public void ShowLeaderboard()
    {
        _buttonClick.Play();
        GameManager.Instance.UIContoller.ShowLeaderboard();
    }

    public void ShowAchievements()
    {
        _buttonClick.Play();
        // Without a Google sign-in, a dialog offers Log In, which leads into OnLogInButtonPressed.
        // Cancel does nothing.
        if (SignInManager.Instance.GoogleGameService.IsSignedIn)
        {
            GameManager.Instance.UIContoller.ShowAchievements();
        }
        else
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
                    "Please log in to Google Play Game Services to access the achievements.",
                    "Log In", "Cancel", false, OnLogInButtonPressed, null);
        }
    }

    public void RefreshAchievementsButton()
    {
        var unclaimedAchievementsCount = DataManager.Instance.Achievements.UnclaimedAchievementsCount;
        // A positive count plays the button's colour tween and shows the number. Zero clears the
        // label.
        if(unclaimedAchievementsCount > 0)
        {
            _achievementsButton.PlayForward ();
            _achievementsLabel.text = unclaimedAchievementsCount.ToString();
        }
        else
        {
            _achievementsLabel.text = string.Empty;
        }
    }

	
	protected void Awake()
	{
		// The button is activated first because GetComponentInChildren skips inactive objects by
		// default, and the label would not be found otherwise.
		_achievementsButton.gameObject.SetActive(true);
		_achievementsLabel = _achievementsButton.GetComponentInChildren<UILabel>();
	}
	
	protected void OnEnable()
	{
		// A missing reference logs an error and returns, so the map state and the badge are left
		// untouched.
		if(_worldMap == null)
		{
			Debug.LogError(string.Format("WorldMap cannot be set to null!! GameObject {0} requires it.", gameObject));
			return;
		}
		
		if(_buttonClick == null)
		{
			Debug.LogError(string.Format("Button Click cannot be set to null!! GameObject {0} requires it.", gameObject));
			return;
		}
		
		// The world map starts hidden only when the main menu is the current menu. Any other menu
		// value reopens the map.
		if(GameManager.Instance.CurrentMenu == GameManager.MenuLoader.MainMenu)
        {
            _worldMap.SetActive(false);
        }
        else
        {
            _worldMap.SetActive(true);
        }

        RefreshAchievementsButton();
	}

    private void OnLogInButtonPressed()
    {
        GameManager.Instance.UIContoller.ShowActivityIndicator();
        // A connection check runs before signing in. Each outcome hides the activity indicator, or
        // OnConnectionAvailable leads to a sign-in callback that hides it.
        DataManager.Instance.CheckConnection(OnConnectionAvailable, OnConnectionUnavailable);
    }

    private void OnConnectionAvailable()
    {
        SignInManager.Instance.SignIn(OnSignInSuccess, OnSignInFailed);
    }

    private void OnConnectionUnavailable()
    {
        GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Internet connection is not avaiable.",
            "Ok", string.Empty, false, null, null);
        GameManager.Instance.UIContoller.HideActivityIndicator();
    }

    private void OnSignInSuccess()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();

        // Stores that the user accepted Google sign-in, uses the Google player ID as the username
        // and saves locally.
        DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", true);
        DataManager.Instance.PlayerData.SetUsername(SignInManager.Instance.GoogleGameService.PlayerID);
        DataManager.Instance.PlayerData.Save(DataProcessType.LocalOnly);
    }

    private void OnSignInFailed(string error)
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();
        // The Retry button calls OnSignInAccepted, which shows the indicator again and repeats the
        // sign-in with these same callbacks.
        GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
          "Failed to connect to Google Play Game Services! Do you want to retry, or cancel?",
          "Retry", "Cancel", false, OnSignInAccepted, null);

        // Not accepted
        DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", false);
    }

    private void OnSignInAccepted()
    {
        GameManager.Instance.UIContoller.ShowActivityIndicator();
        SignInManager.Instance.SignIn(OnSignInSuccess, OnSignInFailed);
    }
}
