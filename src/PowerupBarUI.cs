/*
 * Powerup bar in a level. It shows how many of each powerup the player owns and starts a powerup
 * when its button is pressed. Every use method follows the same path. With none owned, it pauses
 * the game and opens the store, and closing the store unpauses. If PowerupsHandler refuses the
 * start, it shows an "already activated" message. Otherwise it plays a sound, closes the pause bar
 * through Resume and lowers the shown count. Whether the bar stays visible is stored in the
 * "AlwaysShowPowerupBar" game setting.
 */
using UnityEngine;
using System;

public class PowerupBarUI : MonoBehaviour 
{
	/// <summary>
	/// Powerups that can be highlighted. StunBandage and MaduFly have no highlight, and None logs
	/// an error.
	/// </summary>
	public enum Powerups
	{
		None,
		DoubleLength,
		FeatherFall,
		StunBandage,
		Armour,
		FloatingBalloon,
		MaduFly,
		StrongBandage,
		PowerupButton
	}

	private bool _initializedTween;
	private TweenPosition _powerBarTween;
	private TweenPosition _pauseBarTween;
	private PowerupsHandler _powerupsHandler;
	private ResumeButton _resumeButton;
	private UILabel _doubleLengthBandageLabel;
	private UILabel _featherFallLabel;
	private UILabel _armourLabel;
	private UILabel _floatingBalloonLabel;
	private UILabel _strongBandageLabel;
	private TweenColor _doubleLengthTween;
	private TweenColor _featherFallTween;
	private TweenColor _armourTween;
	private TweenColor _floatingBalloonTween;
	private TweenColor _strongBandageTween;
	
	public UIButton _doubleLengthBandageButton;
	public UIButton _featherFallButton;
	public UIButton _armourButton;
	public UIButton _floatingBalloonButton;
	public UIButton _strongBandageButton;
	public TweenColor _powerupButton;
	public TweenAlpha _pauseLabel;
	public TweenAlpha _worldLevelLabel;
	public SoundEffectManager _powerupSound;

	public void HighlightSuggestedButton(Powerups powerup)
	{
		// The button tweens are looked up here instead of in Awake. EnableTween runs whenever
		// _initializedTween is false.
		if (!_initializedTween)
		{
			EnableTween (powerup);
		}
		
		switch (powerup)
		{
		case Powerups.None:
			Debug.LogError(string.Format("Suggested Powerup cannot be set to None in gameObject {0}", gameObject.name));
			break;
			
		case Powerups.DoubleLength:
			_doubleLengthTween.PlayForward();
			break;
			
		case Powerups.FeatherFall:
			_featherFallTween.PlayForward();
			break;
			
		case Powerups.StunBandage:
			break;
			
		case Powerups.Armour:
			_armourTween.PlayForward();
			break;
			
		case Powerups.FloatingBalloon:
			_floatingBalloonTween.PlayForward();
			break;
			
		case Powerups.MaduFly:
			break;

		case Powerups.StrongBandage:
			_strongBandageTween.PlayForward();
			break;

		case Powerups.PowerupButton:
			// PowerupButton highlights the bar's toggle button instead of a powerup button.
			_powerupButton.PlayForward ();
			break;
		}
	}
	
	private void EnableTween(Powerups powerup)
	{
		_doubleLengthTween = _doubleLengthBandageButton.GetComponent<TweenColor>();
		_featherFallTween = _featherFallButton.GetComponent<TweenColor>();
		_armourTween = _armourButton.GetComponent<TweenColor>();
		_floatingBalloonTween = _floatingBalloonButton.GetComponent<TweenColor>();
		_strongBandageTween = _strongBandageButton.GetComponent<TweenColor>();
	}
	
	public void RefreshPowerupBar()
	{
		// The setting defaults to true, so with no stored value the bar's position tween is
		// enabled and the bar is shown.
		if(DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true))
		{
			_powerBarTween.enabled = true;
		}
		
