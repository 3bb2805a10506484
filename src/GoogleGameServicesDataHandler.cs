/*
 * Reads and writes one cloud save slot of Google Play Game Services. A load reports exactly once:
 * the slot's text, or an error when the player is not signed in, when the load fails or when the
 * slot is empty. A save while signed out does nothing.
 */
using System;

public class GoogleGameServicesDataHandler
{
	/// <summary>
	/// One cloud key per cloud-saved store; the value is the key number.
	/// </summary>
	public enum Slots
	{
		WorldSettings,
		PlayerData,
		Inventory
	}

	private Slots _slot;
	private Action<string> _onLoadSuccess;
	private Action<string> _onLoadFailed;

	/// <summary>
	/// True when the last load found the slot empty, as it is before its first save.
	/// </summary>
	public bool IsSlotEmpty { get; private set; }

	public GoogleGameServicesDataHandler(Slots slot)
	{
		_slot = slot;
	}

	public void LoadSlot(Action<string> onSuccess, Action<string> onFailed)
	{
		EndLoad();
		IsSlotEmpty = false;

		if (!PlayGameServices.isSignedIn())
		{
			if (onFailed != null)
				onFailed("Not signed in to Google Play Game Services");
			return;
		}

		_onLoadSuccess = onSuccess;
		_onLoadFailed = onFailed;
		GPGManager.loadCloudDataForKeySucceededEvent += OnLoadSucceeded;
		GPGManager.loadCloudDataForKeyFailedEvent += OnLoadFailed;

		PlayGameServices.loadCloudDataForKey((int)_slot, true);
	}

	public void SaveSlot(string data)
	{
		if (!PlayGameServices.isSignedIn())
			return;

		PlayGameServices.setStateData(data, (int)_slot);
		PlayGameServices.updateCloudDataForKey((int)_slot);
	}

	#region Callbacks

	private void OnLoadSucceeded(int key, string data)
	{
		if (key != (int)_slot)
			return;

		if (string.IsNullOrEmpty(data))
		{
			IsSlotEmpty = true;
			OnLoadFailed(string.Format("Cloud slot {0} is empty", _slot));
			return;
		}

		Action<string> onSuccess = _onLoadSuccess;
		EndLoad();

		if (onSuccess != null)
			onSuccess(data);
	}

	private void OnLoadFailed(string error)
	{
		Action<string> onFailed = _onLoadFailed;
		EndLoad();

		if (onFailed != null)
			onFailed(error);
	}

	/// <summary>
	/// Stops listening, so the next result is not taken for this load.
	/// </summary>
	private void EndLoad()
	{
		GPGManager.loadCloudDataForKeySucceededEvent -= OnLoadSucceeded;
		GPGManager.loadCloudDataForKeyFailedEvent -= OnLoadFailed;
		_onLoadSuccess = null;
		_onLoadFailed = null;
	}

	#endregion
}
