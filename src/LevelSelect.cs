/*
 * Drives one level button in the level-select menu. On enable it checks its inspector references,
 * works out the scarab price, keeps the first level of the Temple world unlocked, sets up the glow
 * tween and redraws itself from the saved unlock state. Clicking an unlocked level loads it.
 * Clicking a locked level whose previous level is unlocked offers to buy it, and a purchase spends
 * scarabs, logs the transaction, saves, and refreshes the next level's button and, after level
 * fifteen, the next world's button. Earned stars are shown by lighting up to three pyramid
 * sprites.
 */
using UnityEngine;

public class LevelSelect : MonoBehaviour
{
    public LevelSequence.Worlds _world;
    public LevelSequence.Levels _level;

    public UISprite _pyramidLeft;
    public UISprite _pyramidMiddle;
    public UISprite _pyramidRight;
    public UnityEngine.GameObject _levelLabel;
    public UnityEngine.GameObject _scarab;
    public UISprite _lock;
    public bool _glowButton;

    public Color _glowingColor = new Color(0.85f, 0.71f, 0.21f, 1.0f);
    private Color _enabledColor = new Color(1f, 1f, 1f, 1f);
    private Color _pyramidDisabledColor = new Color(0.31f, 0.31f, 0.31f, 1f);
    private Color _buttonDisabledColor = new Color(0.39f, 0.39f, 0.39f, 1f);

    private int _unlockCost;
    private UIButton _button;
    private TweenColor _tweener;
    /// <summary>
    /// Built in Awake from _world and _level, and used by every unlock and star lookup after that.
    /// </summary>
    private LevelSequence.WorldLevel _selectedLevel;
    private bool _isLevelUnlocked;

    public LevelSequence.Levels Level
    {
        get { return _level; }
    }

