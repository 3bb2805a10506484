/*
 * Controls the store panel's four tab buttons and the panel's closing. Each tab method gives its
 * own tab the enabled colour and the other three the disabled colour. The click sound plays only
 * when the selection actually changes. OnEnable selects the powerups tab every time the panel is
 * enabled. Close saves the inventory, and a coroutine then plays the click sound, waits for it,
 * calls _onStoreClose and destroys the panel.
 */
using UnityEngine;
using System.Collections;

public class UIStoreHandler : MonoBehaviour
{
	public enum StoreTabs { Default, Powerups, Skins, Bundles, Free };
	public System.Action _onStoreClose;
	public UIButton _powerupsTab;
	public UIButton _skinsTab;
	public UIButton _bundlesTab;
	public UIButton _freeTab;
	public Color _enabledColor = new Color(1, 1, 1, 1);
	public Color _disabledColor = new Color (0.73f, 0.73f, 0.73f, 1.0f);

	private SoundEffectManager _buttonClickSound;
	private bool _isClosing;

	public void EnablePowerupsTab()
	{
		// Comparing with the enabled colour stops a repeated press from replaying the sound. If
		// this tab already has the enabled colour, the other tabs keep their current colours.
		if (_powerupsTab.defaultColor == _enabledColor) 
			return;

		_buttonClickSound.Play ();
		_powerupsTab.defaultColor = _enabledColor;
		_skinsTab.defaultColor = _disabledColor;
		_bundlesTab.defaultColor = _disabledColor;
		_freeTab.defaultColor = _disabledColor;
	}
	
	public void EnableSkinsTab()
	{
		if (_skinsTab.defaultColor == _enabledColor) 
			return;

		_buttonClickSound.Play ();
		_powerupsTab.defaultColor = _disabledColor;
		_skinsTab.defaultColor = _enabledColor;
		_bundlesTab.defaultColor = _disabledColor;
		_freeTab.defaultColor = _disabledColor;
	}

	public void EnableBundlesTab()
	{
		if (_bundlesTab.defaultColor == _enabledColor) 
			return;

		_buttonClickSound.Play ();
		_powerupsTab.defaultColor = _disabledColor;
		_skinsTab.defaultColor = _disabledColor;
		_bundlesTab.defaultColor = _enabledColor;
		_freeTab.defaultColor = _disabledColor;
	}
	
	public void EnableFreeTab()
	{
		if (_freeTab.defaultColor == _enabledColor) 
			return;

		_buttonClickSound.Play ();
		_powerupsTab.defaultColor = _disabledColor;
		_skinsTab.defaultColor = _disabledColor;
		_bundlesTab.defaultColor = _disabledColor;
		_freeTab.defaultColor = _enabledColor;
	}

	public void Close()
	{
		// A second press while the click sound plays closes nothing more.
		if (_isClosing)
			return;

		_isClosing = true;
		// The save is requested before the close sound starts, so the callback and destruction
		// happen after this call returns.
		DataManager.Instance.Inventory.Save (DataProcessType.Both);
		StartCoroutine (DestroyStore ());
	}

	private IEnumerator DestroyStore ()
	{
		_buttonClickSound.Play ();
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));

		if(_onStoreClose != null)
		{
			_onStoreClose();
		}

		Destroy (gameObject);
	}

	protected void Awake()
	{
		_buttonClickSound = GetComponent<SoundEffectManager> ();
	}

	protected void OnEnable()
	{
		// Awake has already fetched the click sound, which this call may play.
		EnablePowerupsTab ();
	}
}
