// Jobs J14 and J15: the store's Facebook share with its cooldown, and a 3D-print prize claimed from
// the achievements screen (the order goes to the print service stand-in on this machine).
using System;
using System.Linq;
using System.Threading;
using HTTP.Server;
using UnityEngine;
using Xunit;
using Items = InventoryDataManager.Items;

/// <summary>What the menu scene and the UI prefabs hold, for the account and social tests.</summary>
static class MenuScene
{
	public static void Build()
	{
		TestWorld.Reset();

		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Audio").AddComponent<SceneAudioManager>();
		new GameObject("UICamera") { tag = "MainUICamera" }.AddComponent<Camera>();

		GameObject dialog = new GameObject("Dialog");
		Sound(dialog);
		Child<UILabel>(dialog, "TitleText");
		Child<UILabel>(dialog, "BodyText");
		GameObject grid = Child<UIGrid>(dialog, "Buttons").gameObject;
		foreach (string button in new[] { "OK", "OKOnly", "Cancel" })
			Child<UILabel>(Child<UIButton>(grid, button).gameObject, "Label");
		dialog.AddComponent<UIDialogBoxHandler>();

		UIController ui = Inactive<UIController>("UI Root");
		ui._dialogBoxPrefab = dialog;
		ui._activityIndicatorPrefab = new GameObject("ActivityIndicator");
		ui.gameObject.SetActive(true);
	}

	/// <summary>A component on a new inactive object, to be wired before it wakes; withSound puts a
	/// click sound before it, as the UI prefabs do.</summary>
	public static T Inactive<T>(string name, bool withSound = false) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (withSound)
			Sound(go);
		return go.AddComponent<T>();
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	public static SoundEffectManager Sound(GameObject go)
	{
		go.AddComponent<AudioSource>().clip = new AudioClip("click", 0.1f);
		return go.AddComponent<SoundEffectManager>();
	}

	/// <summary>Runs frames until condition holds, giving worker threads (Parse tasks, HTTP) real time
	/// between frames; false after about ten seconds.</summary>
	public static bool WaitUntil(Func<bool> condition)
	{
		return EngineHost.RunUntil(() =>
		{
			if (condition()) return true;
			Thread.Sleep(5);
			return false;
		}, 2000);
	}

	/// <summary>The body texts of the dialogs shown.</summary>
	public static string[] Dialogs()
	{
		return UnityEngine.Object.FindObjectsOfType<UIDialogBoxHandler>().Where(d => d.name.EndsWith("(Clone)"))
			.Select(d => d.GetComponentsInChildren<UILabel>(true).First(l => l.name == "BodyText").text).ToArray();
	}
}

