using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// <para>Class holds information about specific level properties</para>
/// Class hides properties that need to be set while the level is playing
/// </summary>
public class LevelProperties : MonoBehaviour
{
    private const int INITIAL_REVIVE_COST = 40;
    private const int REVIVE_COST_PERCENTAGE = 20;
    public Action OnLevelComplete;
    public List<PowerupBarUI.Powerups> _suggestedPowerups;

    /// <summary>
    /// The target time in seconds the player has to complete the level in
    /// </summary>
    public float _targetTimeSeconds = -1.0f;

    /// <summary>
    /// Lives the player has at the beginning of each play
    /// </summary>
    public int _startLives = 3;

    #region Private Members
    private int _currentLives;
    private int _currentScarabReviveCost;
    private int _timeElapsedSeconds = -1;
    private bool _isLevelComplete;
    private PowerupBarUI _powerupBar;
    #endregion

    #region Public Properties

    public string LevelName { get; private set; }

    public int MaxTimePoints { get; private set; }

    public int MaxScarabPoints { get; private set; }

    public int MaxLevelPoints { get; private set; }

    /// <summary>
    /// Will be set when LevelComplete() is called
    /// </summary>
    public bool IsLevelCompleted { get { return _isLevelComplete; } }

    /// <summary>
    /// Returns true if the player has pressed the watch advert to save
    /// </summary>
    public bool SaveAdvertWatched { get; set; }

    /// <summary>
    /// Gets / Sets the lives the player has left
    /// </summary>
    public int LivesRemaining
    {
        get { return _currentLives; }
        set { _currentLives = value; }
    }

    /// <summary>
    /// The cost to respawn at the latest checkpoint, recalculated each time on getting
    /// </summary>
    public int ReviveCost
    {
        get
        {
            _currentScarabReviveCost = _currentScarabReviveCost + (int)(_currentScarabReviveCost * 0.2f);
            return _currentScarabReviveCost;
        }
        set { _currentScarabReviveCost = value; }
    }

    /// <summary>
    /// Returns the time elapsed since the level started
    /// </summary>
    public int TimeElapsed
    {
        get
        {
            if (_isLevelComplete)
            {// Return the saved time
                return _timeElapsedSeconds;
            }

            _timeElapsedSeconds = Mathf.RoundToInt(Time.timeSinceLevelLoad);
            return _timeElapsedSeconds;
        }
    }

    /// <summary>
    /// The target time for the player to complete the level
    /// </summary>
    public float TargetTimeSeconds { get; private set; }

    /// <summary>
    /// Scarabs collected in the game so far
    /// </summary>
    public int ScarabsCollected { get; private set; }

    /// <summary>
    /// Scarabs available in the game
    /// </summary>
    public int TargetScarabsCount { get; private set; }

    /// <summary>
    /// After the level is complete these properties hold the total points obtained
    /// </summary>
    public int TotalPoints { get; private set; }

    public int HighestScore { get; private set; }

    public int LeaderboardHighestScore { get; private set; }

    #endregion

    #region Private Methods

    /// <summary>
    /// Get the points earned at the end of the level by time completed
    /// </summary>
    /// <param name="time">Time left after level completion</param>
    private int GetTimePointsFor(float time)
    {
        return Mathf.RoundToInt(time * Constants.TIME_POINTS);
    }

