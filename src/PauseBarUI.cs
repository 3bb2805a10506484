/*
 * Handlers for the pause bar's buttons. Each plays the click sound, then either opens a screen
 * through the UI controller or asks for confirmation with a non-pausing dialog that has no cancel
 * callback. Only the OK callbacks act: restart reloads the current level, and quit selects the
 * world map as the current menu before loading the main menu. Both first lift any pause.
 */
using UnityEngine;

public class PauseBarUI : MonoBehaviour
{
	public SoundEffectManager _buttonClickSound;

	public void RestartLevel()
	{
		_buttonClickSound.Play();
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Are you sure you want to restart this level?", "Restart", "Cancel",
		                                            false, OnRestartButtonPressed, null);
	}

	public void ShowStore()
	{
		_buttonClickSound.Play();
		GameManager.Instance.UIContoller.ShowStore(null);
	}

	public void ReturnToWorldMap()
	{
		_buttonClickSound.Play();
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Quit level and go to world map?", "Quit", "Cancel",
		                                            false, OnQuitButtonPressed, null);
	}

	public void ShowSettings()
	{
		_buttonClickSound.Play();
		GameManager.Instance.UIContoller.ShowSettings();
	}

	#region Unity Methods

	protected void OnEnable()
	{
		if(_buttonClickSound == null)
		{
			Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
		}
	}

	#endregion

	/// <summary>
	/// OK callback of the restart dialog. It unpauses only if the game is paused, then reloads the
	/// current level through the level sequence.
	/// </summary>
	private void OnRestartButtonPressed()
	{
		if(GameManager.Instance.PauseGame.IsPaused)
		{
			GameManager.Instance.PauseGame.Unpause();
		}

		GameManager.Instance.LevelSequence.LoadLevel(GameManager.Instance.LevelSequence.CurrentLevel, false);
	}

	private void OnQuitButtonPressed()
	{
		if(GameManager.Instance.PauseGame.IsPaused)
		{
			GameManager.Instance.PauseGame.Unpause();
		}

		// CurrentMenu is already WorldMap by the time LoadMainMenu is called.
		GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
		GameManager.Instance.LevelSequence.LoadMainMenu();
	}
}
