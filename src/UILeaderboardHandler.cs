/*
 * Runs a four-tab leaderboard panel. The selected tab is recorded only by which tab button's
 * defaultColor equals _enabledColor. Tabs 1, 2 and 4 show a loader and ask DataManager to check
 * the connection. With a connection, tabs 1 and 2 request their list and start a coroutine that
 * waits for a done flag set by the success or failure callback, then builds a grid of rows under
 * that tab's scroll view. Without one, they fall back to a list DataManager already holds, or show
 * a retry message when that list is empty. OnRetryLoadClick repeats the check for the selected
 * tab.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UILeaderboardHandler : MonoBehaviour
{
    public UIButton _tab3Button = null;
    public UIButton _tab4Button = null;
    public UIButton _tab1Button = null;
    public UILabel _tab1DivisionName = null;
    public UISprite _tab1DivisionIcon = null;
    public UIGrid _tab1Rewards = null;
    public Transform _tab1ScrollView = null;
    public UIButton _tab2Button = null;
    public Transform _tab2ScrollView = null;
    public GameObject _loader = null;
    public GameObject _retryLoad = null;
    public GameObject _leaderboardGridPrefab = null;
    public GameObject _leaderboardItemPrefab = null;
    public GameObject _leaderboardTopPlayersItemPrefab = null;
	/// <summary>
	/// Besides tinting the tab buttons, these two colors hold the panel's tab state: the button
	/// whose defaultColor equals _enabledColor marks the selected tab.
	/// </summary>
	public Color _enabledColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color _disabledColor = new Color(0.73f, 0.73f, 0.73f, 1.0f);

	//Contains players leaderboard data
	private List<LeaderboardDataManager.Leaderboard> _leaderboardList = null;
	
	//Contains top players leaderboard data
	private List<LeaderboardDataManager.Leaderboard> _topLeaderboardList = null;

    /// <summary>
    /// Set by the load callbacks on success and failure alike, and cleared before each new request.
    /// The wait coroutines poll them.
    /// </summary>
    private bool _isCurrentPlayerLoadDone = false;
    private bool _isTopPlayersLoadDone = false;

    private SoundEffectManager _buttonClickSound = null;

	public void EnableTab1()
	{
		// Choosing the tab already marked enabled does nothing, which keeps repeat clicks from
		// starting a second load.
		if (_tab1Button.defaultColor == _enabledColor) return;
        _buttonClickSound.Play();

        _retryLoad.gameObject.SetActive(false);
		// Only the first child is removed here. UpdateCurrentPlayerRankUI later clears every
		// remaining grid under the scroll view before adding its new one.
		if (_tab1ScrollView.childCount > 0)
        {
            Destroy(_tab1ScrollView.transform.GetChild(0).gameObject);
        }

        _loader.SetActive(true);
		
		_tab1Button.defaultColor = _enabledColor;
        _tab2Button.defaultColor = _disabledColor;
        _tab3Button.defaultColor = _disabledColor;
        _tab4Button.defaultColor = _disabledColor;

		// The division comes from the locally saved highscore, so the title and icon are set
		// before any network data arrives. The sprite name is "LeaderboardDivision" followed by
		// the enum value's name.
		LeaderboardDataManager.LeaderboardDivisions division = DataManager.Instance.Leaderboard.GetDivision(DataManager.Instance.PlayerData.Highscore);
		string divisionName = DataManager.Instance.Leaderboard.ConvertDivisionToString(division);
		_tab1DivisionName.text = divisionName;
		_tab1Button.GetComponentInChildren<UILabel>().text = divisionName;
		_tab1DivisionIcon.spriteName = string.Format ("{0}{1}", "LeaderboardDivision", division.ToString());
        // The flow goes on in a callback: OnCurrentPlayerConnectionAvailable requests the list,
        // and OnCurrentPlayerConnectionUnavailable falls back to cached data.
        DataManager.Instance.CheckConnection(OnCurrentPlayerConnectionAvailable, OnCurrentPlayerConnectionUnavailable);
    }

    // We wait until our data is loaded
    private IEnumerator WaitCurrentPlayerCoroutine()
    {
        // Checked once per frame until OnCurrentPlayerRankLoadSuccess or
        // OnCurrentPlayerRankLoadFailed sets the flag. A failed load still ends the wait, and an
        // empty list then builds nothing.
        while(!_isCurrentPlayerLoadDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (_leaderboardList.Count > 0)
        {
            UpdateCurrentPlayerRankUI();
        }
    }

    public void EnableTab2()
    {
        if (_tab2Button.defaultColor == _enabledColor) return;
        _buttonClickSound.Play();

        _retryLoad.gameObject.SetActive(false);
        if (_tab2ScrollView.childCount > 0)
        {
            Destroy(_tab2ScrollView.transform.GetChild(0).gameObject);
        }

        _loader.SetActive(true);

        _tab2Button.defaultColor = _enabledColor;
        _tab1Button.defaultColor = _disabledColor;
        _tab3Button.defaultColor = _disabledColor;
        _tab4Button.defaultColor = _disabledColor;
        DataManager.Instance.CheckConnection(OnTopPlayersConnectionAvailable, OnTopPlayersConnectionUnavailable);
    }

    // We wait until our data is loaded
    private IEnumerator WaitTopPlayersCoroutine()
    {
        // Same wait as for tab 1, ended by either top-players load callback.
        while (!_isTopPlayersLoadDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (_topLeaderboardList.Count > 0)
        {
            UpdateTopPlayersRankUI();
        }
    }

    public void EnableTab3()
	{
        if (_tab3Button.defaultColor == _enabledColor) return;
        _buttonClickSound.Play();

        _retryLoad.gameObject.SetActive(false);

        // This tab loads nothing, so the loader is hidden, no scroll view is cleared and no
        // connection check runs.
        _loader.SetActive(false);
		
		_tab3Button.defaultColor = _enabledColor;
		_tab1Button.defaultColor = _disabledColor;
        _tab2Button.defaultColor = _disabledColor;
        _tab4Button.defaultColor = _disabledColor;
    }

    public void EnableTab4()
    {
        if (_tab4Button.defaultColor == _enabledColor) return;
        _buttonClickSound.Play();

        _retryLoad.gameObject.SetActive(false);

        _loader.SetActive(true);

        _tab4Button.defaultColor = _enabledColor;
		_tab1Button.defaultColor = _disabledColor;
        _tab2Button.defaultColor = _disabledColor;
        _tab3Button.defaultColor = _disabledColor;
        DataManager.Instance.CheckConnection(OnTopFiveConnectionAvailable, OnTopFiveConnectionUnavailable);
    }

	public void Close()
	{
        StartCoroutine(DestroyLeaderboard());
	}

    /// <summary>
    /// Hides every child at once so the panel looks closed. It then waits the click sound's
    /// duration plus 0.1 s before destroying the object, so the sound, which lives on this object,
    /// can play out.
    /// </summary>
    private IEnumerator DestroyLeaderboard()
    {
        _buttonClickSound.Play();

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));

        Destroy(gameObject);
    }

    private void UpdateCurrentPlayerRankUI()
    {
        if (_leaderboardList.Count < 0)
        {
            return;
        }
		
		Debug.Log ("Updating player info");
		// The grid is built detached and only attached to _tab1ScrollView at the end, after older
		// grids are cleared.
		Transform gridObject = (Instantiate(_leaderboardGridPrefab) as GameObject).transform;
		gridObject.GetComponent<UIGrid>().Reposition();

		// At most the first 50 entries become rows, and each row's rank label is its index plus
		// one.
		int count = 50;
		if (_leaderboardList.Count < count)
		{
			count = _leaderboardList.Count;
		}
		
		for(int i = 0; i < count; i++)
		{
            int id = i;
            id++;

            Transform leaderboardObject = (Instantiate(_leaderboardItemPrefab) as GameObject).transform;
			UILeaderboardItem leaderboardItem = leaderboardObject.GetComponent<UILeaderboardItem>();
			
			leaderboardItem._rankIDLabel.text = id.ToString();
			leaderboardItem._nicknameLabel.text = _leaderboardList[i].Username;
            // PlayerRank is 1-based, so index PlayerRank - 1 is the player's own row, which shows
            // CurrentPlayerHighscore instead of the list's score. Other rows show a score of -1 as
            // 0.
            if (DataManager.Instance.Leaderboard.PlayerRank - 1 == i)
            {
                leaderboardItem._scoreLabel.text = DataManager.Instance.Leaderboard.CurrentPlayerHighscore.ToString();
            }
            else if (_leaderboardList[i].Score == -1)
            {
                leaderboardItem._scoreLabel.text = "0";
            }
            else
            {
                leaderboardItem._scoreLabel.text = _leaderboardList[i].Score.ToString();
            }

			// Assigning parent keeps the row's world scale, so local scale is reset to 1 to match
			// the grid.
			leaderboardObject.parent = gridObject;
			leaderboardObject.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

        Debug.Log("PlayerRank: " + DataManager.Instance.Leaderboard.PlayerRank);
        // When the player ranks beyond 50, an empty spacer row follows, then the rows around the
        // player: PlayerRank 60 gives index 59 and indices 57 to 61, labelled 58 to 62. Indices
        // past the list end are skipped, and these rows show Score as stored.
        if (DataManager.Instance.Leaderboard.PlayerRank > 50)
        {
            int playerRank = DataManager.Instance.Leaderboard.PlayerRank - 1;
            Transform spaceObject = (Instantiate(_leaderboardItemPrefab) as GameObject).transform;
            UILeaderboardItem spaceItem = spaceObject.GetComponent<UILeaderboardItem>();
            spaceItem._rankIDLabel.text = string.Empty;
            spaceItem._nicknameLabel.text = string.Empty;
            spaceItem._scoreLabel.text = string.Empty;
            spaceObject.parent = gridObject;
            spaceObject.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            for (int i = playerRank - 2; i < playerRank + 3; i++)
            {
                if (i >= _leaderboardList.Count) continue;

                int id = i;
                id++;

                Transform leaderboardObject = (Instantiate(_leaderboardItemPrefab) as GameObject).transform;
                UILeaderboardItem leaderboardItem = leaderboardObject.GetComponent<UILeaderboardItem>();

                leaderboardItem._rankIDLabel.text = id.ToString();
                leaderboardItem._nicknameLabel.text = _leaderboardList[i].Username;
                leaderboardItem._scoreLabel.text = _leaderboardList[i].Score.ToString();

                leaderboardObject.parent = gridObject;
                leaderboardObject.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }

        // A grid built for an earlier request, as when the tab was left and opened again while
        // loading, gives way to this one.
        foreach (Transform oldGrid in _tab1ScrollView)
        {
            Destroy(oldGrid.gameObject);
        }

        // The position is zeroed and Reposition runs again now that all rows are children, laying
        // them out in the grid.
        gridObject.transform.parent = _tab1ScrollView;
        gridObject.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        gridObject.localPosition = Vector3.zero;
        gridObject.GetComponent<UIGrid>().Reposition();
    }

	/// <summary>
	/// Same build as the player list, with the top-players row prefab, a division icon per row, and
	/// no own-row or spacer rows. An empty list returns before anything is created.
	/// </summary>
	private void UpdateTopPlayersRankUI()
	{
		Debug.Log ("Updating top player info");
		if (_topLeaderboardList.Count == 0)
		{
			return;
		}
		
		Transform gridObject = (Instantiate(_leaderboardGridPrefab) as GameObject).transform;
		gridObject.GetComponent<UIGrid>().Reposition();
		
		int count = 50;
		if (_topLeaderboardList.Count < count)
		{
			count = _topLeaderboardList.Count;
		}
		
		for(int i = 0; i < count; i++)
		{
            int id = i;
            id++;

            Transform leaderboardObject = (Instantiate(_leaderboardTopPlayersItemPrefab) as GameObject).transform;
			UILeaderboardTopPlayersItem leaderboardTopPlayersItem = leaderboardObject.GetComponent<UILeaderboardTopPlayersItem>();
			
			leaderboardTopPlayersItem._rankIDLabel.text = id.ToString();
			leaderboardTopPlayersItem._nicknameLabel.text = _topLeaderboardList[i].Username;
            if (_topLeaderboardList[i].Score == -1)
            {
                leaderboardTopPlayersItem._scoreLabel.text = "0";
            }
            else
            {
                leaderboardTopPlayersItem._scoreLabel.text = _topLeaderboardList[i].Score.ToString();
            }
			// The icon uses the raw score, so a score shown as 0 still passes -1 to GetDivision.
			leaderboardTopPlayersItem._divisionIcon.spriteName = string.Format ("{0}{1}", "LeaderboardDivision", DataManager.Instance.Leaderboard.GetDivision(_topLeaderboardList[i].Score));

			leaderboardObject.parent = gridObject;
			leaderboardObject.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		} 
		
		foreach (Transform oldGrid in _tab2ScrollView)
		{
			Destroy(oldGrid.gameObject);
		}

		gridObject.transform.parent = _tab2ScrollView;
		gridObject.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// This grid sits 30 units higher in its scroll view than the player grid does in its own.
		gridObject.localPosition = new Vector3(0, 30, 0);
		gridObject.GetComponent<UIGrid>().Reposition();
	}

    private void UpdateTopFiveRankUI()
    {

    }
	
	protected void Awake()
	{
        _buttonClickSound = GetComponent<SoundEffectManager>();
    }

	protected void OnEnable() 
	{
        if (_tab1ScrollView == null)
		{
			// Without these references no tab is opened. Otherwise EnableTab1 runs on every
			// enable.
			Debug.LogError ("Player Leaderboard Grid cannot be null.");
			return;
		}
		
		if (_leaderboardItemPrefab == null)
		{
			Debug.LogError (string.Format("Leaderboard Item in {0} cannot be null.", gameObject.name));
			return;
		}

		EnableTab1();
	}

	public void OnRetryLoadClick()
    {
        // Retries the connection check for the selected tab. Tab 3 has no branch because it loads
        // no data.
        _retryLoad.SetActive(false);
        if (_tab1Button.defaultColor == _enabledColor)
        {
            _loader.SetActive(true);
			DataManager.Instance.CheckConnection(OnCurrentPlayerConnectionAvailable, OnCurrentPlayerConnectionUnavailable);
        }
        else if (_tab2Button.defaultColor == _enabledColor)
        {
            _loader.SetActive(true);
            DataManager.Instance.CheckConnection(OnTopPlayersConnectionAvailable, OnTopPlayersConnectionUnavailable);
        }
        else if (_tab4Button.defaultColor == _enabledColor)
        {
            _loader.SetActive(true);
            DataManager.Instance.CheckConnection(OnTopFiveConnectionAvailable, OnTopFiveConnectionUnavailable);
        }
        
    }

	#region EVENTS 
	private void OnCurrentPlayerRankLoadSuccess()
	{
		Debug.Log ("Player Data loaded success");
		Debug.Log ("ListCount: " + DataManager.Instance.Leaderboard.LeaderboardPlayerList.Count);
		// The field now refers to DataManager's own list object, which the offline fallback paths
		// also read.
		_leaderboardList = DataManager.Instance.Leaderboard.LeaderboardPlayerList;
		_isCurrentPlayerLoadDone = true;
        _loader.SetActive(false);
    }

	private void OnCurrentPlayerRankLoadFailed()
	{
		Debug.Log ("Player Data loaded failed");
		// A failed load still takes whatever list DataManager holds and sets the flag, so the wait
		// coroutine ends and shows that list if it has entries.
		_leaderboardList = DataManager.Instance.Leaderboard.LeaderboardPlayerList;
		_isCurrentPlayerLoadDone = true;
        _loader.SetActive(false);
    }

	private void OnTopPlayersLoadSuccess()
	{
		Debug.Log ("Top Player Data loaded success");
		_topLeaderboardList = DataManager.Instance.Leaderboard.LeaderboardTopPlayersList;
        _isTopPlayersLoadDone = true;
        _loader.SetActive(false);
    }
	
	private void OnTopPlayersLoadFailed()
	{
		Debug.Log ("Top Player Data loaded failed");
		_topLeaderboardList = DataManager.Instance.Leaderboard.LeaderboardTopPlayersList;
        _isTopPlayersLoadDone = true;
        _loader.SetActive(false);
    }

    private void OnCurrentPlayerConnectionAvailable()
    {
        // Cleared before the request, so a flag left true by an earlier load cannot end the new
        // wait coroutine at once.
        _isCurrentPlayerLoadDone = false;
        DataManager.Instance.Leaderboard.GetCurrentPlayerDivisionList(DataManager.Instance.PlayerData.Highscore, OnCurrentPlayerRankLoadSuccess, OnCurrentPlayerRankLoadFailed);
        StartCoroutine(WaitCurrentPlayerCoroutine());
    }

    private void OnCurrentPlayerConnectionUnavailable()
    {
        _loader.SetActive(false);
        // Offline, a list kept from an earlier load is shown as is, and only an empty one brings
        // up the retry message.
        if (DataManager.Instance.Leaderboard.LeaderboardPlayerList.Count > 0)
        {
            _leaderboardList = DataManager.Instance.Leaderboard.LeaderboardPlayerList;
            UpdateCurrentPlayerRankUI();
        }
		else
		{
	        _retryLoad.gameObject.SetActive(true);
	        _retryLoad.GetComponentInChildren<UILabel>().text = "Internet Connection is not Available";
		}
    }

    private void OnTopPlayersConnectionAvailable()
    {
        // Cleared for the same reason as the current-player flag, before the request starts.
        _isTopPlayersLoadDone = false;
        DataManager.Instance.Leaderboard.GetTopPlayersList(OnTopPlayersLoadSuccess, OnTopPlayersLoadFailed);
        StartCoroutine(WaitTopPlayersCoroutine());
    }

    private void OnTopPlayersConnectionUnavailable()
    {
        _loader.SetActive(false);
        if (DataManager.Instance.Leaderboard.LeaderboardTopPlayersList.Count > 0)
        {
            _topLeaderboardList = DataManager.Instance.Leaderboard.LeaderboardTopPlayersList;
            UpdateTopPlayersRankUI();
        }
        else
        {
            _retryLoad.gameObject.SetActive(true);
            _retryLoad.GetComponentInChildren<UILabel>().text = "Internet Connection is not Available";
        }
    }

    private void OnTopFiveConnectionAvailable()
    {
        _loader.SetActive(false);
    }

    private void OnTopFiveConnectionUnavailable()
    {
        _loader.SetActive(false);
        if (DataManager.Instance.Leaderboard.LeaderboardTopPlayersList.Count > 0)
        {
            _topLeaderboardList = DataManager.Instance.Leaderboard.LeaderboardTopPlayersList;
            UpdateTopFiveRankUI();
        }
        else
        {
            _retryLoad.gameObject.SetActive(true);
            _retryLoad.GetComponentInChildren<UILabel>().text = "Internet Connection is not Available";
        }
    }

    #endregion
}
