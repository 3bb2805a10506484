/*
 * Drives the settings panel. OnEnable copies the current graphics, sign-in, chat and volume state
 * into the controls. Each change handler then applies and stores a user change. The three on/off
 * handlers for graphics, game services and chat ignore their first call, and so does the Facebook
 * handler. Google sign-in goes through a confirmation dialog, then a connection check, then
 * SignIn, and on decline, failure or lost connection the toggle is reset to match. CloseSettings
 * saves the settings, then hides the panel's children and waits out the click sound in real time
 * before destroying the panel.
 */
using UnityEngine;
using System;
using System.Collections;

public class UISettingsController : MonoBehaviour
{
	public GameObject _creditsPrefab;
	public UIOnOff _graphicsSlider, _gameServicesSlider, _maduChatSlider, _facebookSignInSlider;
	public UISlider _soundsVoumeSlider, _musicVolumeSlider;

	/// <summary>
	/// Each flag is true only until its handler's first call, which is swallowed;
	/// _powerupBarInitialization guards the chat toggle.
	/// </summary>
	private bool _graphicsInitialization = true;
	private bool _gameServicesInitialization = true;
	private bool _powerupBarInitialization = true;
	private bool _facebookInitialization = true;
	private Vector3 _uiSize = new Vector3(1.0f, 1.0f, 1.0f);
	private SoundEffectManager _buttonClickSound;

	public void OnCreditsPressed()
	{
		Transform uiTransform = (Instantiate(_creditsPrefab) as GameObject).transform;
		uiTransform.parent = this.transform;
		uiTransform.localScale = _uiSize;
		uiTransform.position = uiTransform.parent.position;
	}

	public void SetGraphicsValue()
	{
		//when the scene loads the event is triggered, so we have to discard first that from happening.
		//when the scene was loaded, the UI settings gets re-activated which was causing the event to
		//trigger, calling the ChangeScene again.
		if(_graphicsInitialization)
		{
			_graphicsInitialization = false;
			return;
		}

		// Acts only when the toggle differs from the stored "GraphicsQuality" setting (default
		// true), so a call that leaves the value unchanged plays no sound.
		if(_graphicsSlider.Value != DataManager.Instance.GameSettings.Get<bool>("GraphicsQuality", true))
		{
			_buttonClickSound.Play();
            GameManager.Instance.GraphicsQuality.HighGraphics = _graphicsSlider.Value;
		}

	}

	public void SetGameServiceSignInValue()
	{
        if (_gameServicesInitialization)
        {
            _gameServicesInitialization = false;
            return;
        }

        // The dialog is shown only on a real change of state: on while signed out asks to sign in,
        // and off while signed in asks to sign out.
        if (_gameServicesSlider.Value)
        {
            if (!SignInManager.Instance.GoogleGameService.IsSignedIn)
            {
                _buttonClickSound.Play();
                GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Do you want to connect to Google Play Game Services? Doing so will allow you to keep your data safe, and enable Powerups!", "Yes", "No", false, OnSignInAccepted, OnSignInUnAccepted);
            }
        }
        else if(SignInManager.Instance.GoogleGameService.IsSignedIn)
        {
            _buttonClickSound.Play();
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Are you sure you want to Sign Out from Google Play Game Services?", "Yes", "No", false, OnSignOutAccepted, OnSignOutUnAccepted);
        }
	}

    private void OnSignInAccepted()
    {
        GA.API.Design.NewEvent("GoogleGameServices:SignInAccepted");
        GameManager.Instance.UIContoller.ShowActivityIndicator();
        // The activity indicator stays up through the connection check and SignIn; the
        // unavailable, failed and success callbacks each hide it.
        DataManager.Instance.CheckConnection(OnConnectionAvailable, OnConnectionUnavailable);
    }

    private void OnConnectionAvailable()
    {
        SignInManager.Instance.SignIn(OnSignInSuccess, OnSignInFailed);
    }

    private void OnConnectionUnavailable()
    {
        //User does not have internet connection
        GameManager.Instance.UIContoller.HideActivityIndicator();
        GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Internet connection is unavailable.", "Ok", string.Empty, false, null, null);
        _gameServicesSlider.Value = false;
    }

