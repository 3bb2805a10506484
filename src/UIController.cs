/*
 * Creates the game's UI panels from prefabs assigned in the inspector and places each one as a
 * child of this object. Every Show method instantiates a prefab and passes any text, flags or
 * callbacks to the panel's own handler. It then parents the panel here, sets its local scale and
 * centres it on this object, and the panel runs and destroys itself after that. Only two panels
 * are tracked: the loading screen is limited to one active instance, and the activity indicator is
 * kept so HideActivityIndicator can remove it. The scarab counter and the powerup bar are found in
 * the scene and refreshed on request.
 */
using UnityEngine;

public class UIController : MonoBehaviour 
{
	public GameObject _dialogBoxPrefab;
	public GameObject _storePrefab;
	public GameObject _settingsPrefab;
	public GameObject _messagePrefab;
	public GameObject _endLevelPrefab;
	public GameObject _tutorialPrefab;
	public GameObject _tutorialChooserPrefab;
	public GameObject _leaderboardPrefab;
	public GameObject _loadingScreenPrefab;
	public GameObject _achievementsPrefab;
	public GameObject _saveMeScreenPrefab;
	public GameObject _emailScreenPrefab;
	public GameObject _activityIndicatorPrefab;

	private PowerupBarUI _powerupBarUIHandler;
	private UIScarabController _scarabController;
	/// <summary>
	/// Holds only the most recently shown indicator, which is the one HideActivityIndicator
	/// removes.
	/// </summary>
	private Transform _activityIndicatorInstance;
	/// <summary>
	/// Local scale given to every panel except the loading screen, which uses full scale.
	/// </summary>
	private Vector3 _uiSize = new Vector3(0.85f, 0.85f, 0.85f);

	/// <summary>
	/// If no function is needed for onOkPress or onCancelPress, just leave null.
	/// </summary>
	public void ShowDialog(string titleText, string bodyText, string okButtonText, string cancelButtonText, bool pauseGame, System.Action onOkPress, System.Action onCancelPress)
	{
		// For an active prefab, the handler's Awake runs during Instantiate, so its labels and
		// buttons are already found when the setters below are called.
		Transform dialogBox = (Instantiate (_dialogBoxPrefab) as GameObject).transform;
		UIDialogBoxHandler dialogBoxHandler = dialogBox.GetComponent<UIDialogBoxHandler> ();
		
		dialogBoxHandler.SetTitleText (titleText);
		dialogBoxHandler.SetBodyText (bodyText);
		// An empty cancelButtonText makes the dialog show only its single OK button.
		dialogBoxHandler.SetButtonsText (okButtonText, cancelButtonText);
		dialogBoxHandler.SetPause (pauseGame);
		// Adding a null action leaves the event unchanged, so a null callback means that button
		// only closes the dialog.
		dialogBoxHandler.OkPressed += onOkPress;
		dialogBoxHandler.CancelPressed += onCancelPress;
		
		// Assigning parent keeps the world scale. The local scale is therefore set afterwards so
		// it is relative to this object, and the position is copied to centre the panel here.
		dialogBox.parent = transform;
		dialogBox.localScale = _uiSize;
		dialogBox.position = dialogBox.parent.position;
	}

	public void ShowStore(System.Action onClose)
	{
		Transform store = (Instantiate(_storePrefab) as GameObject).transform;
		UIStoreHandler storeHandler = store.GetComponent<UIStoreHandler>();
		
		// The store calls this after its close sound has finished, just before it destroys itself.
		storeHandler._onStoreClose = onClose;
		store.parent = transform;
		store.localScale = _uiSize;
		store.position = store.parent.position;
	}

	public void ShowSettings()
	{
		Transform settings = (Instantiate(_settingsPrefab) as GameObject).transform;

		settings.parent = transform;
		settings.localScale = _uiSize;
		settings.position = settings.parent.position;
	}

	public void ShowMessage(string message)
	{
		Transform messageBox = (Instantiate(_messagePrefab) as GameObject).transform;
		UIMessageHandler messageHandler = messageBox.GetComponent<UIMessageHandler>();
		
		messageHandler.SetMessage(message);
		
		messageBox.parent = transform;
		messageBox.localScale = _uiSize;
		messageBox.position = messageBox.parent.position;
	}

	public void ShowEndLevel()
	{
		Transform endLevel = (Instantiate(_endLevelPrefab) as GameObject).transform;

		endLevel.parent = transform;
		endLevel.localScale = _uiSize;
		endLevel.position = endLevel.parent.position;
	}

