/*
 * Play button that may ask for Google sign-in before opening the world map. On enable, unless the
 * user has declined sign-in, it disables itself while a connection check runs. On click, it asks
 * for sign-in only if the user has not declined, a connection is available and no one is signed in
 * yet. In that case it starts WaitToShowWorldMap, which waits on _isConnecting. Every dialog
 * outcome clears that flag, which lets the world map open. Otherwise it opens the map directly.
 */
using UnityEngine;
using System.Collections;

public class PlayButton : MonoBehaviour 
{
    const string GOOGLE_SIGN_IN_SHOWN = "googleSignInShown";
    private UIButton _button;
	private bool _isConnectionAvailable;
    /// <summary>
    /// True while a sign-in dialog or attempt is pending. WaitToShowWorldMap polls this flag.
    /// </summary>
    private bool _isConnecting;
    private MainMenuUI _mainMenu;

    private IEnumerator WaitToShowWorldMap()
    {
        Debug.Log("Waiting for connection...");
        // Checks once per frame, at the end of the frame, until a sign-in callback clears the
        // flag.
        while (_isConnecting)
        {
            yield return new WaitForEndOfFrame();
        }
        _button.isEnabled = true;

        GameManager.Instance.UIContoller.HideActivityIndicator();
        GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
        _mainMenu.ShowWorldMap();
    }

	protected void Awake()
	{
		_button = GetComponent<UIButton>();
	}

	protected void OnEnable()
	{
		_mainMenu = GetComponentInParent<MainMenuUI>();

		// If sign-in was previously declined, the button stays enabled and no connection check
		// runs.
		if(!DataManager.Instance.GameSettings.Get<bool>("GoogleGameAuthDeclined", false))
		{
			_button.isEnabled = false;
			GameManager.Instance.UIContoller.ShowActivityIndicator();
			DataManager.Instance.CheckConnection(OnConnectionAvailable, OnConnectionUnavailable);
		}
	}
	
	protected void OnClick()
	{
		GetComponent<SoundEffectManager>().Play();

        // All three conditions must hold for the dialog to appear. For example, with no connection
        // the map opens at once.
        if (!DataManager.Instance.GameSettings.Get<bool>("GoogleGameAuthDeclined", false) 
            && _isConnectionAvailable
            && !SignInManager.Instance.GoogleGameService.IsSignedIn
            )
        {
            _isConnecting = true;
            StartCoroutine(WaitToShowWorldMap());
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Do you want to connect to Google Play Game Services? Doing so will allow you to keep your data safe, and enable Powerups!",
                "Yes", "No", false, OnSignInAccepted, OnSignInUnAccepted);
        }
		else
		{
			GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
			_mainMenu.ShowWorldMap();
		}
	}

	private void OnConnectionAvailable()
	{		
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_button.isEnabled = true;
		// Read by OnClick to decide whether to offer sign-in.
		_isConnectionAvailable = true;
	}
	
	private void OnConnectionUnavailable()
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_button.isEnabled = true;
		_isConnectionAvailable = false;
	}
	
	private void OnNoRetry()
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
        _isConnecting = false;
	}
	
	private void OnGoogleSignInAccepted()
	{
		GameManager.Instance.UIContoller.ShowActivityIndicator();
		SignInManager.Instance.SignIn(OnSignInSuccess, OnSignInFailed);
	}
	
	private void OnSignInUnAccepted()
	{
		// The refusal is saved locally, so later enables and clicks skip the connection check and
		// the dialog.
		DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthDeclined", true);
		DataManager.Instance.SaveAllLocal();

        _isConnecting = false;
	}
	
	private void OnSignInSuccess()
	{
        GameManager.Instance.UIContoller.HideActivityIndicator();
		DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", true);
        DataManager.Instance.PlayerData.SetUsername(SignInManager.Instance.GoogleGameService.PlayerID);
        DataManager.Instance.PlayerData.Save(DataProcessType.LocalOnly);

        _isConnecting = false;
	}
	
	private void OnSignInFailed(string error)
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
			"Failed to connect to Google Play Game Services! Do you want to retry, or cancel?",
			"Retry", "Cancel", false, OnSignInAccepted, null);

		// Not accepted
		DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", false);
        // Clearing the flag releases WaitToShowWorldMap, so the world map opens while the retry
        // dialog is still showing.
        _isConnecting = false;
    }
	
	private void OnSignInAccepted()
	{
		GameManager.Instance.UIContoller.ShowActivityIndicator();
		SignInManager.Instance.SignIn(OnSignInSuccess, OnSignInFailed);
	}
}