    private void OnSignInFailed(string error)
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();
        // Retry goes back to OnSignInAccepted for a fresh connection check and sign-in; Cancel
        // turns the toggle off.
        GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Failed to connect to Google Play Game Services! Do you want to retry, or cancel?", "Retry", "Cancel", false, OnSignInAccepted, OnFailedCancel);
        DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", false);
    }

    private void OnSignInSuccess()
    {
        DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", true);
        // On success, the Google player ID becomes the stored username, and only the local copy of
        // the player data is saved.
        DataManager.Instance.PlayerData.SetUsername(SignInManager.Instance.GoogleGameService.PlayerID);
        DataManager.Instance.PlayerData.Save(DataProcessType.LocalOnly);
        GameManager.Instance.UIContoller.HideActivityIndicator();
    }

    private void OnSignInUnAccepted()
    {
        GA.API.Design.NewEvent("GoogleGameServices:SignInDeclined");
        _gameServicesSlider.Value = false;
    }

    private void OnSignOutAccepted()
    {
        // Signing out records both that sign-in was declined and that it is no longer accepted,
        // and saves before SignOut is called.
        DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthDeclined", true);
        DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", false);
        DataManager.Instance.GameSettings.Save();
        SignInManager.Instance.SignOut();
    }

    private void OnSignOutUnAccepted()
    {
        // Declining the sign-out puts the toggle back on, so it still matches the signed-in state.
        _gameServicesSlider.Value = true;
    }

    private void OnFailedCancel()
    {
        _gameServicesSlider.Value = false;
    }

    public void SetFacebookSignInValue()
    {
        if (_facebookInitialization)
        {
            _facebookInitialization = false;
            return;
        }

        // Mirrors the Google logic but with no confirmation or connection check; a failed sign-in
        // turns the toggle back off.
        if (_facebookSignInSlider.Value)
        {
            if (!SignInManager.Instance.Facebook.IsSignedIn)
            {
                _buttonClickSound.Play();
                GameManager.Instance.UIContoller.ShowActivityIndicator();
				SignInManager.Instance.Facebook.SignIn(OnFacebookSignInSuccess, OnFacebookSignInFailed);
            }
        }
        else if (SignInManager.Instance.Facebook.IsSignedIn)
        {
            _buttonClickSound.Play();
            SignInManager.Instance.Facebook.SignOut();
        }
    }

    private void OnFacebookSignInSuccess()
    {
		GameManager.Instance.UIContoller.HideActivityIndicator();
    }

    private void OnFacebookSignInFailed()
    {
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_facebookSignInSlider.Value = false;
    }

    public void SetMaduChatValue()
    {
        //when the scene loads the event is triggered, so we have to discard first that from happening.
        //when the scene was loaded, the UI settings gets re-activated which was causing the event to
        //trigger, calling the ChangeScene again.
        if (_powerupBarInitialization)
        {
            _powerupBarInitialization = false;
            return;
        }

        if (_maduChatSlider.Value != DataManager.Instance.GameSettings.Get<bool>("ShowMaduChat", true))
        {
            _buttonClickSound.Play();
            DataManager.Instance.GameSettings.Set<bool>("ShowMaduChat", Convert.ToBoolean(_maduChatSlider.Value));
        }
    }

    public void SetSoundVolume()
    {
        DataManager.Instance.GameSettings.Set<float>("SoundsVolume", _soundsVoumeSlider.value);
        // Sound effects are applied to the first SceneAudioManager found, through a property,
        // while music goes through SetMusicVolume.
        FindObjectOfType<SceneAudioManager>().SoundEffectsVolume = _soundsVoumeSlider.value;

        // The muted event fires on every call made while the slider sits at zero, not only on the
        // first move to zero.
        if (_soundsVoumeSlider.value == 0.0f)
        {
            GA.API.Design.NewEvent("Audio:SFXMuted");
        }
    }

    public void SetMusicVolume()
    {
        DataManager.Instance.GameSettings.Set<float>("MusicVolume", _musicVolumeSlider.value);
        FindObjectOfType<SceneAudioManager>().SetMusicVolume(_musicVolumeSlider.value);

        if (_musicVolumeSlider.value == 0.0f)
        {
            GA.API.Design.NewEvent("Audio:MusicMuted");
        }
    }
    
    public void CloseSettings()
    {
        DataManager.Instance.GameSettings.Save();
        StartCoroutine(DestroySettings());
    }
    
    private IEnumerator DestroySettings()
    {
        // Children are hidden at once, but the object itself lives for the sound's duration plus
        // 0.1 real seconds so the click can finish before Destroy.
        _buttonClickSound.Play();
        foreach(Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
        yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));

        Destroy(gameObject);
    }
    

	protected void Awake()
	{
		_buttonClickSound = GetComponent<SoundEffectManager>();    
	}

	protected void OnEnable()
	{
        // Setting these values may trigger the change handlers above, which is the first call the
        // initialization flags swallow.
        _graphicsSlider.Value = GameManager.Instance.GraphicsQuality.HighGraphics;

        Debug.Log("HIII");

        _gameServicesSlider.GetComponentInChildren<UILabel>().text = "Google Sign In";

        _gameServicesSlider.Value = SignInManager.Instance.GoogleGameService.IsSignedIn;

        _facebookSignInSlider.Value = SignInManager.Instance.Facebook.IsSignedIn;
        _maduChatSlider.Value = DataManager.Instance.GameSettings.Get<bool>("ShowMaduChat", true);

        _soundsVoumeSlider.value = DataManager.Instance.GameSettings.Get<float>("SoundsVolume", 1.0f);
        _musicVolumeSlider.value = DataManager.Instance.GameSettings.Get<float>("MusicVolume", 1.0f);
	}
}
