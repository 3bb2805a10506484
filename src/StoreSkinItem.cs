/*
 * Represents one skin entry in the store. When focused, it enlarges its icon and fills the public
 * labels. It then shows either a buy button or a select button depending on the owned count in the
 * inventory. The selected marker is shown on enable if the saved "SelectedSkin" setting matches
 * this skin, and it is toggled by the select and deselect handlers.
 */
using UnityEngine;

public class StoreSkinItem : MonoBehaviour
{
    private const int ICON_SIZE = 35;
    private const int ICON_FOCUS_SIZE = 57;

    public InventoryDataManager.Items _item;
    public SkinsHandler.AvailableSkins _skin;
    public string _title, _description;
    public int _price;
    public UILabel _titleLabel, _descrptionLabel, _priceLabel;
    public GameObject _selectButton, _buyButton, _selectedIcon;
    
    private UISprite _icon;

    public SkinsHandler.AvailableSkins Skin
    {
        get
        {
            return _skin;
        }
    }

    public InventoryDataManager.Items SkinInventoryItem
    {
        get
        {
            return _item;
        }
    }

    public int SkinPrice
    {
        get
        {
            return _price;
        }
    }

    /// <summary>
    /// Only turns on this entry's marker; hiding the marker on other entries is left to whoever
    /// calls HandleDeselect on them.
    /// </summary>
    public void HandleSelectClick()
    {
        _selectedIcon.SetActive(true);
    }

    public void HandleDeselect()
    {
        _selectedIcon.SetActive(false);
    }

    /// <summary>
    /// Re-evaluates the buttons so that, once the inventory count rises above zero, buy is replaced
    /// by select.
    /// </summary>
    public void HandleBuyClick()
    {
        SetSelectBuyButton();
    }

    private void SetSelectBuyButton()
    {
        // An owned count of zero normally means buy, but DefaultSkin is always selectable even
        // with a count of zero; any count other than zero shows select.
        if (DataManager.Instance.Inventory.GetItemAmount(_item) == 0)
        {
            if(_item == InventoryDataManager.Items.DefaultSkin)
            {
                _buyButton.SetActive(false);
                _selectButton.SetActive(true);
            }
            else
            {
                _buyButton.SetActive(true);
                _selectButton.SetActive(false);
            }
        }
        else
        {
            _buyButton.SetActive(false);
            _selectButton.SetActive(true);
        }
    }

    public void EnableItem()
    {
        _icon.height = ICON_FOCUS_SIZE;
        _icon.width = ICON_FOCUS_SIZE;
        _titleLabel.text = _title;
        _descrptionLabel.text = _description;
        _priceLabel.text = _price.ToString();
        
        SetSelectBuyButton();
    }

    public void DisableItem()
    {
        _icon.height = ICON_SIZE;
        _icon.width = ICON_SIZE;
    }

    protected void Awake()
    {
        _icon = GetComponent<UISprite>();
    }

    protected void OnEnable()
    {
        // The saved setting is compared with the enum's integer value, and it defaults to 0 when
        // nothing is stored, so the skin whose value is 0 counts as selected on a fresh install.
        if(DataManager.Instance.GameSettings.Get<int>("SelectedSkin", 0) == (int)_skin)
        {
            _selectedIcon.SetActive(true);
        }
    }
}