    private int GetScarabPointsFor(int scarabs)
    {
        return Constants.SCARAB_POINTS * scarabs;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Call this method with one argument of 1 to indicate a scarab was found
    /// </summary>
    public void ScarabCollected()
    {
        ScarabCollected(1);
    }

    /// <summary>
    /// Call this method with the amount of scarabs that have been collected in the game
    /// </summary>
    /// <param name="amount">Scarabs collected</param>
    public void ScarabCollected(int amount)
    {
        ScarabsCollected += amount;
        GameManager.Instance.UIContoller.UpdateScarabCount();
    }

    /// <summary>
    /// Call this method when the player has completed the level
    /// </summary>
    public void CompleteLevel()
    {
        // Store the time elapsed for when the level is completed
        _isLevelComplete = true;
        _timeElapsedSeconds = Mathf.RoundToInt(Time.timeSinceLevelLoad);

        // Calculate the points here
        TotalPoints = GetTotalPoints();

        if (TotalPoints > HighestScore)
        {
            DataManager.Instance.Worlds.UpdateHighscore(GameManager.Instance.LevelSequence.CurrentLevel,
                                            TotalPoints);

            DataManager.Instance.Worlds.UpdateLeaderboardScore(GameManager.Instance.LevelSequence.CurrentLevel,
                                            TotalPoints);
        }
        
        if (OnLevelComplete != null)
            OnLevelComplete();
    }

    /// <summary>
    /// Get the total points of only the scarabs collected by the user
    /// </summary>
    /// <returns></returns>
    public int GetScarabPoints()
    {
        return GetScarabPointsFor(ScarabsCollected);
    }

    /// <summary>
    /// Get the points earned during the time taken by the user completing the level
    /// </summary>
    /// <returns></returns>
    public int GetTimePoints()
    {
        if (_timeElapsedSeconds == -1f)
            _timeElapsedSeconds = TimeElapsed;

        float time = _targetTimeSeconds - _timeElapsedSeconds;

        if (time < 0)
            time = 0; // Ignore negative if the user took longer

        return GetTimePointsFor(time);
    }

    /// <summary>
    /// Get the total points by adding time and scarabs points together
    /// </summary>
    /// <returns></returns>
    public int GetTotalPoints()
    {
        return GetScarabPoints() + GetTimePoints();
    }

    /// <summary>
    /// Return the total stars awarded to the player, 3 maximum
    /// </summary>
    /// <returns></returns>
    public int StarsObtained()
    {
        var stars = WorldsDataManager.LevelStars.ZeroStars;

        if (GameManager.Instance.LevelProperties.TotalPoints >= (GameManager.Instance.LevelProperties.MaxLevelPoints * Constants.THREE_STAR))
            stars = WorldsDataManager.LevelStars.ThreeStars;
        else if (GameManager.Instance.LevelProperties.TotalPoints >= (GameManager.Instance.LevelProperties.MaxLevelPoints * Constants.TWO_STAR))
            stars = WorldsDataManager.LevelStars.TwoStars;
        else if (GameManager.Instance.LevelProperties.TotalPoints >= (GameManager.Instance.LevelProperties.MaxLevelPoints * Constants.ONE_STAR))
            stars = WorldsDataManager.LevelStars.OneStars;

        return (int)stars;
    }

    #endregion

    #region Unity Methods

    protected void Awake()
    {
        // Store the access to the PowerupBarUI
        _powerupBar = FindObjectOfType(typeof(PowerupBarUI)) as PowerupBarUI;
    }

    protected void OnEnable()
    {
        // Reset The lives
        _currentLives = _startLives;
        // Reset the respawn cost
        _currentScarabReviveCost = INITIAL_REVIVE_COST;

        if (_targetTimeSeconds <= 1)
        {
            Debug.LogError("You need to allow the player more than 1 second total time!");
            return;
        }

        foreach (PowerupBarUI.Powerups powerup in _suggestedPowerups)
            _powerupBar.HighlightSuggestedButton(powerup);

        // Set the amount of scarabs available
        TargetScarabsCount = FindObjectsOfType(typeof(Scarab)).Length;
        // Set the total time
        TargetTimeSeconds = _targetTimeSeconds;
        // Set the level name
        LevelName = GameManager.Instance.LevelSequence.CurrentLevel.ToString();
        // Set max time points for calculations
        MaxTimePoints = GetTimePointsFor(_targetTimeSeconds - (_targetTimeSeconds * Constants.TIME_EXCLUSION)); // Player has a measure to calculate points. Those ahead gain max points, maintains the race competition.
        // Set max scarab points for calculations
        MaxScarabPoints = GetScarabPointsFor(TargetScarabsCount);
        // Set max total level points
        MaxLevelPoints = MaxTimePoints + MaxScarabPoints;

        // Set highest score
        HighestScore = DataManager.Instance.Worlds.GetHighscore(GameManager.Instance.LevelSequence.CurrentLevel);

        // Get the leaderboard score
        LeaderboardHighestScore = DataManager.Instance.Worlds.GetLeaderboardScore(GameManager.Instance.LevelSequence.CurrentLevel);

        // GA Logging
        GA.API.Design.NewEvent(string.Format("LevelStarted:{0}", GameManager.Instance.LevelSequence.CurrentLevel.ToString()));
    }

    #endregion
}