    private bool ErrorCheck()
    {

        if (_world == LevelSequence.Worlds.None)
        {
            Debug.LogError("World cannot be set to none!");
            return true;
        }
        if (_level == LevelSequence.Levels.None)
        {
            Debug.LogError("Level cannot be set to none!");
            return true;
        }
        if (_pyramidLeft == null)
        {
            Debug.LogError(string.Format("Pyramid Left in gameobject {0} cannot be null.", gameObject.name));
            return true;
        }
        if (_pyramidRight == null)
        {
            Debug.LogError(string.Format("Pyramid Right in gameobject {0} cannot be null.", gameObject.name));
            return true;
        }
        if(_pyramidMiddle == null)
        {
            Debug.LogError(string.Format("Pyramid Middle in gameobject {0} cannot be null.", gameObject.name));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every pyramid is reset to grey first, so zero stars and any value outside the switch leave
    /// all three grey. One star lights the left pyramid, two light left and right, and three light
    /// all three.
    /// </summary>
    private void UpdatePyramids()
    {
        _pyramidLeft.color = _pyramidDisabledColor;
        _pyramidRight.color = _pyramidDisabledColor;
        _pyramidMiddle.color = _pyramidDisabledColor; 

        WorldsDataManager.LevelStars stars = DataManager.Instance.Worlds.GetStars(
            _selectedLevel);
        
        switch(stars)
        {
        case WorldsDataManager.LevelStars.ZeroStars:
            break;
        case WorldsDataManager.LevelStars.OneStars:
            _pyramidLeft.color = _enabledColor;
            break;
        case WorldsDataManager.LevelStars.TwoStars:
            _pyramidLeft.color = _enabledColor;
            _pyramidRight.color = _enabledColor;
            break;
        case WorldsDataManager.LevelStars.ThreeStars:
            _pyramidLeft.color = _enabledColor;
            _pyramidRight.color = _enabledColor;
            _pyramidMiddle.color = _enabledColor;
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// SetItemUsed reports whether enough scarabs were spent. On success the level is unlocked and
    /// the button enabled before everything is saved, and _isLevelUnlocked is set last, so later
    /// clicks load the level.
    /// </summary>
    private void UnlockLevel()
    {
        LevelSequence.WorldLevel worldLevel = new LevelSequence.WorldLevel(_world, _level);

        if(DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, _unlockCost))
        {
            DataManager.Instance.ScarabTransactions.AddScarabTransaction(_unlockCost, 
                string.Format("Unlocked {0} for {1} scarabs.", worldLevel.ToString(), _unlockCost));
            DataManager.Instance.Worlds.UnlockWorldLevel(worldLevel);

            EnableButton();
            
            DataManager.Instance.SaveAll();

            OnLevelUnlockDone();

            HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("LevelUnlock", "W0" + (int)_world, "L" + (int)_level, 1);
            HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("LevelUnlock", "Scarabs", string.Empty, _unlockCost);

            _isLevelUnlocked = true;
        }
        else
        {
            // The shortfall is the price minus the current scarab count; for example a price of 40
            // with 25 scarabs asks for 15 more. Get More opens the store.
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
                                                        string.Format("You need {0} Scarabs more to unlock the level.",
                                                             (_unlockCost - DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab))),
                                                        "Get More",
                                                        "Ok",
                                                        false,
                                                        OnGetMorePressed,
                                                        null);
        }
    }

    void OnGetMorePressed()
    {
        GameManager.Instance.UIContoller.ShowStore(null);
    }

    /// <summary>
    /// Neighbouring buttons are matched on the level value alone, one above this level's value. The
    /// world button is refreshed only after level fifteen is bought, again matched by a world value
    /// one higher.
    /// </summary>
    private void OnLevelUnlockDone()
    {
        foreach (LevelSelect select in GameObject.FindObjectsOfType<LevelSelect>())
        {
            int tempIndex = (int)_level;
            tempIndex++;
            if (tempIndex == (int)select.Level)
            {
                select.RefreshButton();
            }
        }

        if (_level == LevelSequence.Levels.LevelFifteen)
        {
            foreach (WorldSelect worldSelect in GameObject.FindObjectsOfType<WorldSelect>())
            {
                int tempIndex = (int)_world;
                tempIndex++;
                if (tempIndex == (int)worldSelect.World)
                {
                    worldSelect.RefreshButton();
                }
            }
        }
    }

    private void EnableButton()
    {
        _button.isEnabled = true;
        _button.defaultColor = _enabledColor;
        _button.hover = _enabledColor;
        _button.isEnabled = true;
        _levelLabel.SetActive(true);
        _lock.gameObject.SetActive(false);
        _scarab.SetActive(false);

        UpdatePyramids();
    }

    /// <summary>
    /// The scarab price is shown only when the previous level is unlocked, which is the same
    /// condition OnClick uses to offer a purchase. Otherwise only the pressed colour is greyed.
    /// </summary>
    private void DisableButton()
    {
        _button.defaultColor = _buttonDisabledColor;
        _button.hover = _buttonDisabledColor;
        _lock.gameObject.SetActive(true);
        _levelLabel.SetActive(false);

        if (DataManager.Instance.Worlds.IsLevelUnlocked(GameManager.Instance.LevelSequence.GetPreviousLevel(_selectedLevel)))
        {
            _scarab.SetActive(true);
            _scarab.GetComponentInChildren<UILabel>().text = _unlockCost.ToString();
        }
        else
        {
            _button.pressed = _buttonDisabledColor;
        }
    }

    /// <summary>
    /// Reads the saved unlock state again each time, so other buttons can call this after a
    /// purchase to bring this one up to date.
    /// </summary>
    public void RefreshButton()
    {
        _isLevelUnlocked = DataManager.Instance.Worlds.IsLevelUnlocked(_selectedLevel);
        if (_isLevelUnlocked == false)
        {
            DisableButton();
        }
        else
        {
            EnableButton();
        }
    }

    /// <summary>
    /// Runs before OnEnable, so _selectedLevel and _button are ready when RefreshButton uses them.
    /// </summary>
    protected void Awake()
    {
        _selectedLevel = new LevelSequence.WorldLevel(_world, _level);

        _button = GetComponent<UIButton>();
        _tweener = GetComponentInChildren<TweenColor>();
    }

    protected void OnEnable()
    {
        if (ErrorCheck())
        {
            return;
        }

        // With world value 1 and level value 1 the price is 10. Level value 2 in that world costs
        // 20, and each later world adds MAX_LEVELS times 10.
        _unlockCost = (((int)_world - 1) * LevelSequence.MAX_LEVELS + (int)_level) * 10;
        //Every level has a base cost of 10 which we gradually increase.

        if (_selectedLevel.World == LevelSequence.Worlds.Temple && _selectedLevel.Level == LevelSequence.Levels.LevelOne)
        {
            // Marks the level unlocked in the data manager, but nothing is saved here.
            DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne));
            _isLevelUnlocked = true;
        }

        // A non-glowing button deactivates the whole tween object instead of only disabling the
        // tween.
        if (_glowButton)
        {
            _tweener.enabled = true;
        }
        else
        {
            _tweener.gameObject.SetActive(false);
        }

        RefreshButton();
    }

    /// <summary>
    /// A locked level whose previous level is also locked ignores the click. Confirming the dialog
    /// goes through OnUnlockLevelPressed into UnlockLevel.
    /// </summary>
    protected void OnClick()
    {
        if (_isLevelUnlocked == false)
        {
            if (DataManager.Instance.Worlds.IsLevelUnlocked(GameManager.Instance.LevelSequence.GetPreviousLevel(_selectedLevel)))
            {
                GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", 
                                                            string.Format("Do you want to unlock Level {0} for {1} scarabs?", (int)_level, _unlockCost),
                                                            "Unlock",
                                                            "Cancel",
                                                            false,
                                                            OnUnlockLevelPressed,
                                                            null);
            }
            return;
        }
        GameManager.Instance.LevelSequence.LoadLevel(_selectedLevel, true);
    }

    private void OnUnlockLevelPressed()
    {
        UnlockLevel();
    }
}
