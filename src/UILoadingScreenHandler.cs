using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILoadingScreenHandler : MonoBehaviour
{
	// Amount of Probability to add everytime there is no connection and to show an advert
	public const int ADVERT_PROBABILITY_INCREASE = 20;
	// Internal structure to hold hints
	[Serializable]
	public class Hints
	{
		// The hint to show
		public string hint;
		// The world this hit is relative to. Inclusive
		public LevelSequence.Worlds fromWorld;
		// The level this hint is relative to. Inclusive
		public LevelSequence.Levels fromLevel;
		// The world this hit is relative to. Inclusive
		public LevelSequence.Worlds toWorld;
		// The level this hint is relative to. Inclusive
		public LevelSequence.Levels toLevel;
	}
	// List of hints to show
	public List<Hints> _hints;
	// The gameObject that contains the StartLevel button with an EventHandler attached to it
	public GameObject _startLevelButton;
	// The object that needs to be deactivated when the start button is shown
	public GameObject _hourGlass;
	// The object that needs to be deactivated when the start button is shown
	public GameObject _loadingText;
	// The UILabel where to show the hint text
	public UILabel _hintText;
	// The UILabel where level title should be shown
	public UILabel _titleText;
	// The gameObject that sets the background
	public GameObject _madu;
	// private variables
	private LevelSequence		_levelSequence;
	private bool 				_showStartButton;
	private bool				_showHint;
	private bool				_isShowingAdverts;
	private bool				_isWaitingForConnection;
	private bool				_forceAdvert;

	// Public functions

	// Shows a hint on the gameObject provided.
	public void ShowHint()
	{
		// Get the world and level of the game to show the appropriate hint
		LevelSequence.WorldLevel level = GameManager.Instance.LevelSequence.CurrentLevel;
		// Create a predicate to search for the hints appropriate for this level
		List<Hints> relevantHints = _hints.FindAll((Hints hint) =>
		{
			// World and level compare as a pair, so a range may run from one world into the next
			if ((level.World > hint.fromWorld || level.World == hint.fromWorld && level.Level >= hint.fromLevel) && (level.World < hint.toWorld || level.World == hint.toWorld && level.Level <= hint.toLevel))
			{
				return true;
			}
			return false;
		});
		// If we have not found any Hint, then search for the general hint
		if (relevantHints.Count == 0)
		{
			LevelSequence.WorldLevel generalHintLevel = new LevelSequence.WorldLevel(LevelSequence.Worlds.None, LevelSequence.Levels.None);
			// Create a predicate to search for the general hint
			relevantHints = _hints.FindAll((Hints hint) =>
			{
				if (generalHintLevel.World == hint.fromWorld && generalHintLevel.Level == hint.fromLevel && generalHintLevel.World <= hint.toWorld && generalHintLevel.Level <= hint.toLevel)
				{
					return true;
				}
				return false;
			});
		}
		// Then choose one randomly
		int index = UnityEngine.Random.Range(0, relevantHints.Count);
		// And set the text
		_hintText.text = relevantHints[index].hint;
	}

	// Shows the next level
	public void ShowNextLevel()
	{
		_levelSequence.ShowLoadedScene();
	}

	// Initial function to setup loading screen. This needs to be called before the loading screen is enabled
	public void InitializeLoadingScreen(bool allowAdvert, bool forceAdvert, bool showHint, LevelSequence levelSequence)
	{
		if (levelSequence == null)
		{
			Debug.LogError("Allow Adverts requires the levelSequence parameter to be not null. Defaulting for allowAdverts = false");
			allowAdvert = false;
		}

		if (BillingManager.Instance.HasRemovedAdverts)
		{
			Debug.Log("User Removed Adverts... Disallowing Adverts.");
			allowAdvert = false;
		}

		if (allowAdvert && !showHint)
		{
			Debug.LogWarning("allowAdvert requires showStartButton to be true. Setting this so...");
			showHint = true;
		}

		_showStartButton = showHint;

		if (levelSequence != null)
		{
			levelSequence.OnSceneLoaded += OnSceneLoaded;
		}

		_levelSequence = levelSequence;

		_loadingText.SetActive(true);
		_hourGlass.SetActive(true);
		_startLevelButton.SetActive(false);

		ShowHint();

		_forceAdvert = forceAdvert;

		if (allowAdvert)
		{
			_isWaitingForConnection = true;
			DataManager.Instance.CheckConnection(OnConnectionAvailable, OnConnectionUnavailable);
		}
	}

	#region private functions

	// Coroutines
	// Overlay coroutine that waits for 0.5 seconds and then shows the Start Level button.
	private IEnumerator ActivateStartButton()
	{
		yield return new WaitForSeconds(0.5f);

		_loadingText.SetActive(false);
		_hourGlass.SetActive(false);
		_startLevelButton.SetActive(true);
	}

	// Overlay coroutine that waits for the Advert and then connection to finish before activating the start button 
	private IEnumerator WaitForAdvertAndConnection()
	{
		float time = 0;
		while (_isShowingAdverts || _isWaitingForConnection)
		{
			time += Time.deltaTime;
			if (time >= 15)
			{
				Debug.Log("Stopping waiting for Connection or Adverts!");
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		StartCoroutine(ActivateStartButton());
	}

	// Unity callback functions

	private void OnEnable()
	{
		if (_titleText == null)
		{
			Debug.LogError(string.Format("Title Label cannot be null in gameObject {0}", gameObject.name));
			return;
		}

		string cleanTitleText = GameManager.Instance.LevelSequence.CurrentLevel.FriendlyWorldName();
		if (cleanTitleText == string.Empty)
		{
			_titleText.text = string.Empty;
		}
		else
		{
			_titleText.text = string.Format("{0}  -  Level  {1}", GameManager.Instance.LevelSequence.CurrentLevel.FriendlyWorldName(), GameManager.Instance.LevelSequence.CurrentLevel.FriendlyLevelName());
		}

		GameObject clone = Instantiate(_madu) as GameObject;
		// Translate the object so that it is far away from the camera and does not spoil the black backdrop
		clone.transform.position = new Vector3(1000, 1000, 1000);
	}

	// Callbacks from LevelSequence

	private void OnSceneLoaded()
	{
		// Activate the start Button to show that the scene is ready
		if (_showStartButton)
		{
			if (_isShowingAdverts || _isWaitingForConnection)
			{
				StartCoroutine(WaitForAdvertAndConnection());
			}
			else
			{
				StartCoroutine(ActivateStartButton());
			}
		}
		else
		{
			ShowNextLevel();
		}
		// Unregister ourselves from the levelSequence
		_levelSequence.OnSceneLoaded -= OnSceneLoaded;
	}

	// Callback from the AdvertManager
	private void OnAdvertShown(bool shown)
	{
		if (shown)
		{
			// Reset the prob
			DataManager.Instance.GameSettings.Set<int>("ShowAdvertProbability", 0);
		}

		_isShowingAdverts = false;

		// If the scene has already loaded, then start the Coroutine
		if (_levelSequence.LoadingSceneDone)
		{
			StartCoroutine(ActivateStartButton ());
		}
	}

	// Callbacks from the Data Manager
	private void OnConnectionAvailable()
	{
		_isWaitingForConnection = false;
		if (_forceAdvert && GameManager.Instance.ShowAdvertPostWorldMap)
		{
			GameManager.Instance.ShowAdvertPostWorldMap = false;
			_isShowingAdverts = true;
			AdvertManager.Instance.ShowInterstitial(OnAdvertShown);
		}
		// Else show an advert if the prob is high enough
		else
		{
			// Get a probability randomly.
			int prob = UnityEngine.Random.Range(0, 101);

			//get the prob from the settings
			int currentAdvertProb = DataManager.Instance.GameSettings.Get<int>("ShowAdvertProbability", 0);

			if (prob <= currentAdvertProb)
			{
				_isShowingAdverts = true;
				AdvertManager.Instance.ShowInterstitial (OnAdvertShown);
			}
			else
			{
				// Increase the prob to increase the likelihood of showing an advert next time
				DataManager.Instance.GameSettings.Set<int>("ShowAdvertProbability", 
				                                           currentAdvertProb += ADVERT_PROBABILITY_INCREASE);
			}
		}
	}

	// Callback from the DataManager
	private void OnConnectionUnavailable()
	{
		_isWaitingForConnection = false;

		// Increase the prob to increase the likelihood of showing an advert next time
		int prob = DataManager.Instance.GameSettings.Get<int>("ShowAdvertProbability", 0);
		DataManager.Instance.GameSettings.Set<int>("ShowAdvertProbability", prob += ADVERT_PROBABILITY_INCREASE);

		// If the level has loaded, then we need to show the start button
		// Else continue showing the loader. The start button will be set when the Advert or connection is finished.
		if (_levelSequence.LoadingSceneDone)
		{
			_loadingText.SetActive(false);
			_hourGlass.SetActive(false);
			_startLevelButton.SetActive(true);
		}
	}
	#endregion
}
