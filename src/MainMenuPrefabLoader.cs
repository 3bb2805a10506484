/*
 * Spawns the main-menu backdrop for the furthest unlocked world, checking from `SnowyCity` down to
 * `RockyCaves` and falling back to `Temple`. `Awake` spawns the first one. `UpdateMenu` destroys
 * the current backdrop and picks again, so unlocks made while the menu is open show up. Only the
 * latest spawned instance is tracked.
 */
using UnityEngine;

public class MainMenuPrefabLoader : MonoBehaviour
{
	
	public GameObject _temple;
	public GameObject _rockyCave;
	public GameObject _UnderwaterCave;
	public GameObject _cityOfTheDead;
	public GameObject _iceCaves;
	public GameObject _snowCity;
	
	private Object _instantiatedPrefab;
	
	public void UpdateMenu()
	{
		// Removing the old backdrop first keeps a single instance in the scene.
		Destroy(_instantiatedPrefab);
		
		// Order decides: with `WaterCaves` and `RockyCaves` unlocked but no later world, the
		// underwater cave is used.
		if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.SnowyCity))
		{
			_instantiatedPrefab = Instantiate(_snowCity);
		}
		else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.IceCaves))
		{
			_instantiatedPrefab = Instantiate(_iceCaves);
		}
		else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.CityOfTheDead))
		{
			_instantiatedPrefab = Instantiate(_cityOfTheDead);
		}
		else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.WaterCaves))
		{
			_instantiatedPrefab = Instantiate(_UnderwaterCave);
		}
		else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.RockyCaves))
		{
			_instantiatedPrefab = Instantiate(_rockyCave);
		}
		else
		{
			_instantiatedPrefab = Instantiate(_temple);
		}
	}
	
	void Awake()
	{
		if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.SnowyCity))
		{
			_instantiatedPrefab = Instantiate(_snowCity);
		}
		else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.IceCaves))
		{
			_instantiatedPrefab = Instantiate(_iceCaves);
		}
		else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.CityOfTheDead))
		{
			_instantiatedPrefab = Instantiate(_cityOfTheDead);
		}
		else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.WaterCaves))
		{
			_instantiatedPrefab = Instantiate(_UnderwaterCave);
		}
		else if(DataManager.Instance.Worlds.IsWorldUnlocked(LevelSequence.Worlds.RockyCaves))
		{
			_instantiatedPrefab = Instantiate(_rockyCave);
		}
		else
		{
			_instantiatedPrefab = Instantiate(_temple);
		}
	}
}
