/*
 * Drives the end-of-level results panel. When the panel is enabled it stores the stars and scarabs
 * earned, then runs three coroutines side by side that count the scarab, score and time labels up
 * from zero. While the score counts, the pyramid and highscore effects fire as thresholds pass.
 * Before counting, the score coroutine writes any new leaderboard and per-level bests to
 * DataManager. All three counters take their step sizes from RemainingCounterCalculator, so each
 * count slows as it nears its target. The restart, next-level and world-map buttons save all data
 * before loading.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// UIEndLevelHandler class.
/// </summary>
public class UIEndLevelHandler : MonoBehaviour
{
    /// <summary>
    /// Base step fraction for the counters, and the pause budget of the score counter: with 40
    /// points left the score coroutine waits 0.25 / 40 = 0.00625 s, and with 1 left it waits the
    /// full 0.25 s.
    /// </summary>
    private const float UPDATE_RATE = 0.25f;

	/// <summary>
	/// Time label.
	/// </summary>
	public UILabel _time = null;

	/// <summary>
	/// Scarabs label.
	/// </summary>
	public UILabel _scarabs = null;

	/// <summary>
	/// Score label.
	/// </summary>
	public UILabel _score = null;

	/// <summary>
	/// Left pyramid tween.
	/// </summary>
	public UISprite _pyramidLeft = null;

	/// <summary>
	/// Right pyramid tween.
	/// </summary>
	public UISprite _pyramidRight = null;

	/// <summary>
	/// Middle pyramid tween.
	/// </summary>
	public UISprite _pyramidMiddle = null;

	/// <summary>
	/// Highscore game object.
	/// </summary>
	public GameObject _highscore = null;

	/// <summary>
	/// The scarab animation.
	/// </summary>
	public UISpriteSteppedAnimation _scarabAnimation = null;

	/// <summary>
	/// The stars Obtained.
	/// </summary>
	private WorldsDataManager.LevelStars _starsObtained;

	/// <summary>
	/// The button click sound.
	/// </summary>
	private SoundEffectManager _buttonClickSound = null;

	/// <summary>
	/// The facebook.
	/// </summary>
	private FacebookHandler _facebook = new FacebookHandler();

	/// <summary>
	/// Restarts the level.
	/// </summary>
	public void RestartLevel()
	{
        _buttonClickSound.Play();

        // Data is saved before the reload, so the scarabs and scores recorded by OnEnable and the
        // score coroutine are not lost.
        DataManager.Instance.SaveAll();

		GameManager.Instance.LevelSequence.LoadLevel(GameManager.Instance.LevelSequence.CurrentLevel, false);
	}

	/// <summary>
	/// Goes to world map.
	/// </summary>
	public void GoToWorldMap()
	{
        _buttonClickSound.Play();

        DataManager.Instance.SaveAll();

		// The menu choice is stored on GameManager ahead of LoadMainMenu, so whatever reads
		// CurrentMenu during that load sees WorldMap.
		GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
		GameManager.Instance.LevelSequence.LoadMainMenu();
	}

	/// <summary>
	/// Share on Facebook handler.
	/// </summary>
	public void FacebookShare()
	{
        _buttonClickSound.Play();

        // Check if user is signed in
        if (SignInManager.Instance.Facebook.IsSignedIn)
        {
			// When already signed in, the post goes out at once. The message carries the total
			// points and the level enum cast to its integer value, e.g. "Try and beat my score of
			// 1200 in Level 3 of ..." followed by the world's friendly name.
			LevelSequence.WorldLevel currentLevel = GameManager.Instance.LevelSequence.CurrentLevel;
			_facebook.WallFeed(string.Empty, "Bungee Mummy", "game.example", 
                               string.Format("Try and beat my score of {0} in Level {1} of {2}!", GameManager.Instance.LevelProperties.TotalPoints, (int)currentLevel.Level, currentLevel.FriendlyWorldName()), 
                               string.Empty, null
			                  );
        }
        else
        {
            // Otherwise an activity indicator covers the wait for sign-in. Either callback hides
            // it again, and only the success path posts.
            GameManager.Instance.UIContoller.ShowActivityIndicator();
            SignInManager.Instance.Facebook.SignIn(OnFacebookSignInSuccess, OnFacebookSignInFailed);
        }
	}

    /// <summary>
    /// Builds the same message as FacebookShare from the current level and total points, so both
    /// paths post identical text.
    /// </summary>
    private void OnFacebookSignInSuccess()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();

		LevelSequence.WorldLevel currentLevel = GameManager.Instance.LevelSequence.CurrentLevel;
		_facebook.WallFeed(string.Empty, "Bungee Mummy", "game.example", 
                           string.Format("Try and beat my score of {0} in Level {1} of {2}!", GameManager.Instance.LevelProperties.TotalPoints, (int)currentLevel.Level, currentLevel.FriendlyWorldName()), 
			               string.Empty, null
		                  );
    }

    private void OnFacebookSignInFailed()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();
    }

	/// <summary>
	/// Goes to next level.
	/// </summary>
	public void GoToNextLevel()
	{
        _buttonClickSound.Play();

        DataManager.Instance.SaveAll();

		// No levels after the last one, go back to world map
		if (GameManager.Instance.LevelSequence.NextLevel.Level == LevelSequence.Levels.LevelOne || GameManager.Instance.LevelSequence.NextLevel.IsNone())
		{
			GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
			GameManager.Instance.LevelSequence.LoadMainMenu();
			return;
		}

		GameManager.Instance.LevelSequence.LoadLevel(GameManager.Instance.LevelSequence.NextLevel, false);
	}

	/// <summary>
	/// Updates the scarabs.
	/// </summary>
	/// <returns>The scarabs.</returns>
	private IEnumerator UpdateScarabsCoroutine()
	{
		// Shows collected over target, e.g. "0/12" rising to "8/12". With nothing collected the
		// loop is skipped and only "0/target" shows.
		int scarabsCollected = GameManager.Instance.LevelProperties.ScarabsCollected;
		int targetScarabsCount = GameManager.Instance.LevelProperties.TargetScarabsCount;

		int scarabCount = 0;
		_scarabs.text = string.Format ("{0}/{1}", scarabCount, targetScarabsCount);
		while (scarabCount < scarabsCollected)
		{
			float givenScarabPercentage = (float)scarabCount / (float)scarabsCollected;
			// The step never exceeds what is left (25%, 15% or 10% of the remainder rounded, at
			// least 1), so scarabCount stops exactly on scarabsCollected.
			scarabCount += RemainingCounterCalculator(givenScarabPercentage, scarabsCollected - scarabCount);

			// The frame follows the share of the target, not of the amount collected: 8 of 12 is
			// about 0.67, giving frame 6. A zero target makes the float division infinite and
			// selects frame 10. Below 0.1 no frame is set.
			float currentScarabPercentage = ((float)scarabCount / (float)targetScarabsCount);
			_scarabs.text = string.Format ("{0}/{1}", scarabCount, targetScarabsCount);
			if (currentScarabPercentage >= 1.0f)
			{
				_scarabAnimation.GoToFrame(10);
			}
			else if (currentScarabPercentage >= 0.9f)
			{
				_scarabAnimation.GoToFrame(9);
			}
			else if (currentScarabPercentage >= 0.8f)
			{
				_scarabAnimation.GoToFrame(8);
			}
			else if (currentScarabPercentage >= 0.7f)
			{
				_scarabAnimation.GoToFrame(7);
			}
			else if (currentScarabPercentage >= 0.6f)
			{
				_scarabAnimation.GoToFrame(6);
			}
			else if (currentScarabPercentage >= 0.5f)
			{
				_scarabAnimation.GoToFrame(5);
			}
			else if (currentScarabPercentage >= 0.4f)
			{
				_scarabAnimation.GoToFrame(4);
			}
			else if (currentScarabPercentage >= 0.3f)
			{
				_scarabAnimation.GoToFrame(3);
			}
			else if (currentScarabPercentage >= 0.2f)
			{
				_scarabAnimation.GoToFrame(2);
			}
			else if (currentScarabPercentage >= 0.1f)
			{
				_scarabAnimation.GoToFrame(1);
			}

			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Updates the time.
	/// </summary>
	/// <returns>The time.</returns>
	private IEnumerator UpdateTimeCoroutine()
	{
		// Counts up the seconds left under the target, not the time played: a 120 s target
		// finished in 45 s counts to 75 and ends on "1:15". If the target was met or passed, the
		// label stays "0:00".
		int playerTime = GameManager.Instance.LevelProperties.TimeElapsed;
		int targetTime = (int)GameManager.Instance.LevelProperties.TargetTimeSeconds;

		int timeCount = 0;
		_time.text = "0:00";
		while (timeCount < targetTime - playerTime)
		{
			// Progress is measured against the whole target. When counting to 75 of a 120 s
			// target, the fraction never passes 0.625, so the 10% step band is reached only once
			// timeCount exceeds 72.
			float givenTimePercentage = (float)timeCount / (float)targetTime;
			timeCount += RemainingCounterCalculator(givenTimePercentage, targetTime - playerTime - timeCount);

			TimeSpan time = TimeSpan.FromSeconds(timeCount);
			// Seconds under 10 get a leading zero. TimeSpan.Minutes holds only the minutes part,
			// so whole hours are not shown.
			string seconds = time.Seconds.ToString();
			if (time.Seconds.ToString().Length <= 1)
			{
				seconds = string.Format ("0{0}", time.Seconds.ToString ());
			}
			
			_time.text = string.Format ("{0}:{1}", time.Minutes, seconds);
			yield return new WaitForSeconds(0.05f);
		}

		// Runs even when the loop was skipped; it stops the sprite animation on the label's parent
		// from looping.
		_time.parent.GetComponent<UISpriteAnimation>().loop = false;
	}

	/// <summary>
	/// Updates the score.
	/// </summary>
	/// <returns>The score.</returns>
	private IEnumerator UpdateScoreCoroutine()
	{
		// If the player has a score higher than his highscore, the score is updated
		if (GameManager.Instance.LevelProperties.TotalPoints > GameManager.Instance.LevelProperties.LeaderboardHighestScore)
		{
            // The total is stored as this level's leaderboard score. The value
            // GetLeaderboardTotalScore then returns becomes both the player's saved highscore and
            // the leaderboard highscore.
            DataManager.Instance.Worlds.UpdateLeaderboardScore(GameManager.Instance.LevelSequence.CurrentLevel, (GameManager.Instance.LevelProperties.TotalPoints));
            int highscore = DataManager.Instance.Worlds.GetLeaderboardTotalScore();
            DataManager.Instance.PlayerData.SetHighscore(highscore);
            DataManager.Instance.Leaderboard.SetHighscore(highscore);
        }

        // If the player has a score higher than his highscore, the score is updated
        if (GameManager.Instance.LevelProperties.TotalPoints > GameManager.Instance.LevelProperties.HighestScore)
		{
			// A new level best also rewrites the level's stars with the count StarsObtained
			// reports now.
			DataManager.Instance.Worlds.UpdateHighscore(GameManager.Instance.LevelSequence.CurrentLevel, GameManager.Instance.LevelProperties.TotalPoints);
			DataManager.Instance.Worlds.UpdateStars(GameManager.Instance.LevelSequence.CurrentLevel, (WorldsDataManager.LevelStars)GameManager.Instance.LevelProperties.StarsObtained());
		}

		// Updates the number of level three stars obtained in the current world
		if (_starsObtained == WorldsDataManager.LevelStars.ThreeStars)
		{
			// _starsObtained was set in OnEnable before this coroutine started, so it reflects
			// this run.
			DataManager.Instance.Worlds.NumberOfThreeStarsInWorldAchievement(GameManager.Instance.LevelSequence.CurrentLevel.World);
		}

		// Start updating the score
		int scoreObtained = GameManager.Instance.LevelProperties.TotalPoints;
		// With zero points the loop is skipped and _score keeps its previous text, but the
		// highscore label below is still set.
		int scoreGiven = 0;

		UILabel highscoreLabel = _highscore.GetComponent<UILabel>();
        bool oneStarPlayed = false;
        bool twoStarPlayed = false;
        // Each flag makes its pyramid's tweens, sound and particles fire once, even though the
        // score stays above the threshold for many later steps.
        bool threeStarPlayed = false;

		while (scoreGiven < scoreObtained)
		{
			float givenScorePercentage = (float)scoreGiven / (float)scoreObtained;
			// Thresholds use the score reached before this step, as a share of MaxLevelPoints, so
			// an effect shows one step after the label passes it. The chain tests the highest
			// threshold first, so each step fires at most one pyramid.
			float currentScorePercentage = scoreGiven / (float)GameManager.Instance.LevelProperties.MaxLevelPoints;
			int remainingScore = scoreObtained - scoreGiven;
			scoreGiven += RemainingCounterCalculator(givenScorePercentage, remainingScore);

			// Sound and color effect depending on the score's attainment level
			if (currentScorePercentage > Constants.THREE_STAR)
			{
                if (!threeStarPlayed)
                {
					_pyramidMiddle.GetComponent<TweenAlpha>().PlayForward();
					_pyramidMiddle.GetComponent<TweenScale>().PlayForward();
					_pyramidMiddle.GetComponent<SoundEffectManager>().PlayDelayed(1.0f);
					_pyramidMiddle.GetComponentInChildren<ParticleSystem>().Play();
                    threeStarPlayed = true;
                }
			}
			else if (currentScorePercentage > Constants.TWO_STAR)
			{
                if (!twoStarPlayed)
                {
					_pyramidRight.GetComponent<TweenAlpha>().PlayForward();
					_pyramidRight.GetComponent<TweenScale>().PlayForward();
					_pyramidRight.GetComponent<SoundEffectManager>().PlayDelayed(0.5f);
					_pyramidRight.GetComponentInChildren<ParticleSystem>().Play();
                    twoStarPlayed = true;
                }
			}
			else if (currentScorePercentage > Constants.ONE_STAR && !oneStarPlayed)
			{
				_pyramidLeft.GetComponent<TweenAlpha>().PlayForward();
				_pyramidLeft.GetComponent<TweenScale>().PlayForward();
				_pyramidLeft.GetComponent<SoundEffectManager>().Play();
                _pyramidLeft.GetComponentInChildren<ParticleSystem>().Play();
                oneStarPlayed = true;
			}

			_score.text = scoreGiven.ToString();
			// A tick sound plays on every step of the count.
			_score.GetComponent<SoundEffectManager>().Play();
			// remainingScore is at least 1 inside the loop, so the pause is finite. It grows as
			// the count ends, from 0.25/1000 s with 1000 points left to 0.25 s with 1 left.
			yield return new WaitForSeconds(UPDATE_RATE / remainingScore);
		}

		// Equal counts as reaching the best: the label then shows the total and plays the scale,
		// colour, sound and particle effects. Otherwise it shows HighestScore.
		if (GameManager.Instance.LevelProperties.TotalPoints >= GameManager.Instance.LevelProperties.HighestScore)
		{
			highscoreLabel.text = GameManager.Instance.LevelProperties.TotalPoints.ToString();
			
			// Color effect for highscore
			_highscore.GetComponent<TweenScale>().PlayForward();
			_highscore.GetComponent<TweenColor>().PlayForward();

			// To indicate you have achieved a new highscore
			_highscore.GetComponent<SoundEffectManager>().Play();
            _highscore.GetComponentInChildren<ParticleSystem>().Play();
        }
		else
		{
			highscoreLabel.text = GameManager.Instance.LevelProperties.HighestScore.ToString();
		}
	}

	/// <summary>
	/// Step size for all three counters, from how far the count has come and how much is left:
	/// below 30% it is 25% of the remainder, below 60% 15%, below 99.9% 10%, else 1. Counting 100
	/// points gives 25, then round(75 × 0.25) = 19 to reach 44, then round(56 × 0.15) = 8 to reach
	/// 52.
	/// </summary>
	private int RemainingCounterCalculator(float givenPercent, int remainingScore)
	{
		int value;
		
		if (givenPercent < 0.3f)
		{
			value = Convert.ToInt32(remainingScore * UPDATE_RATE);
		}
		else if (givenPercent < 0.6f)
		{
			value = Convert.ToInt32(remainingScore * 0.15f);
		}
		else if (givenPercent < 0.999f)
		{
			value = Convert.ToInt32(remainingScore * 0.1f);
		}
		else
		{
			value = 1;
		}

		// Small remainders round to 0 (3 × 0.1 = 0.3), so this floor of 1 keeps every counting
		// loop moving to its end.
		if (value < 1)
		{
			value = 1;
		}
		
		return value;
	}

	/// <summary>
	/// Destroying the GameObject also stops the counting coroutines, since they run on this
	/// component.
	/// </summary>
	public void Close()
	{
        Destroy(gameObject);
	}

	protected void Awake()
	{
		// Every button handler calls Play on this, so a SoundEffectManager must sit on the same
		// GameObject.
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}

	protected void OnEnable()
	{
		// Missing references are only logged, and the setup below still runs.
		if (_time == null)
		{
			Debug.LogError ("Time Label cannot be null.");
		}
		
		if (_scarabs == null)
		{
			Debug.LogError ("Scarabs Label cannot be null.");
		}
		
		if (_score == null)
		{
			Debug.LogError ("Score Label cannot be null.");
		}
        
        if (_pyramidLeft == null)
		{
			Debug.LogError ("Left Pyramid Sprite cannot be null.");
		}

		if (_pyramidRight == null)
		{
			Debug.LogError ("Right Pyramid Sprite cannot be null.");
		}

		if (_pyramidMiddle == null)
		{
			Debug.LogError ("Middle Pyramid Sprite cannot be null.");
		}

		if (_highscore == null)
		{
			Debug.LogError ("Highscore GameObject cannot be null.");
		}

		// Stars are captured before the coroutines start because UpdateScoreCoroutine reads
		// _starsObtained. The scarabs are added to the inventory each time the panel is enabled.
		_starsObtained = (WorldsDataManager.LevelStars)GameManager.Instance.LevelProperties.StarsObtained();
		DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, GameManager.Instance.LevelProperties.ScarabsCollected);
		StartCoroutine(UpdateScarabsCoroutine());
		// StartCoroutine runs each coroutine up to its first yield at once, so the score
		// coroutine's saving and leaderboard steps happen during OnEnable. After that the three
		// counters advance side by side.
		StartCoroutine(UpdateScoreCoroutine());
		StartCoroutine(UpdateTimeCoroutine());
	}
}
