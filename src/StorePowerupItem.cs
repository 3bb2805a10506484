/*
 * Represents one power-up entry in the store. When it gains focus, its icon grows from 35 to 57
 * pixels and its pack size font from 10 to 14. It writes its title, description, price and owned
 * amount into the public labels and passes its item to the power-up handler found in the scene.
 * When it loses focus, it shrinks back again. Awake caches the sprite, the pack size label and the
 * handler, and the Enable and Disable methods rely on that.
 */
using UnityEngine;

public class StorePowerupItem : MonoBehaviour
{
	private const int ICON_SIZE = 35;
	private const int ICON_FOCUS_SIZE = 57;

	private const int FONT_SIZE = 10;
	private const int FONT_FOCUS_SIZE = 14;

	public InventoryDataManager.Items _item;
	public string _title, _description;
	public int _price;
	public int _packSize;
	public UILabel _titleLabel, _descrptionLabel, _priceLabel, _currentAmount;

	private UISprite _icon;
	private UILabel _packSizeLabel;
	private UIStorePowerupHandler _powerupsHandler;

	private const string CURRENT_AMOUNT = "You Have:  {0}";
	private const string PACK_SIZE = "X{0}";

	public InventoryDataManager.Items Item
	{
		get{ return _item;}
	}

	public int ItemPackSize
	{
		get { return _packSize;}
	}

	public int ItemPrice
	{
		get { return _price;}
	}
    
    public void HandleBuyClick()
    {
        // Only refreshes the owned amount; for example, owning 3 shows "You Have:  3".
        _currentAmount.text = string.Format(CURRENT_AMOUNT, DataManager.Instance.Inventory.GetItemAmount(_item));
    }

	public void EnableItem()
	{
		_icon.height = ICON_FOCUS_SIZE;
		_icon.width = ICON_FOCUS_SIZE;
		_titleLabel.text = _title;
		_descrptionLabel.text = _description;
		_priceLabel.text = _price.ToString();
        _packSizeLabel.fontSize = FONT_FOCUS_SIZE;
		_powerupsHandler.SetPowerup(_item);
        _currentAmount.text = string.Format(CURRENT_AMOUNT, DataManager.Instance.Inventory.GetItemAmount(_item));
	}

	public void DisableItem()
	{
        _icon.height = ICON_SIZE;
		_icon.width = ICON_SIZE;
        _packSizeLabel.fontSize = FONT_SIZE;
	}

	protected void Awake()
	{
		_icon = GetComponent<UISprite>();
		// GetComponentInChildren searches this object as well as its children, so the first
		// UILabel found on either is treated as the pack size label.
		_packSizeLabel = GetComponentInChildren<UILabel>();
		_powerupsHandler = FindObjectOfType<UIStorePowerupHandler>();
	}

	protected void OnEnable()
	{
        // For example, a pack size of 5 shows "X5".
        _packSizeLabel.text = string.Format(PACK_SIZE, _packSize);
	}
}
