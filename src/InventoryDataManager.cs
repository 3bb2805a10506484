/*
 * How many of each item the player owns: scarabs, the elixir of life, powerups, skins and the 3D
 * print prizes. Kept in a local file and a cloud slot. The local file is the latest word on this
 * device, so the cloud copy is read only where there is no file yet (a new device), and restores the
 * counts from it.
 */
using System;
using System.Collections.Generic;

public class InventoryDataManager
{
	private const string INVENTORY_FILE_NAME = "INVENTORY.settings";

	/// <summary>
	/// The order is kept: prefabs store these values as numbers, and analytics sends them as ids.
	/// </summary>
	public enum Items
	{
		None,
		Scarab,
		ElixirOfLife,
		// Powerups
		DoubleLengthBandage,
		FeatherFall,
		StunBandage,
		StrongBandage,
		MaduFly,
		FloatingBalloon,
		Armour,
		// Skins, one per SkinsHandler.AvailableSkins
		DefaultSkin,
		MetalSkin,
		NinjaSkin,
		AstronautSkin,
		PirateSkin,
		ZombieSkin,
		GangsterSkin,
		SantaSkin,
		// 3D print prizes
		SnakeSTL,
		CobraBossSTL,
		BungeeMummySTL,
		ChameleonBossSTL,
		PyramidSTL,
		PheroCoinSTL,
		MaduCoinSTL
	}

	private LocalDataHandler _localHandler;
	private GoogleGameServicesDataHandler _googleHandler;
	private Dictionary<Items, int> _items;
	private Action _onLoadSuccess;
	private Action _onLoadFailed;

	public InventoryDataManager()
	{
		_localHandler = new LocalDataHandler(INVENTORY_FILE_NAME);
		_googleHandler = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.Inventory);
		_items = new Dictionary<Items, int>();
	}

	#region Public Methods
	public int GetItemAmount(Items item)
	{
		int amount;
		_items.TryGetValue(item, out amount);
		return amount;
	}

	public void SetItemGained(Items item, int amount)
	{
		_items[item] = GetItemAmount(item) + amount;
	}

	/// <summary>
	/// Takes nothing and returns false when there are fewer than amount.
	/// </summary>
	public bool SetItemUsed(Items item, int amount)
	{
		if (GetItemAmount(item) < amount)
			return false;

		_items[item] = GetItemAmount(item) - amount;
		return true;
	}

	/// <summary>
	/// LocalOnly rereads the file and succeeds at once; CloudOnly replaces the counts with the cloud
	/// slot's; Both reads the file, or the cloud slot when there is no file. Only the cloud load can
	/// fail, and then the counts are left as they were.
	/// </summary>
	public void Load(DataProcessType loadType, Action onSuccess, Action onFailed)
	{
		if (loadType != DataProcessType.CloudOnly)
		{
			Dictionary<Items, int> localItems = _localHandler.LoadFile<Dictionary<Items, int>>();

			if (localItems != null || loadType == DataProcessType.LocalOnly)
			{
				_items = localItems ?? new Dictionary<Items, int>();

				if (onSuccess != null)
					onSuccess();
				return;
			}
		}

		_onLoadSuccess = onSuccess;
		_onLoadFailed = onFailed;
		_googleHandler.LoadSlot(OnCloudLoadSuccess, OnCloudLoadFailed);
	}

	public void Save(DataProcessType saveType)
	{
		if (saveType != DataProcessType.CloudOnly)
			_localHandler.SaveFile(_items);

		if (saveType != DataProcessType.LocalOnly)
			_googleHandler.SaveSlot(JsonFx.Json.JsonWriter.Serialize(_items));
	}
	#endregion

	#region Callbacks
	private void OnCloudLoadSuccess(string jsonData)
	{
		_items = new JsonFx.Json.JsonReader(jsonData).Deserialize<Dictionary<Items, int>>();

		Save(DataProcessType.LocalOnly);

		if (_onLoadSuccess != null)
			_onLoadSuccess();
	}

	private void OnCloudLoadFailed(string error)
	{
		UnityEngine.Debug.Log(string.Format("Inventory failed to load from the cloud: {0}", error));

		if (_onLoadFailed != null)
			_onLoadFailed();
	}
	#endregion
}
