// The start: does the engine's part for the boot scene (one object holding GameManager with
// _keepManager set, SkinsHandler and GraphicsQuality), then runs frames until the game has
// activated the MainMenu scene. The game's log (Debug.Log) goes to standard output.
using System;
using UnityEngine;

static class Program
{
	const int MaxFrames = 600;

	static int Main(string[] args)
	{
		return Boot();
	}

	static int Boot()
	{
		Console.WriteLine("Data folder: " + Application.persistentDataPath);
		Console.WriteLine("ApplicationFirstRun (saved settings): " + DataManager.Instance.GameSettings.Get("ApplicationFirstRun", true));

		// Fields are set while the object is inactive, so Awake sees them as a loaded scene would.
		GameObject boot = new GameObject("GameManager");
		boot.SetActive(false);
		boot.AddComponent<GameManager>()._keepManager = true;
		SkinsHandler skins = boot.AddComponent<SkinsHandler>();
		skins._defaultSkinPrefab = Placeholder("DefaultSkin", boot);
		skins._metalSkinPrefab = Placeholder("MetalSkin", boot);
		skins._ninjaSkinPrefab = Placeholder("NinjaSkin", boot);
		skins._astronautPrefab = Placeholder("AstronautSkin", boot);
		skins._piratePrefab = Placeholder("PirateSkin", boot);
		skins._zombiePrefab = Placeholder("ZombieSkin", boot);
		skins._gangsterPrefab = Placeholder("GangsterSkin", boot);
		skins._santaPrefab = Placeholder("SantaSkin", boot);
		boot.AddComponent<GraphicsQuality>()._directionalLight = Placeholder("Directional Light", boot);
		boot.SetActive(true);

		if (!EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", MaxFrames))
		{
			Console.Error.WriteLine("MainMenu was not reached within " + MaxFrames + " frames.");
			return 1;
		}

		Console.WriteLine("MainMenu reached at frame " + Time.frameCount);
		return 0;
	}

	/// <summary>
	/// A blank stand-in for an asset the boot scene refers to, kept inactive under the boot object.
	/// </summary>
	static GameObject Placeholder(string name, GameObject boot)
	{
		GameObject placeholder = new GameObject(name);
		placeholder.transform.parent = boot.transform;
		placeholder.SetActive(false);
		return placeholder;
	}
}
