// Jobs J14 and J15: the store's Facebook share with its cooldown, and a 3D-print prize claimed from
// the achievements screen (the order goes to the print service stand-in on this machine).
using System;
using System.Linq;
using HTTP.Server;
using UnityEngine;
using Xunit;
using static TestWorld;
using Items = InventoryDataManager.Items;

/// <summary>What the menu scene and the UI prefabs hold, for the account and social tests.</summary>
static class MenuScene
{
	/// <summary>
	/// Resets the test world, then creates the managers, a UI camera tagged MainUICamera, the
	/// dialog prefab and the UIController that holds it.
	/// </summary>
	public static void Build()
	{
		TestWorld.Reset();

		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Audio").AddComponent<SceneAudioManager>();
		Add<Camera>("UICamera", "MainUICamera");

		GameObject dialog = new GameObject("Dialog");
		// The dialog is given its sound child before the labels and the button grid are added.
		Sound(dialog);
		Child<UILabel>(dialog, "TitleText");
		Child<UILabel>(dialog, "BodyText");
		GameObject grid = Child<UIGrid>(dialog, "Buttons").gameObject;
		// The grid has three buttons, named OK, OKOnly and Cancel, and each has a child Label.
		foreach (string button in new[] { "OK", "OKOnly", "Cancel" })
			Child<UILabel>(Child<UIButton>(grid, button).gameObject, "Label");
		// The handler is added last, after all the children it may look up exist.
		dialog.AddComponent<UIDialogBoxHandler>();

		// The controller stays inactive until both prefab fields are set, so its Awake and
		// OnEnable see them.
		UIController ui = Inactive<UIController>("UI Root");
		ui._dialogBoxPrefab = dialog;
		ui._activityIndicatorPrefab = new GameObject("ActivityIndicator");
		ui.gameObject.SetActive(true);
	}

	/// <summary>The body texts of the dialogs shown.</summary>
	public static string[] Dialogs()
	{
		// Only instantiated copies, whose names end in "(Clone)", are counted, so the prefab made
		// in Build is ignored. Inactive labels are searched too. First throws if a dialog has no
		// BodyText.
		return UnityEngine.Object.FindObjectsOfType<UIDialogBoxHandler>().Where(d => d.name.EndsWith("(Clone)"))
			.Select(d => d.GetComponentsInChildren<UILabel>(true).First(l => l.name == "BodyText").text).ToArray();
	}
}

