/*
 * Runs the store's skin page, a scrolling grid that works like the powerup page. When the centred
 * item changes, it becomes the only enabled item and its skin is previewed on the _phero and _madu
 * models. SelectSkin marks the centred skin as selected. In the MainMenu scene it applies and
 * saves the skin at once; elsewhere it asks first, and OnChangeSkinSelected then applies the skin,
 * saves, closes the store and reloads the current level. BuySkin and OnPurchaseConfirm work like
 * the powerup purchase but grant one skin item and advance three achievements.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStoreSkinHandler : MonoBehaviour
{
	public GameObject _grid;
	public GameObject _phero;
	public GameObject _madu;
	public SoundEffectManager _buyingSound;

	private List<StoreSkinItem> _items;
	private UICenterOnChild _centerOnChild;
	/// <summary>
	/// Shared by SelectSkin, BuySkin and their dialog callbacks; it holds the skin that was centred
	/// at the last press.
	/// </summary>
	private StoreSkinItem _skin;
	private StoreSkinItem _previousItem;

	public void SelectSkin()
	{
		_skin = _centerOnChild.centeredObject.GetComponent<StoreSkinItem>();

		foreach(StoreSkinItem item in _items)
		{
			item.HandleDeselect ();
		}

		_skin.HandleSelectClick ();

		// The items are deselected and the centred one is selected before this branch, whatever
		// the dialog's answer. Outside MainMenu, the skin is applied only through
		// OnChangeSkinSelected after the player answers Yes.
		if(Application.loadedLevelName == "MainMenu")
		{
			GameManager.Instance.SkinsHandler.ActivateSkin(_skin.Skin);
			DataManager.Instance.GameSettings.Set<int>("SelectedSkin", (int)_skin.Skin);
			DataManager.Instance.SaveAll();
		}
		else
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
			                                            "Changing  the  skin  requires  you  to  restart  the  level. Do  you  want  to  do  so?",
			                                            "Yes", "No", false, OnChangeSkinSelected, null);
		}
	}

	public void BuySkin()
	{
		_skin = _centerOnChild.centeredObject.GetComponent<StoreSkinItem>();
		
		// Uses the same price check as the powerup page: the balance must be at least SkinPrice.
		if(DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab) >= _skin.SkinPrice)
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
			                                            "Confirm purchase of " + _skin.SkinPrice + " scarabs.",
			                                            "Yes", "Cancel", false, OnPurchaseConfirm, null);
		}
		else
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
			                                            "You do not have enough scarabs to buy this item.",
			                                            "Ok", string.Empty, false, null, null);
		}
	}

	private void CheckMiddleItem()
	{
		if(_centerOnChild.centeredObject.GetComponent<StoreSkinItem>() == _previousItem)
		{return;}
		
		foreach(StoreSkinItem item in _items)
		{
			item.DisableItem ();
		}
		
		_centerOnChild.centeredObject.GetComponent<StoreSkinItem>().EnableItem();

		StoreSkinItem centeredItem = _centerOnChild.centeredObject.GetComponent<StoreSkinItem>();
		// Previews the centred skin on the _phero and _madu models without buying or selecting it.
		GameManager.Instance.SkinsHandler.ActivateSkin (_phero, _madu, centeredItem.Skin);
		
		_previousItem = _centerOnChild.centeredObject.GetComponent<StoreSkinItem>();
	}

	private void CheckErrors()
	{
		if (_phero == null) 
		{
			Debug.LogError(string.Format("Phero cannot be left null in gameObject: {0}.", gameObject.name));
		}

		if (_madu == null) 
		{
			Debug.LogError(string.Format("Madu cannot be left null in gameObject: {0}.", gameObject.name));
		}

		if (_grid == null) 
		{
			Debug.LogError(string.Format("Scrollview Grid cannot be left null in gameObject: {0}.", gameObject.name));
		}
	}
	
	protected void Awake()
	{
		// Items come from this object's children, while the centring component comes from _grid.
		_items = new List<StoreSkinItem>(GetComponentsInChildren<StoreSkinItem>());
		_centerOnChild = _grid.GetComponent<UICenterOnChild>();
		_previousItem = null;
	}

	protected void OnEnable()
	{
		CheckErrors ();
	}

	protected void Update()
	{
		CheckMiddleItem ();
	}

	private void OnPurchaseConfirm()
	{
		_buyingSound.Play ();

		DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, _skin.SkinPrice);
		// A skin is granted as one unit of its inventory item.
		DataManager.Instance.Inventory.SetItemGained(_skin.SkinInventoryItem, 1);
		DataManager.Instance.SaveAll ();

		var item = new HoneyTracks.Item((int)_skin.SkinInventoryItem + "", _skin.SkinInventoryItem.ToString(), "N/A");
		HoneyTracksManagerBase.Space("Android").TrackVirtualGoodsItemPurchase("Skin", item, (double)_skin.SkinPrice, "Scarabs", new HoneyTracks.GameCurrency(), 1, false);

		// Each purchase advances all three suit-up achievements.
		DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.SuitUp1, null);
		DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.SuitUp2, null);
		DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.SuitUp3, null);
		
		foreach(TotalScarabsUI scarab in FindObjectsOfType(typeof(TotalScarabsUI)))
		{
			scarab.UpdateScarabsCount();
		}

		_skin.HandleBuyClick();
	}

	private void OnChangeSkinSelected()
	{
		GameManager.Instance.PauseGame.Unpause ();
		GameManager.Instance.SkinsHandler.ActivateSkin(_skin.Skin);
		DataManager.Instance.GameSettings.Set<int>("SelectedSkin", (int)_skin.Skin);
		DataManager.Instance.SaveAll();
		// The store object is destroyed directly, so UIStoreHandler.Close, with its inventory save
		// and its _onStoreClose callback, does not run.
		Destroy(FindObjectOfType<UIStoreHandler>().gameObject);
		GameManager.Instance.LevelSequence.LoadLevel(GameManager.Instance.LevelSequence.CurrentLevel, false);
	}
}
