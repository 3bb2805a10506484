/*
 * Runs the store's powerup page, a scrolling grid that centres one item at a time. Each frame,
 * Update compares the centred item with the previous one; when it changes, every item is disabled
 * and the centred one is enabled. BuyPowerup stores the centred item in _powerup and shows a
 * confirm dialog only if the scarab balance covers its price. Confirming runs OnPurchaseConfirm,
 * which spends the scarabs, grants the pack, saves, records an analytics purchase and refreshes
 * the counters and the powerup bar. SetPowerup switches the preview animation to the sprites of a
 * given item.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStorePowerupHandler : MonoBehaviour
{
	public GameObject _grid;
	public SoundEffectManager _buyingSound;
	
	private List<StorePowerupItem> _items;
	private UICenterOnChild _centerOnChild;
	private UISpriteAnimation _spriteAnimation;
	private StorePowerupItem _previousItem;
	/// <summary>
	/// Set when the buy dialog opens and read when it is confirmed. The purchase is therefore for
	/// the item that was centred at the press, even if the grid has scrolled since.
	/// </summary>
	private StorePowerupItem _powerup;

	public void BuyPowerup()
	{
		_powerup = _centerOnChild.centeredObject.GetComponent<StorePowerupItem>();
		
		// For example, with 100 scarabs a 50-scarab item opens the confirm dialog, while a
		// 120-scarab item shows the not-enough message.
		if(DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab) >= _powerup.ItemPrice)
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
			                                            "Confirm purchase of " + _powerup.ItemPrice + " scarabs.",
			                                            "Yes", "Cancel", false, OnPurchaseConfirm, null);
		}
		else
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
			                                            "You do not have enough scarabs to buy this item.",
			                                            "Ok", string.Empty, false, null, null);
		}
	}
	
	private void OnPurchaseConfirm()
	{
		_buyingSound.Play ();
		// The price is spent first, then ItemPackSize units of the item are added.
		DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, _powerup.ItemPrice);
		DataManager.Instance.Inventory.SetItemGained(_powerup.Item, _powerup.ItemPackSize);
		DataManager.Instance.SaveAllLocal ();

		// The item id is the enum's integer value written as text.
		var inventoryItem = new HoneyTracks.Item((int)_powerup.Item + "", _powerup.Item.ToString (), "N/A");
		HoneyTracksManagerBase.Space("Android").TrackVirtualGoodsItemPurchase("PowerupsBought", inventoryItem, (double)_powerup.ItemPrice, "Scarabs", new HoneyTracks.GameCurrency(), _powerup.ItemPackSize, false);

		foreach(TotalScarabsUI scarab in FindObjectsOfType(typeof(TotalScarabsUI)))
		{
			scarab.UpdateScarabsCount();
		}

		foreach(TotalElixirUI elixir in FindObjectsOfType(typeof(TotalElixirUI)))
		{
			elixir.UpdateElixirCount();
		}

		GameManager.Instance.UIContoller.RefreshPowerupBarUI();
		_powerup.HandleBuyClick();
	}

	public void SetPowerup(InventoryDataManager.Items item)
	{
		string powerupName = ConvertItemToPowerup(item);
		_spriteAnimation.namePrefix = powerupName;
		_spriteAnimation.ResetToBeginning();
	}

	/// <summary>
	/// Maps an item to its sprite name prefix; None, MaduFly and any item not listed return an
	/// empty string.
	/// </summary>
	private string ConvertItemToPowerup(InventoryDataManager.Items item)
	{
		switch(item)
		{
			case InventoryDataManager.Items.None:
				break;

			case InventoryDataManager.Items.DoubleLengthBandage:
				return "double_00";

			case InventoryDataManager.Items.FeatherFall:
				return "feather_00";

			case InventoryDataManager.Items.StunBandage:
				return "stun_00";

			case InventoryDataManager.Items.StrongBandage:
				return "powerbandage_00";

			case InventoryDataManager.Items.MaduFly:
				return string.Empty;

			case InventoryDataManager.Items.FloatingBalloon:
				return "balloon_00";

			case InventoryDataManager.Items.Armour:
				return "armour_00";

			case InventoryDataManager.Items.ElixirOfLife:
				return "elixir_00";
		}

		return string.Empty;
	}

	private void CheckMiddleItem()
	{
		// Skips all work while the same item stays centred. _previousItem starts null, so the
		// first centred item is always enabled.
		if(_centerOnChild.centeredObject.GetComponent<StorePowerupItem>() == _previousItem)
		{return;}

		foreach(StorePowerupItem item in _items)
		{
			item.DisableItem ();
		}

		_centerOnChild.centeredObject.GetComponent<StorePowerupItem>().EnableItem();

		_previousItem = _centerOnChild.centeredObject.GetComponent<StorePowerupItem>();
	}
	
	protected void Awake()
	{
		// This call omits the include-inactive flag, so items that are inactive at Awake are left
		// out of the list.
		_items = new List<StorePowerupItem>(_grid.GetComponentsInChildren<StorePowerupItem>());
		_centerOnChild = _grid.GetComponent<UICenterOnChild>();
		_spriteAnimation = GetComponentInChildren<UISpriteAnimation> ();
		_previousItem = null;
	}
	
	protected void Update()
	{
		CheckMiddleItem ();
	}
}
