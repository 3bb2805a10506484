// The start: does the engine's part for the boot scene (one object holding GameManager with
// _keepManager set, SkinsHandler and GraphicsQuality), then runs frames until the game has
// activated the MainMenu scene. The game's log (Debug.Log) goes to standard output.
// `serve PORT` serves the HTTP handlers on 127.0.0.1 until stopped; `keepalive` runs
// KeepAliveExample, its requests sent through HTTP_PROXY (pointed at a local server when unset).
using System;
using System.Threading;
using HTTP.Server;
using UnityEngine;

static class Program
{
	const int MaxFrames = 600;

	static int Main(string[] args)
	{
		if (args.Length > 1 && args[0] == "serve")
		{
			HttpServer server = Serve(int.Parse(args[1]));
			Console.WriteLine("Serving / and /json on http://127.0.0.1:" + server.Port + "/ until stopped.");
			Thread.Sleep(Timeout.Infinite);
		}
		if (args.Length > 0 && args[0] == "keepalive")
		{
			return KeepAlive();
		}
		return Boot();
	}

	static HttpServer Serve(int port)
	{
		HttpServer server = new HttpServer(port);
		server.Register("/", new HelloWorldHandler());
		server.Register("/json", new AnotherHelloWorldHandler());
		server.Start();
		return server;
	}

	static int KeepAlive()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HTTP_PROXY")))
		{
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + Serve(0).Port);
		}
		Console.WriteLine("HTTP_PROXY: " + Environment.GetEnvironmentVariable("HTTP_PROXY"));
		new GameObject("KeepAlive").AddComponent<KeepAliveExample>();
		// Three requests one second apart: about four seconds of frames, each given real time to answer.
		for (int frame = 0; frame < 300; frame++)
		{
			EngineHost.RunFrames(1, 1f / 60f);
			Thread.Sleep(10);
		}
		return 0;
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
		// A skin prefab holds its skin script; the plain skins use PirateSkin, which adds no extras.
		skins._defaultSkinPrefab = Skin<PirateSkin>("DefaultSkin", boot);
		skins._metalSkinPrefab = Skin<PirateSkin>("MetalSkin", boot);
		skins._ninjaSkinPrefab = Skin<NinjaSkin>("NinjaSkin", boot);
		skins._astronautPrefab = Skin<PirateSkin>("AstronautSkin", boot);
		skins._piratePrefab = Skin<PirateSkin>("PirateSkin", boot);
		skins._zombiePrefab = Skin<ZombieSkin>("ZombieSkin", boot);
		skins._gangsterPrefab = Skin<PirateSkin>("GangsterSkin", boot);
		skins._santaPrefab = Skin<SantaSkin>("SantaSkin", boot);
		boot.AddComponent<GraphicsQuality>()._directionalLight = Placeholder("Directional Light", boot);
		// The MainMenu scene holds the player and Madu that the skin dresses.
		EngineHost.RegisterScene("MainMenu", () =>
		{
			new GameObject("Phero").tag = "Player";
			GameObject madu = new GameObject("Madu");
			madu.tag = "Madu";
			new GameObject("MaduBody").transform.parent = madu.transform;
		});
		boot.SetActive(true);

		if (!EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", MaxFrames))
		{
			Console.Error.WriteLine("MainMenu was not reached within " + MaxFrames + " frames.");
			return 1;
		}

		Console.WriteLine("MainMenu reached at frame " + Time.frameCount);
		return 0;
	}

	static GameObject Skin<T>(string name, GameObject boot) where T : SkinBase
	{
		GameObject prefab = Placeholder(name, boot);
		prefab.AddComponent<T>();
		return prefab;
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
