/*
 * Drives one world button on the world map. Its look comes from saved state: a world is open if
 * its first level is unlocked, and can be bought if it was unlocked before or if the level before
 * its first level is unlocked. Clicking an open world plays a sound and fades from the world map
 * to the inner map, and clicking a buyable world asks to spend scarabs. The newest unlocked
 * world's button is highlighted, and the Temple world's first level is kept unlocked on every
 * enable.
 */
using UnityEngine;

public class WorldSelect : MonoBehaviour
{
    public LevelSequence.Worlds _world;
    public bool _available;
    
    public UILabel _label;
    public UISprite _lock;
    public TweenAlpha _tweenWorldMapAlpha;
    public TweenAlpha _tweenInnerMapAlpha;

    private int _unlockCost;

    public LevelSequence.Worlds World
    {
        get { return _world; }
    }

    /// <summary>
    /// Three states: playable shows the label and hides the lock. Buyable shows both the label and
    /// the lock and stays enabled so it can be clicked. Anything else hides the label and disables
    /// the button.
    /// </summary>
    public void RefreshButton()
    {
        if (DataManager.Instance.Worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne)))
        {
            _label.gameObject.SetActive(true);
            _lock.gameObject.SetActive(false);
            GetComponent<UIButton>().isEnabled = true;
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(_world) || 
            DataManager.Instance.Worlds.IsLevelUnlocked(GameManager.Instance.LevelSequence.GetPreviousLevel(
                                                                            new LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne))))
        {
            _label.gameObject.SetActive(true);
            _lock.gameObject.SetActive(true);
            GetComponent<UIButton>().isEnabled = true;
        }
        else
        {
            _label.gameObject.SetActive(false);
            _lock.gameObject.SetActive(true);
            GetComponent<UIButton>().isEnabled = false;
        }
    }

    /// <summary>
    /// Worlds are checked from the last to the first, and the search stops at the first unlocked
    /// one. Only the button for that newest world plays its colour tween; for example, with
    /// IceCaves unlocked but SnowyCity locked, only the IceCaves button glows.
    /// </summary>
    private void HighlightWorldButtons()
    {
        if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.SnowyCity))
        {
            if (_world == LevelSequence.Worlds.SnowyCity)
            {
                GetComponent<TweenColor>().PlayForward();
            }
            return;
        }

        if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.IceCaves))
        {
            if (_world == LevelSequence.Worlds.IceCaves)
            {
                GetComponent<TweenColor>().PlayForward();
            }
            return;
        }

        if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.CityOfTheDead))
        {
            if (_world == LevelSequence.Worlds.CityOfTheDead)
            {
                GetComponent<TweenColor>().PlayForward();
            }
            return;
        }

        if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.WaterCaves))
        {
            if (_world == LevelSequence.Worlds.WaterCaves)
            {
                GetComponent<TweenColor>().PlayForward();
            }
            return;
        }

        if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.RockyCaves))
        {
            if (_world == LevelSequence.Worlds.RockyCaves)
            {
                GetComponent<TweenColor>().PlayForward();
            }
            return;
        }

        if (DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.Temple))
        {
            if (_world == LevelSequence.Worlds.Temple)
            {
                GetComponent<TweenColor>().PlayForward();
            }
            return;
        }
    }
    
    protected void OnEnable()
    {
        if (_world == LevelSequence.Worlds.None)
        {
            Debug.LogError("World cannot be set to none.");
            return;
        }
        if(_label == null)
        {
            Debug.LogError(string.Format("Label cannot be null in gameObject {0}.", gameObject.name));
            return;
        }
        if(_lock == null)
        {
            Debug.LogError(string.Format("Lock sprite cannot be null in gameObject {0}.", gameObject.name));
            return;
        }

        //Always unlocked Temple world
        if (DataManager.Instance.Worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelOne)) == false)
        {
            DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelOne));
        }

        RefreshButton();

        HighlightWorldButtons();
    }
    
    /// <summary>
    /// Availability is checked first, so an unavailable world shows Coming Soon even if its levels
    /// are unlocked.
    /// </summary>
    protected void OnClick()
    {
        if (_available == false)
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Coming Soon", "OK", string.Empty, false, null, null);
        }
        else if (DataManager.Instance.Worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne)))
        {
            GetComponent<SoundEffectManager>().Play();
            _tweenInnerMapAlpha.gameObject.SetActive(true);
            _tweenWorldMapAlpha.PlayForward();
            _tweenInnerMapAlpha.PlayForward();
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(_world) ||
            DataManager.Instance.Worlds.IsLevelUnlocked(GameManager.Instance.LevelSequence.GetPreviousLevel(
                                                                            new LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne))))
        {
            // Uses LevelSelect's price formula with the level term fixed at 1: world value 1 costs
            // 10, and each later world adds MAX_LEVELS times 10. The price is stored here so the
            // dialog callback can read it.
            _unlockCost = (((int)_world - 1) * LevelSequence.MAX_LEVELS + 1) * 10;
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", 
                                                        string.Format("{0} scarabs are required to unlock this world.", _unlockCost),
                                                        "Unlock",
                                                        "Cancel",
                                                        false,
                                                        OnUnlockButtonPressed,
                                                        null);
        }
    }

    /// <summary>
    /// Runs only from the dialog opened in OnClick, which has already set _unlockCost. The scarab
    /// balance is checked before anything changes. Then the world and its first level are unlocked,
    /// scarabs are spent and logged, and everything is saved before the menu is rebuilt.
    /// </summary>
    private void OnUnlockButtonPressed()
    {
        if (DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab) >= _unlockCost)
        {
            // Unlocking the world with the None level marks the world itself as bought, apart from
            // its first level.
            DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(_world, LevelSequence.Levels.None));
            DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne));

            DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, _unlockCost);
            DataManager.Instance.ScarabTransactions.AddScarabTransaction(_unlockCost, string.Format("Unlocking new world {0}", _world));

            DataManager.Instance.SaveAll();

            _label.gameObject.SetActive(true);
            _lock.gameObject.SetActive(false);

            HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("LevelUnlock", "W0" + ((int)_world).ToString(), "L1", 1);
            HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("LevelUnlock", "Scarabs", string.Empty, _unlockCost);

            FindObjectOfType<MainMenuPrefabLoader>().UpdateMenu();
        }
        else
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
                                                        "You do not have enough scarabs to unlock this world.",
                                                        "Ok",
                                                        string.Empty, false, null, null);
        }
    }
}