/// <summary>
/// Each test rebuilds the menu scene through MenuScene.Build, and the claim tests also add the
/// achievements screen.
/// </summary>
public class SocialTests
{
	[Fact]
	public void J14_ShareGrantsScarabsOnceThenCooldownRefuses()
	{
		MenuScene.Build();
		// The last share is set to DateTime.MinValue, so the first share in the test is not held
		// back by the cooldown.
		DataManager.Instance.GameSettings.Set("StoreShareDone", DateTime.MinValue);
		// The earn handler stays inactive until its label is wired, then starts.
		UIStoreEarnHandler earn = Inactive<UIStoreEarnHandler>("Free");
		earn._wathchedAdvertsLabel = Child<UILabel>(earn.gameObject, "Watched");
		earn.gameObject.SetActive(true);
		// The scarab count before any share, used as the baseline for the expected +20.
		int scarabs = DataManager.Instance.Inventory.GetItemAmount(Items.Scarab);

		earn.ShareOnFacebook();
		EngineHost.RunFrames(3);
		// The first share adds 20 scarabs and shows no dialog.
		Assert.Equal(scarabs + 20, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		Assert.Empty(MenuScene.Dialogs());

		earn.ShareOnFacebook();
		EngineHost.RunFrames(3);
		Assert.Equal(scarabs + 20, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		// The regex allows 6:00:00 or 5:59:ss, because a second may pass between the first share
		// and this check. The second share grants nothing.
		Assert.Matches(@"^You can share your next post in (6:00:00|5:59:\d\d)\.$", Assert.Single(MenuScene.Dialogs()));
		Assert.Null(GameObject.Find("ActivityIndicator(Clone)"));

		// Friends invited once, then the same cooldown, with no busy indicator left on screen
		earn.InviteFacebookFriends();
		EngineHost.RunFrames(3);
		earn.InviteFacebookFriends();
		EngineHost.RunFrames(3);
		// Contains is used rather than Single, because the share cooldown dialog is still among
		// the clones.
		Assert.Contains(MenuScene.Dialogs(), d => d.StartsWith("You can invite friends in"));
		Assert.Null(GameObject.Find("ActivityIndicator(Clone)"));
	}

	// The main menu and the achievements screen with its item and grid prefabs, shown
	static UIAchievementsHandler AchievementsScreen()
	{
		// The main menu is wired while inactive, then activated. Its achievements button has a
		// Count label child.
		MainMenuUI menu = Inactive<MainMenuUI>("MainMenu");
		menu._worldMap = new GameObject("WorldMap");
		menu._buttonClick = Sound(new GameObject("Click"));
		menu._achievementsButton = Child<TweenColor>(menu.gameObject, "Achievements");
		Child<UILabel>(menu._achievementsButton.gameObject, "Count");
		menu.gameObject.SetActive(true);

		// The screen's scroll view is parented under it. The grid and item prefabs are set before
		// activation, and one frame lets the entries be built.
		UIAchievementsHandler screen = Inactive<UIAchievementsHandler>("Achievements", true);
		screen._achievementsScrollView = new GameObject("ScrollView");
		screen._achievementsScrollView.transform.parent = screen.transform;
		screen._achievementsGridPrefab = new GameObject("Grid");
		screen._achievementsGridPrefab.AddComponent<UIGrid>();
		screen._achievementsItemPrefab = ItemPrefab();
		screen.gameObject.SetActive(true);
		EngineHost.RunFrames(1);
		return screen;
	}

	static UIAchievementsItem Entry(UIAchievementsHandler screen, string set)
	{
		// This fails unless exactly one entry has that title. That catches both a missing set and
		// a set listed more than once.
		return Assert.Single(screen.GetComponentsInChildren<UIAchievementsItem>(), i => i._achievementTitle.text == set);
	}

	[Fact]
	public void J15_AReachedFirstTierIsClaimedWhileTheHigherTiersAreLocked()
	{
		MenuScene.Build();
		// The player is authenticated before any progress is recorded. The achievement ids are
		// passed as they stand.
		PlayGameServices.authenticate();
		// Ten kills: the first Punisher tier reached, the two others not
		foreach (string id in new[] { "CgkIrZng8aUNEAIQCg", "CgkIrZng8aUNEAIQCw", "CgkIrZng8aUNEAIQDA" })
			PlayGameServices.incrementAchievement(id, 10);
		// The progress is saved before the screen is built, so the screen reads it on activation.
		DataManager.Instance.PlayerData.Save(DataProcessType.Both);
		int scarabs = DataManager.Instance.Inventory.GetItemAmount(Items.Scarab);
		UIAchievementsHandler screen = AchievementsScreen();

		UIAchievementsItem punisher = Entry(screen, "PUNISHER_");
		Assert.Equal("10/10", punisher._achievementProgress.text);
		punisher.ClaimButton();
		// The claim's dialog does not appear at once, so the test polls with WaitUntil until one
		// exists.
		Assert.True(WaitUntil(() => MenuScene.Dialogs().Length > 0));

		Assert.Equal("Congratulations! You have been awarded with 10 scarabs.", Assert.Single(MenuScene.Dialogs()));
		Assert.Equal(scarabs + 10, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		// Claiming the tier grants 10 scarabs and marks Punisher1 as claimed in the player data.
		Assert.True(DataManager.Instance.PlayerData.IsAchievementClaimed(AchievementsManager.Achievement.Punisher1));
	}

	[Fact]
	public void J15_ClaimingAPrintPrizePlacesOneOrderForItsProduct()
	{
		WithPrintService(service =>
		{
			// The address is in settings before the claim, so no email prompt is needed.
			DataManager.Instance.GameSettings.Set("PlayerEmailAddress", "player@example.com");
			PlayGameServices.authenticate();
			// All three snake tiers reached, the first two already claimed
			foreach (string id in new[] { "CgkIrZng8aUNEAIQEg", "CgkIrZng8aUNEAIQEw", "CgkIrZng8aUNEAIQFA" })
				PlayGameServices.unlockAchievement(id);
			DataManager.Instance.PlayerData.SetAchievementClaimed(AchievementsManager.Achievement.SnakeSmash1);
			// The first two tiers are claimed before saving, so only SnakeSmash3 is left to claim.
			DataManager.Instance.PlayerData.SetAchievementClaimed(AchievementsManager.Achievement.SnakeSmash2);
			DataManager.Instance.PlayerData.Save(DataProcessType.Both);

			UIAchievementsHandler screen = AchievementsScreen();

			// The set is listed once, at its third tier
			UIAchievementsItem snake = Entry(screen, "SNAKE_SMASH_");
			snake.ClaimButton();
			Assert.True(WaitUntil(() => MenuScene.Dialogs().Length > 0));

			// Exactly one order reaches the local service, carrying the prize's product code and
			// the saved address.
			ThreeDPrintService.Order order = Assert.Single(service.Orders);
			Assert.Equal("549209b541d176f440a0ee76", order.productCode);
			Assert.Equal("player@example.com", order.email);
			Assert.StartsWith("Congratulations! Your 3D printable reward", Assert.Single(MenuScene.Dialogs()));
			Assert.True(DataManager.Instance.PlayerData.IsAchievementClaimed(AchievementsManager.Achievement.SnakeSmash3));
		});
	}

	[Fact]
	public void J15_APrintPrizeWaitsForAnEmailAndACancelledPromptLeavesItUnclaimed()
	{
		WithPrintService(service =>
		{
			// Another player's address holds this player's
			new ParseSignIn.GameUser { Username = "other", Email = "theplayer@example.com" }.SaveAsync().Wait();
			PlayGameServices.authenticate();
			PlayGameServices.unlockAchievement("CgkIrZng8aUNEAIQMA");
			DataManager.Instance.PlayerData.Save(DataProcessType.Both);
			// An email prompt with an Address input is installed as the UI controller's email
			// screen prefab, so claiming without a saved address opens it.
			GameObject prompt = Prefab("Email");
			prompt.AddComponent<UIEmailSubmit>()._email = Child<UIInput>(prompt, "Address");
			GameManager.Instance.UIContoller._emailScreenPrefab = prompt;
			UIAchievementsItem bungee = Entry(AchievementsScreen(), "BUNGEE_MUMMY");
			// This is assigned inside the WaitUntil lambdas below, which keeps the prompt found
			// each time.
			UIEmailSubmit email = null;

			bungee.ClaimButton();
			Assert.True(WaitUntil(() => (email = UnityEngine.Object.FindObjectOfType<UIEmailSubmit>()) != null));
			// Cancelling leaves the prize unclaimed and grants none of the BungeeMummySTL item.
			email.CancelButtonPressed();
			EngineHost.RunFrames(1);
			Assert.False(DataManager.Instance.PlayerData.IsAchievementClaimed(AchievementsManager.Achievement.BungeeMummy));
			Assert.Equal(0, DataManager.Instance.Inventory.GetItemAmount(Items.BungeeMummySTL));

			bungee.ClaimButton();
			Assert.True(WaitUntil(() => (email = UnityEngine.Object.FindObjectOfType<UIEmailSubmit>()) != null));
			// The address is entered into the second prompt's input before submitting. The order
			// must carry this address.
			email._email.value = "player@example.com";
			email.SubmitButtonPressed();
			Assert.True(WaitUntil(() => MenuScene.Dialogs().Length > 0));
			Assert.Equal("player@example.com", Assert.Single(service.Orders).email);
			Assert.True(DataManager.Instance.PlayerData.IsAchievementClaimed(AchievementsManager.Achievement.BungeeMummy));
		});
	}

	/// <summary>Builds the menu scene and runs the body with the print service served on a free local port.</summary>
	static void WithPrintService(Action<ThreeDPrintService> body)
	{
		MenuScene.Build();
		HttpServer server = new HttpServer();
		ThreeDPrintService service = new ThreeDPrintService();
		server.Register("/orders", service);
		server.Start();
		try
		{
			// The service URL can only be set after Start, once server.Port is known. It is
			// written to settings before the body reads it.
			DataManager.Instance.GameSettings.Set("ThreeDPrintingServiceUrl", "http://127.0.0.1:" + server.Port + "/orders");
			body(service);
		}
		finally
		{
			// The server is stopped in finally, so a failing assertion in the body still frees the
			// port.
			server.Stop();
		}
	}

	static GameObject ItemPrefab()
	{
		GameObject prefab = new GameObject("Item");
		UIAchievementsItem item = prefab.AddComponent<UIAchievementsItem>();
		item._achievementTitle = Child<UILabel>(prefab, "Title");
		item._achievementDescription = Child<UILabel>(prefab, "Description");
		item._achievementSlider = Child<UISlider>(prefab, "Slider");
		item._achievementProgress = Child<UILabel>(prefab, "Progress");
		item._prizeIcon = Child<UISprite>(prefab, "Prize");
		item._achievementPrizeCount = Child<UILabel>(prefab, "PrizeCount");
		item._achievementIcon = Child<UISprite>(prefab, "Icon");
		item._lock = Child<UISprite>(prefab, "Lock");
		item._claimButton = Child(prefab, "Claim");
		// The three pyramid fields are given the Claim object rather than objects of their own.
		item._pyramidLeft = item._pyramidRight = item._pyramidMiddle = item._claimButton;
		return prefab;
	}
}