		// Each label shows the handler's current count for its item.
		var powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.DoubleLengthBandage);
		_doubleLengthBandageLabel.text = powerupCount.ToString();
		
		powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.FeatherFall);
		_featherFallLabel.text = powerupCount.ToString();

		powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.Armour);
		_armourLabel.text = powerupCount.ToString();
		
		powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.FloatingBalloon);
		_floatingBalloonLabel.text = powerupCount.ToString();

		powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.StrongBandage);
		_strongBandageLabel.text = powerupCount.ToString();
	}
	
	public void StunBandage()
	{
		int powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.StunBandage);
		// With no stun bandages, the game is paused and the store opens. OnStoreClosed unpauses
		// when the store closes.
		if (powerupCount == 0)
		{
			if(!GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Pause(false);
			}
			
			GameManager.Instance.UIContoller.ShowStore(OnStoreClosed);
			return;
		}
		
		// StartPowerup returning false means the powerup was not started, and the message says it
		// is already active.
		if(!_powerupsHandler.StartPowerup(InventoryDataManager.Items.StunBandage))
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Stun Bandage"));
		}
		else
		{
			_powerupSound.Play();
			Resume();
			// The count is lowered locally after a successful start rather than read back from the
			// handler.
			powerupCount = powerupCount - 1;
		}
	}
	
	public void Armour()
	{
		int powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.Armour);
		if (powerupCount == 0)
		{
			if(!GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Pause(false);
			}
			
			GameManager.Instance.UIContoller.ShowStore(OnStoreClosed);
			return;
		}
		
		// Same pattern as StunBandage. After a successful start the label shows the old count
		// minus one, so 3 becomes "2".
		if(!_powerupsHandler.StartPowerup(InventoryDataManager.Items.Armour))
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Armour"));
		}
		else
		{
			_powerupSound.Play();
			Resume();
			powerupCount = powerupCount - 1;
			_armourLabel.text = powerupCount.ToString();
		}
	}
	
	public void DoubleLengthBandage()
	{
		int powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.DoubleLengthBandage);
		if (powerupCount == 0)
		{
			if(!GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Pause(false);
			}
			
			GameManager.Instance.UIContoller.ShowStore(OnStoreClosed);
			return;
		}
		
		// Same pattern as Armour, for the double-length bandage and its label.
		if(!_powerupsHandler.StartPowerup(InventoryDataManager.Items.DoubleLengthBandage))
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Double Length Bandage"));
		}
		else
		{
			_powerupSound.Play();
			Resume();
			powerupCount = powerupCount - 1;
			_doubleLengthBandageLabel.text = powerupCount.ToString();
		}
	}
	
	public void StrongBandage()
	{
		int powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.StrongBandage);
		if (powerupCount == 0)
		{
			if(!GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Pause(false);
			}
			
			GameManager.Instance.UIContoller.ShowStore(OnStoreClosed);
			return;
		}
		
		// Same pattern as Armour, for the strong bandage and its label.
		if(!_powerupsHandler.StartPowerup(InventoryDataManager.Items.StrongBandage))
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Strong Bandage"));
		}
		else
		{
			_powerupSound.Play();
			Resume();
			powerupCount = powerupCount - 1;
			_strongBandageLabel.text = powerupCount.ToString();
		}
	}
	
	public void FeatherFall()
	{
		int powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.FeatherFall);
		if (powerupCount == 0)
		{
			if(!GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Pause(false);
			}

			GameManager.Instance.UIContoller.ShowStore(OnStoreClosed);
			return;
		}
		
		// Same pattern as Armour, for feather fall and its label.
		if(!_powerupsHandler.StartPowerup(InventoryDataManager.Items.FeatherFall))
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Feather Fall"));
		}
		else
		{
			_powerupSound.Play();
			Resume();
			powerupCount = powerupCount - 1;
			_featherFallLabel.text = powerupCount.ToString();
		}
	}
	
	public void FloatingBandage()
	{
		// Uses the FloatingBalloon item and label even though the method and its message say
		// bandage.
		int powerupCount = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.FloatingBalloon);
		if (powerupCount == 0)
		{
			if(!GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Pause(false);
			}

			GameManager.Instance.UIContoller.ShowStore(OnStoreClosed);
			return;
		}
		
		if(!_powerupsHandler.StartPowerup(InventoryDataManager.Items.FloatingBalloon))
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Floating Bandage"));
		}
		else
		{
			_powerupSound.Play();
			Resume();
			powerupCount = powerupCount - 1;
			_floatingBalloonLabel.text = powerupCount.ToString();
		}
	}

    private void OnStoreClosed()
    {
        // Unpauses only if the game is still paused, because the store may have been closed after
        // play already resumed.
        if (GameManager.Instance.PauseGame.IsPaused)
        {
            GameManager.Instance.PauseGame.Unpause();
        }
    }

    /// <summary>
    /// Slides the pause UI away. If the game is paused, it also unpauses and swaps the resume
    /// button back to the pause button. FindObjectOfType only finds an active ResumeButton.
    /// </summary>
    private void Resume()
    {
        _pauseLabel.PlayReverse();
        _worldLevelLabel.PlayReverse();
        _pauseBarTween.PlayReverse();
        if (GameManager.Instance.PauseGame.IsPaused)
        {
            GameManager.Instance.PauseGame.Unpause();
            FindObjectOfType<ResumeButton>().ToggleButton();
        }
    }

	public void TogglePowerup()
	{
		// Decides from the stored setting rather than from the tween's position, so the setting
		// and the bar should not drift apart.
		if(DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true))
		{
			HidePowerUpBar();
		}
		else
		{
			ShowPowerUpBar();
		}
	}

	public void ShowPowerUpBar()
	{
		_powerBarTween.PlayForward();
		DataManager.Instance.GameSettings.Set<bool>("AlwaysShowPowerupBar", true);
	}

	public void HidePowerUpBar()
	{
		_powerBarTween.PlayReverse();
		DataManager.Instance.GameSettings.Set<bool>("AlwaysShowPowerupBar", false);
	}

	protected void Awake()
	{
		var thisTransform = transform;
		_powerBarTween = thisTransform.GetComponent<TweenPosition>();
        // A PauseBarUI must be active in the scene when Awake runs, because FindObjectOfType does
        // not see inactive objects.
        _pauseBarTween = FindObjectOfType<PauseBarUI>().GetComponent<TweenPosition>();
		_powerupsHandler = thisTransform.GetComponent<PowerupsHandler>();
		
		// Each label is the first UILabel under its button. These labels are filled by
		// RefreshPowerupBar.
		_doubleLengthBandageLabel = _doubleLengthBandageButton.GetComponentInChildren<UILabel>();
		_featherFallLabel = _featherFallButton.GetComponentInChildren<UILabel>();
		_armourLabel = _armourButton.GetComponentInChildren<UILabel>();
		_floatingBalloonLabel = _floatingBalloonButton.GetComponentInChildren<UILabel>();
		_strongBandageLabel = _strongBandageButton.GetComponentInChildren<UILabel>();
	}

	protected void OnEnable()
	{
		RefreshPowerupBar();
	}
}