	public void ShowTutorial(UITutorialHandler.Tutorial tutorial, bool pauseGame)
	{
		Transform tut = (Instantiate(_tutorialPrefab) as GameObject).transform;
		UITutorialHandler tutorialHandler = tut.GetComponent<UITutorialHandler>();

		tutorialHandler.ShowTutorial(tutorial, pauseGame);

		tut.parent = transform;
		tut.localScale = _uiSize;
		tut.position = tut.parent.position;
	}

	public void ShowLeaderboard()
	{
		Transform leaderboard = (Instantiate(_leaderboardPrefab) as GameObject).transform;
		
		leaderboard.parent = transform;
		leaderboard.localScale = _uiSize;
		leaderboard.position = leaderboard.parent.position;
	}

	public void ShowLoadingScreen(LevelSequence levelSequence, bool forceAdvert)
	{
		// This overload always allows adverts and always shows a hint.
		ShowLoadingScreen (true, forceAdvert, true, levelSequence);
	}

	public void ShowLoadingScreen(bool allowAdverts, bool forceAdvert, bool showHint, LevelSequence levelSequence)
	{
		// Only one active loading screen may exist; a second request is dropped together with its
		// arguments.
		if (FindObjectOfType (typeof(UILoadingScreenHandler)) != null)
			return;

		Transform load = (Instantiate(_loadingScreenPrefab) as GameObject).transform;
		UILoadingScreenHandler loadHandler = load.GetComponent<UILoadingScreenHandler>();

		load.parent = transform;
		// Uses full scale, unlike the other panels, which use _uiSize.
		load.localScale = new Vector3(1, 1, 1);
		load.position = load.parent.position;

		// Initialised only after the panel has been parented and placed.
		loadHandler.InitializeLoadingScreen(allowAdverts, forceAdvert, showHint, levelSequence);
	}

	public void ShowAchievements()
	{
		Transform achievement = (Instantiate(_achievementsPrefab) as GameObject).transform;
		
		achievement.parent = transform;
		achievement.localScale = _uiSize;
		achievement.position = achievement.parent.position;
	}

	public void ShowSaveMeDialog()
	{
		Transform saveMe = (Instantiate(_saveMeScreenPrefab) as GameObject).transform;
		
		saveMe.parent = transform;
		saveMe.localScale = _uiSize;
		saveMe.position = saveMe.parent.position;
	}

	public void ShowEmailInput()
	{
		Transform email = (Instantiate(_emailScreenPrefab) as GameObject).transform;
		
		email.parent = transform;
		email.localScale = _uiSize;
		email.position = email.parent.position;
	}

	public void ShowActivityIndicator()
	{
		_activityIndicatorInstance = (Instantiate(_activityIndicatorPrefab) as GameObject).transform;
		
		_activityIndicatorInstance.parent = transform;
		_activityIndicatorInstance.localScale = _uiSize;
		_activityIndicatorInstance.position = _activityIndicatorInstance.parent.position;
	}

	public void HideActivityIndicator()
	{
		// Does nothing if no indicator has been shown.
		if(_activityIndicatorInstance != null)
		{
			Destroy (_activityIndicatorInstance.gameObject);
		}
	}

	public void RefreshPowerupBarUI()
	{
		// The bar is looked up only in Awake, so if none existed then, this call does nothing.
		if (_powerupBarUIHandler != null)
		{
			_powerupBarUIHandler.RefreshPowerupBar();
		}
	}

	public void UpdateScarabCount()
	{
        // Repeats the lookup here so that a counter created after Awake can still be found; if
        // none exists yet, the update is skipped.
        if (_scarabController == null)
        {
			_scarabController = FindObjectOfType<UIScarabController>();
			
			if(_scarabController == null)
			{return;}
		}

		_scarabController.UpdateScarab();
	}
	
	protected void Awake()
	{
		_scarabController = FindObjectOfType<UIScarabController>();
		_powerupBarUIHandler = FindObjectOfType<PowerupBarUI>();
	}
	
	protected void OnEnable()
	{
		// Only the dialog, settings and message prefabs are checked here; a missing one logs an
		// error but enabling continues.
		if (_dialogBoxPrefab == null)
		{
			Debug.LogError("UIController: Dialog Box prefab cannot be null.");
		}
		
		if (_settingsPrefab == null)
		{
			Debug.LogError("UIController: Settings prefab cannot be null.");
		}
		
		if (_messagePrefab == null)
		{
			Debug.LogError("UIController: Message prefab cannot be null.");
		}
	}
}