public class SocialTests
{
	[Fact]
	public void J14_ShareGrantsScarabsOnceThenCooldownRefuses()
	{
		MenuScene.Build();
		DataManager.Instance.GameSettings.Set("StoreShareDone", DateTime.MinValue);
		UIStoreEarnHandler earn = MenuScene.Inactive<UIStoreEarnHandler>("Free");
		earn._wathchedAdvertsLabel = MenuScene.Child<UILabel>(earn.gameObject, "Watched");
		earn.gameObject.SetActive(true);
		int scarabs = DataManager.Instance.Inventory.GetItemAmount(Items.Scarab);

		earn.ShareOnFacebook();
		EngineHost.RunFrames(3);
		Assert.Equal(scarabs + 20, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		Assert.Empty(MenuScene.Dialogs());

		earn.ShareOnFacebook();
		EngineHost.RunFrames(3);
		Assert.Equal(scarabs + 20, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		Assert.Matches(@"^You can share your next post in (6:00:00|5:59:\d\d)\.$", Assert.Single(MenuScene.Dialogs()));
	}

	[Fact]
	public void J15_ClaimingAPrintPrizePlacesOneOrderForItsProduct()
	{
		MenuScene.Build();
		HttpServer server = new HttpServer();
		ThreeDPrintService service = new ThreeDPrintService();
		server.Register("/orders", service);
		server.Start();
		try
		{
			DataManager.Instance.GameSettings.Set("ThreeDPrintingServiceUrl", "http://127.0.0.1:" + server.Port + "/orders");
			DataManager.Instance.GameSettings.Set("PlayerEmailAddress", "player@example.com");
			PlayGameServices.authenticate();
			// All three snake tiers reached, the first two already claimed
			foreach (string id in new[] { "CgkIrZng8aUNEAIQEg", "CgkIrZng8aUNEAIQEw", "CgkIrZng8aUNEAIQFA" })
				PlayGameServices.unlockAchievement(id);
			DataManager.Instance.PlayerData.SetAchievementClaimed(AchievementsManager.Achievement.SnakeSmash1);
			DataManager.Instance.PlayerData.SetAchievementClaimed(AchievementsManager.Achievement.SnakeSmash2);
			DataManager.Instance.PlayerData.Save(DataProcessType.Both);

			// The main menu and the achievements screen with its item and grid prefabs
			MainMenuUI menu = MenuScene.Inactive<MainMenuUI>("MainMenu");
			menu._worldMap = new GameObject("WorldMap");
			menu._buttonClick = MenuScene.Sound(new GameObject("Click"));
			menu._achievementsButton = MenuScene.Child<TweenColor>(menu.gameObject, "Achievements");
			MenuScene.Child<UILabel>(menu._achievementsButton.gameObject, "Count");
			menu.gameObject.SetActive(true);

			UIAchievementsHandler screen = MenuScene.Inactive<UIAchievementsHandler>("Achievements", true);
			screen._achievementsScrollView = new GameObject("ScrollView");
			screen._achievementsScrollView.transform.parent = screen.transform;
			screen._achievementsGridPrefab = new GameObject("Grid");
			screen._achievementsGridPrefab.AddComponent<UIGrid>();
			screen._achievementsItemPrefab = ItemPrefab();
			screen.gameObject.SetActive(true);
			EngineHost.RunFrames(1);

			// The set is listed once, at its third tier
			UIAchievementsItem snake = Assert.Single(screen.GetComponentsInChildren<UIAchievementsItem>(), i => i._achievementTitle.text == "SNAKE_SMASH_");
			snake.ClaimButton();
			Assert.True(MenuScene.WaitUntil(() => MenuScene.Dialogs().Length > 0));

			ThreeDPrintService.Order order = Assert.Single(service.Orders);
			Assert.Equal("549209b541d176f440a0ee76", order.productCode);
			Assert.Equal("player@example.com", order.email);
			Assert.StartsWith("Congratulations! Your 3D printable reward", Assert.Single(MenuScene.Dialogs()));
			Assert.True(DataManager.Instance.PlayerData.IsAchievementClaimed(AchievementsManager.Achievement.SnakeSmash3));
		}
		finally
		{
			server.Stop();
		}
	}

	static GameObject ItemPrefab()
	{
		GameObject prefab = new GameObject("Item");
		UIAchievementsItem item = prefab.AddComponent<UIAchievementsItem>();
		item._achievementTitle = MenuScene.Child<UILabel>(prefab, "Title");
		item._achievementDescription = MenuScene.Child<UILabel>(prefab, "Description");
		item._achievementSlider = MenuScene.Child<UISlider>(prefab, "Slider");
		item._achievementProgress = MenuScene.Child<UILabel>(prefab, "Progress");
		item._prizeIcon = MenuScene.Child<UISprite>(prefab, "Prize");
		item._achievementPrizeCount = MenuScene.Child<UILabel>(prefab, "PrizeCount");
		item._achievementIcon = MenuScene.Child<UISprite>(prefab, "Icon");
		item._lock = MenuScene.Child<UISprite>(prefab, "Lock");
		item._claimButton = new GameObject("Claim");
		item._claimButton.transform.parent = prefab.transform;
		item._pyramidLeft = item._pyramidRight = item._pyramidMiddle = item._claimButton;
		return prefab;
	}
}
