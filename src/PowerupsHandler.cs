/*
 * Starts the powerups the powerup bar asks for. A powerup already running on the player is refused;
 * otherwise one item is used from the inventory and the matching powerup is added to the player,
 * given the prefabs it needs from the fields here, and started.
 */
using UnityEngine;

public class PowerupsHandler : MonoBehaviour
{
	public GameObject _armourPrefab;
	public GameObject _hitEffectPrefab;
	public GameObject _doubleLengthEffectPrefab;
	public GameObject _featherFallEffectPrefab;
	public GameObject _floatingBandagePrefab;
	public Material _strongBandageMaterial;
	public GameObject _strongBandageEffectPrefab;
	public GameObject _bandageHitSfx;

	public int GetPowerupCount(InventoryDataManager.Items item)
	{
		return DataManager.Instance.Inventory.GetItemAmount(item);
	}

	/// <summary>
	/// Returns false when that powerup is already running, there is none left, or it is not a powerup.
	/// </summary>
	public bool StartPowerup(InventoryDataManager.Items item)
	{
		GameObject player = GameManager.Instance.Player;
		PowerupBase powerup;

		switch (item)
		{
		case InventoryDataManager.Items.Armour:
			if (player.GetComponent<ArmourPowerup>() != null || !UseItem(item)) return false;
			ArmourPowerup armour = player.AddComponent<ArmourPowerup>();
			armour._armourPrefab = _armourPrefab;
			armour._hitEffectPrefab = _hitEffectPrefab;
			powerup = armour;
			break;

		case InventoryDataManager.Items.DoubleLengthBandage:
			if (player.GetComponent<DoubleLengthBandagePowerup>() != null || !UseItem(item)) return false;
			DoubleLengthBandagePowerup doubleLength = player.AddComponent<DoubleLengthBandagePowerup>();
			doubleLength._doubleLengthEffectPrefab = _doubleLengthEffectPrefab;
			powerup = doubleLength;
			break;

		case InventoryDataManager.Items.FeatherFall:
			if (player.GetComponent<FeatherFallPowerup>() != null || !UseItem(item)) return false;
			FeatherFallPowerup featherFall = player.AddComponent<FeatherFallPowerup>();
			featherFall._featherFallEffectPrefab = _featherFallEffectPrefab;
			powerup = featherFall;
			break;

		case InventoryDataManager.Items.FloatingBalloon:
			if (player.GetComponent<FloatingBandagePowerup>() != null || !UseItem(item)) return false;
			FloatingBandagePowerup floating = player.AddComponent<FloatingBandagePowerup>();
			floating._floatingBandagePrefab = _floatingBandagePrefab;
			powerup = floating;
			break;

		case InventoryDataManager.Items.StrongBandage:
			if (player.GetComponent<StrongBandagePowerup>() != null || !UseItem(item)) return false;
			StrongBandagePowerup strong = player.AddComponent<StrongBandagePowerup>();
			strong._strongBandageMaterial = _strongBandageMaterial;
			strong._strongBandageEffectPrefab = _strongBandageEffectPrefab;
			strong._bandageHitSfx = _bandageHitSfx;
			powerup = strong;
			break;

		case InventoryDataManager.Items.StunBandage:
			if (player.GetComponent<StunBandagePowerup>() != null || !UseItem(item)) return false;
			powerup = player.AddComponent<StunBandagePowerup>();
			break;

		default:
			Debug.LogError(string.Format("{0} is not a powerup!", item));
			return false;
		}

		powerup.StartPowerup();
		return true;
	}

	private bool UseItem(InventoryDataManager.Items item)
	{
		return DataManager.Instance.Inventory.SetItemUsed(item, 1);
	}
}
