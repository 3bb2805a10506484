// Jobs J11-J13, J16, J19, J35-J37: the store (powerups, skins, bundles), achievements awarded in play,
// the sign-up screen, skins applied on scene load, the advert chains and billing.
using System;
using System.Collections.Generic;
using System.Reflection;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static TestWorld;
using Items = InventoryDataManager.Items;
using Achievement = AchievementsManager.Achievement;
using Bundle = BillingManager.PurchasableItems;

/// <summary>
/// Most tests start with TestWorld.Reset and BuildUI. J12 and J35 load scenes through
/// EngineHost.RegisterScene and Application.LoadLevel.
/// </summary>
public class StoreTests
{
	#region Scene building
	// The menu scene's managers: GameManager (with SkinsHandler), audio, the UI camera and the
	// UIController holding the dialog and activity prefabs.
	static UIController BuildUI()
	{
		// SkinsHandler sits on the same object as GameManager. Skins() reaches it through
		// GameManager.Instance.SkinsHandler.
		GameObject gm = new GameObject("GameManager");
		gm.AddComponent<GameManager>();
		gm.AddComponent<SkinsHandler>();
		Add<AudioSource>("Audio").gameObject.AddComponent<SceneAudioManager>();
		// The UI camera is created with the MainUICamera tag.
		Add<Camera>("UICamera", "MainUICamera");

		// The prefabs are kept, as the scene is built again when it loads.
		Prefabs = Inactive("Prefabs");
		// DontDestroyOnLoad keeps the Prefabs holder across Application.LoadLevel. J12 loads a
		// scene whose builder calls BuildUI again.
		UnityEngine.Object.DontDestroyOnLoad(Prefabs);
		GameObject dialog = DialogPrefab();

		GameObject uiGo = new GameObject("UI");
		// The UI object is inactive while its prefab fields are set, and is activated once they
		// are all in place.
		uiGo.SetActive(false);
		UIController ui = uiGo.AddComponent<UIController>();
		ui._dialogBoxPrefab = dialog;
		// The settings, message and activity indicator prefabs are all the same "Activity" prefab.
		ui._settingsPrefab = ui._messagePrefab = ui._activityIndicatorPrefab = Prefab("Activity");
		uiGo.SetActive(true);
		return ui;
	}

	// The store prefab with its tabs; the panels are added by each test.
	static GameObject StorePrefab(UIController ui)
	{
		GameObject store = Prefab("Store");
		Sound(store);
		UIStoreHandler handler = store.AddComponent<UIStoreHandler>();
		handler._powerupsTab = Child<UIButton>(store, "PowerupsTab");
		handler._skinsTab = Child<UIButton>(store, "SkinsTab");
		handler._bundlesTab = Child<UIButton>(store, "BundlesTab");
		handler._freeTab = Child<UIButton>(store, "FreeTab");
		// Three tabs start in the disabled colour and the powerups tab keeps its own. J11 then
		// checks that EnableSkinsTab swaps which tab has _enabledColor.
		handler._skinsTab.defaultColor = handler._bundlesTab.defaultColor = handler._freeTab.defaultColor = handler._disabledColor;
		ui._storePrefab = store;
		return store;
	}

	// Phero's model (body, back slot) and Madu's (body), as the store preview or the scene holds them.
	static GameObject Figures(GameObject parent, out GameObject madu)
	{
		// The Back child carries the ItemEquipmentLocationBack tag. Tests count its children to
		// see whether ninja swords were attached.
		GameObject phero = Child(parent, "Phero");
		Child<SkinnedMeshRenderer>(phero, "Body");
		Child(phero, "Back").tag = "ItemEquipmentLocationBack";
		madu = Child(parent, "Madu");
		// Madu's body is a MeshRenderer, while Phero's is a SkinnedMeshRenderer. Texture() relies
		// on that difference.
		Child<MeshRenderer>(madu, "MaduBody");
		return phero;
	}

	// The scene's player tagged Player (with bandages and hit points) and Madu tagged Madu.
	static GameObject BuildPlayer()
	{
		GameObject madu;
		// Both figures are parented under a "Characters" object. Madu is handed back through the
		// out parameter.
		GameObject phero = Figures(new GameObject("Characters"), out madu);
		phero.tag = "Player";
		phero.layer = LayerMask.NameToLayer("Player");
		// The Madu tag is set here. J35 reads Madu's texture through GameManager.Instance.Madu.
		madu.tag = "Madu";
		phero.AddComponent<BoxCollider>();
		phero.AddComponent<BandageManager>();
		phero.AddComponent<ActionManager>();
		phero.AddComponent<PlayerHitPoints>();
		return phero;
	}

	// A skin prefab of the given kind dressing Phero and Madu in a texture named after it.
	static T SkinPrefab<T>(string name) where T : SkinBase
	{
		T skin = Prefab(name).AddComponent<T>();
		// Both textures are one Texture2D named after the prefab. Reading a texture's name then
		// shows which skin dressed Phero or Madu.
		skin._hasTutSkin = skin._hasMaduSkin = true;
		skin._tutSkin = skin._maduSkin = new Texture2D { name = name };
		return skin;
	}

	// The GameManager's SkinsHandler with the default and the ninja skin prefabs.
	static void Skins()
	{
		SkinsHandler skins = GameManager.Instance.SkinsHandler;
		// The default skin is a SantaSkin named "Default", so the tests expect the texture name
		// "Default" for it.
		skins._defaultSkinPrefab = SkinPrefab<SantaSkin>("Default").gameObject;
		NinjaSkin ninja = SkinPrefab<NinjaSkin>("Ninja");
		// The ninja has two sword prefabs. The tests expect one child on Back both in the store
		// preview and on the scene's player.
		ninja._ninjaSwordsPrefab = Prefab("Swords");
		ninja._ninjaSwordsStorePrefab = Prefab("StoreSwords");
		skins._ninjaSkinPrefab = ninja.gameObject;
	}

	static string Texture(GameObject phero)
	{
		// This reads the first SkinnedMeshRenderer under the object, which is Phero's Body, and
		// returns the name of its material's main texture.
		return phero.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture.name;
	}
	#endregion

	#region Dialogs
	static UIDialogBoxHandler OpenDialog()
	{
		// Returns null when no dialog is found.
		return UnityEngine.Object.FindObjectOfType<UIDialogBoxHandler>();
	}

	// Reads the open dialog's text, presses one of its buttons and waits until it is gone.
	static string Press(string button)
	{
		UIDialogBoxHandler dialog = OpenDialog();
		Assert.NotNull(dialog);
		// The text is read before the click, because the dialog is gone afterwards.
		string text = dialog.gameObject.FindChild("BodyText").GetComponent<UILabel>().text;
		dialog.gameObject.FindChild(button).SendMessage("OnClick");
		// The test waits up to 120 for the dialog to compare equal to null, meaning destroyed, and
		// fails if it is still open.
		Assert.True(EngineHost.RunUntil(() => dialog == null, 120));
		return text;
	}
	#endregion

	[Fact]
	public void J11_StorePowerupBoughtWithScarabsFromTheMainMenu()
	{
		TestWorld.Reset();
		UIController ui = BuildUI();
		// The Powerups panel is built inside the store prefab, so each ShowStore instantiates it
		// with the store.
		GameObject panel = Child(StorePrefab(ui), "Powerups");
		UIStorePowerupHandler powerups = panel.AddComponent<UIStorePowerupHandler>();
		Child<UISpriteAnimation>(panel, "Preview");
		powerups._buyingSound = Sound(Child(panel, "BuySound"));
		powerups._grid = Child(panel, "Grid");
		powerups._grid.AddComponent<UICenterOnChild>();
		UILabel title = Child<UILabel>(panel, "Title"), amount = Child<UILabel>(panel, "Amount"), other = Child<UILabel>(panel, "Other");
		foreach (Items kind in new[] { Items.Armour, Items.FeatherFall })
		{
			GameObject go = Child(powerups._grid, kind.ToString());
			// Armour sits at the grid's origin and FeatherFall 200 units along x. The opened store
			// shows Armour first, with title "Armour".
			go.transform.localPosition = new Vector3(kind == Items.Armour ? 0 : 200, 0, 0);
			go.AddComponent<UISprite>();
			Child<UILabel>(go, "Pack", atWorldOrigin: true);
			StorePowerupItem item = go.AddComponent<StorePowerupItem>();
			item._item = kind;
			item._title = kind.ToString();
			// Each pack costs 60 scarabs and holds 3 powerups.
			item._price = 60;
			item._packSize = 3;
			item._titleLabel = title;
			item._currentAmount = amount;
			// The description and price both write to the shared "Other" label. The title and
			// amount labels are also shared by both items.
			item._descrptionLabel = item._priceLabel = other;
		}

		// The main menu's store button
		GameObject menuGo = new GameObject("MainMenu");
		menuGo.SetActive(false);
		MainMenuUI menu = menuGo.AddComponent<MainMenuUI>();
		menu._worldMap = Child(menuGo, "WorldMap");
		menu._buttonClick = Sound(Child(menuGo, "Click"));
		menu._achievementsButton = Child<TweenColor>(menuGo, "Achievements");
		Child<UILabel>(menu._achievementsButton.gameObject, "Count");
		menuGo.SetActive(true);
		// The player has 100 scarabs: enough for one 60-scarab pack but not for two.
		DataManager.Instance.Inventory.SetItemGained(Items.Scarab, 100);

		menu.ShowStore();
		EngineHost.RunFrames(1);
		UIStoreHandler store = UnityEngine.Object.FindObjectOfType<UIStoreHandler>();
		// This now refers to the handler inside the instantiated store, not the one in the prefab.
		powerups = store.GetComponentInChildren<UIStorePowerupHandler>();
		Assert.Equal("Armour", powerups.gameObject.FindChild("Title").GetComponent<UILabel>().text);
		// The spritesheet prefix "armour_00" is set on the preview by the handler, from the item
		// shown.
		Assert.Equal("armour_00", powerups.GetComponentInChildren<UISpriteAnimation>().namePrefix);

		powerups.BuyPowerup();
		Assert.Equal("Confirm purchase of 60 scarabs.", Press("OK"));
		// After confirming, 100 - 60 leaves 40 scarabs, and the pack adds 3 Armour. The amount
		// label reads "You Have:  3" with two spaces.
		Assert.Equal(40, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		Assert.Equal(3, DataManager.Instance.Inventory.GetItemAmount(Items.Armour));
		Assert.Equal("You Have:  3", powerups.gameObject.FindChild("Amount").GetComponent<UILabel>().text);

		// Too few scarabs left for a second pack
		powerups.BuyPowerup();
		// With 40 scarabs left against a price of 60, the store refuses with an OK-only notice and
		// the Armour count stays at 3.
		Assert.Equal("You do not have enough scarabs to buy this item.", Press("OKOnly"));
		Assert.Equal(3, DataManager.Instance.Inventory.GetItemAmount(Items.Armour));

		store.EnableSkinsTab();
		Assert.Equal(store._enabledColor, store._skinsTab.defaultColor);
		Assert.Equal(store._disabledColor, store._powerupsTab.defaultColor);
		store.Close();
		// Close destroys the store, and the test waits for it to compare equal to null.
		Assert.True(EngineHost.RunUntil(() => store == null, 120));
	}

	[Fact]
	public void J12_StoreSkinBoughtSelectedAndPreviewed()
	{
		TestWorld.Reset();
		GameObject player = null;
		// The builder runs when "MainMenu" loads. The player is captured in the closure so the
		// test can check its texture.
		EngineHost.RegisterScene("MainMenu", () =>
		{
			UIController ui = BuildUI();
			Skins();
			player = BuildPlayer();
			GameObject panel = Child(StorePrefab(ui), "Skins");
			UIStoreSkinHandler skins = panel.AddComponent<UIStoreSkinHandler>();
			skins._buyingSound = Sound(Child(panel, "BuySound"));
			skins._phero = Figures(panel, out skins._madu);
			skins._phero.AddComponent<StoreCharactersRotate>();
			skins._grid = Child(panel, "Grid");
			skins._grid.AddComponent<UICenterOnChild>();
			UILabel text = Child<UILabel>(panel, "Text");
			foreach (SkinsHandler.AvailableSkins kind in new[] { SkinsHandler.AvailableSkins.DefaultSkin, SkinsHandler.AvailableSkins.NinjaSkin })
			{
				GameObject go = Child(skins._grid, kind.ToString());
				// The items are spaced 100 units apart by their enum value along the grid.
				go.transform.localPosition = new Vector3((int)kind * 100, 0, 0);
				go.AddComponent<UISprite>();
				StoreSkinItem item = go.AddComponent<StoreSkinItem>();
				item._skin = kind;
				// The inventory item is found by the skin's name, so Items needs a member with the
				// same name. Enum.Parse throws otherwise.
				item._item = (Items)Enum.Parse(typeof(Items), kind.ToString());
				item._price = 300;
				item._titleLabel = item._descrptionLabel = item._priceLabel = text;
				item._selectButton = Child(go, "Select", atWorldOrigin: true);
				item._buyButton = Child(go, "Buy", atWorldOrigin: true);
				item._selectedIcon = Child(go, "Selected", atWorldOrigin: true);
				// Every selected icon starts hidden. The store must show the icon for the skin in
				// use.
				item._selectedIcon.SetActive(false);
			}
		});
		// The player has 500 scarabs, enough for one skin at 300.
		DataManager.Instance.Inventory.SetItemGained(Items.Scarab, 500);
		Application.LoadLevel("MainMenu");
		EngineHost.RunFrames(1);
		// With no skin chosen, the scene's player wears the default texture once the level has
		// loaded.
		Assert.Equal("Default", Texture(player));

		GameManager.Instance.UIContoller.ShowStore(null);
		// Two frames let the store instantiate and its preview turn, which is why the rotation no
		// longer equals Quaternion.identity.
		EngineHost.RunFrames(2);
		UIStoreSkinHandler store = UnityEngine.Object.FindObjectOfType<UIStoreSkinHandler>();
		StoreSkinItem[] items = store.GetComponentsInChildren<StoreSkinItem>();
		Assert.Equal("Default", Texture(store._phero));
		Assert.True(items[0]._selectedIcon.activeSelf);
		Assert.NotEqual(Quaternion.identity, store._phero.transform.rotation);

		// Scrolled to the ninja: the preview wears it, with the store swords on its back
		store._grid.GetComponent<UICenterOnChild>().CenterOn(items[1].transform);
		EngineHost.RunFrames(1);
		Assert.Equal("Ninja", Texture(store._phero));
		Assert.Equal("Ninja", store._madu.GetComponentInChildren<MeshRenderer>().material.mainTexture.name);
		Assert.Equal(1, store._phero.FindChild("Back").transform.childCount);
		// The ninja is not owned yet, so its Buy button is shown.
		Assert.True(items[1]._buyButton.activeSelf);

		store.BuySkin();
		Assert.Equal("Confirm purchase of 300 scarabs.", Press("OK"));
		// 500 - 300 leaves 200 scarabs. After buying, one NinjaSkin is owned, the Select button
		// appears and the Buy button is hidden.
		Assert.Equal(200, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		Assert.Equal(1, DataManager.Instance.Inventory.GetItemAmount(Items.NinjaSkin));
		Assert.True(items[1]._selectButton.activeSelf);
		Assert.False(items[1]._buyButton.activeSelf);

		store.SelectSkin();
		Assert.True(items[1]._selectedIcon.activeSelf);
		Assert.False(items[0]._selectedIcon.activeSelf);
		// A new GameSettingsDataManager reads SelectedSkin back, which shows the choice was stored
		// rather than only held in memory.
		Assert.Equal((int)SkinsHandler.AvailableSkins.NinjaSkin, new GameSettingsDataManager().Get("SelectedSkin", 0));
		Assert.Equal("Ninja", Texture(player));
		// Selecting also dresses the scene's player, and adds the swords to its Back slot.
		Assert.Equal(1, player.FindChild("Back").transform.childCount);
	}

	[Fact]
	public void J35_SkinAppliedOnLevelLoadWithNinjaExtras()
	{
		TestWorld.Reset();
		BuildUI();
		// The GameManager is kept across loads, so the SkinsHandler set up by Skins() is still
		// there when the level is built.
		UnityEngine.Object.DontDestroyOnLoad(GameManager.Instance.gameObject);
		Skins();
		GameObject player = null;
		EngineHost.RegisterScene("W01L01", () => player = BuildPlayer());
		// The chosen skin is written before the load. The skin handler applies it to the player
		// that the scene builder creates.
		DataManager.Instance.GameSettings.Set("SelectedSkin", (int)SkinsHandler.AvailableSkins.NinjaSkin);
		Application.LoadLevel("W01L01");
		EngineHost.RunFrames(1);

		Assert.Equal("Ninja", Texture(player));
		Assert.Equal("Ninja", GameManager.Instance.Madu.GetComponentInChildren<MeshRenderer>().material.mainTexture.name);
		Assert.Equal(1, player.FindChild("Back").transform.childCount);
		StrongBandagePowerup strong = player.GetComponent<StrongBandagePowerup>();
		// The ninja skin also gives the player a StrongBandagePowerup that is both infinite and
		// marked as a skin powerup.
		Assert.True(strong.IsInfinite && strong.IsSkinPowerUp);

		// The next level with the default skin: no ninja extras
		DataManager.Instance.GameSettings.Set("SelectedSkin", 0);
		Application.LoadLevel("W01L01");
		EngineHost.RunFrames(1);
		Assert.Equal("Default", Texture(player));
		// Loading again with skin 0 removes the powerup and the swords, leaving Back with no
		// children.
		Assert.Null(player.GetComponent<StrongBandagePowerup>());
		Assert.Equal(0, player.FindChild("Back").transform.childCount);
	}

	static StoreBundleItem BundleItem(Bundle sold)
	{
		GameObject go = new GameObject(sold.ToString());
		// The item stays inactive until its labels, icon and Buy button exist, so its startup code
		// fills them in.
		go.SetActive(false);
		StoreBundleItem item = go.AddComponent<StoreBundleItem>();
		item._sellingItem = sold;
		item._name = Child<UILabel>(go, "Name");
		item._scarabAmountLabel = Child<UILabel>(go, "Amount");
		item._priceLabel = Child<UILabel>(go, "Price");
		item._itemIcon = Child<UISprite>(go, "Icon");
		Child<UIButton>(go, "Buy");
		go.SetActive(true);
		return item;
	}

	[Fact]
	public void J13_StoreBundlesAndAdFreeBoughtThroughBilling()
	{
		TestWorld.Reset();
		BuildUI();
		// Billing is set up before any bundle item is built. The item's price label reads "$0.99"
		// from it.
		BillingManager.Instance.Init();
		StoreBundleItem pile = BundleItem(Bundle.PileOfScarabs);
		Assert.Equal("+400", pile._scarabAmountLabel.text);
		Assert.Equal("$0.99", pile._priceLabel.text);

		// The billing answers unpaid: nothing granted
		pile.OnBuyButtonClick();
		Assert.Equal("Are you sure you want to buy 400 Scarabs?", Press("OK"));
		Assert.Equal(0, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));

		// Offline: the purchase is refused before billing
		Unibiller.TestPurchaseSucceeds = true;
		EngineHost.InternetReachabilityOverride = NetworkReachability.NotReachable;
		pile.OnBuyButtonClick();
		// The first Press confirms the purchase. The second reads the offline notice, and the
		// scarabs stay at 0.
		Press("OK");
		Assert.StartsWith("You need to connect to the internet", Press("OKOnly"));
		Assert.Equal(0, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));

		EngineHost.InternetReachabilityOverride = NetworkReachability.ReachableViaLocalAreaNetwork;
		pile.OnBuyButtonClick();
		Press("OK");
		// Online and with purchases succeeding, the pile adds 400 scarabs.
		Assert.Equal(400, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));

		StoreBundleItem adFree = BundleItem(Bundle.RemoveAdverts);
		adFree.OnBuyButtonClick();
		Assert.Equal("Are you sure you want to permanently remove adverts?", Press("OK"));
		Assert.True(BillingManager.Instance.HasRemovedAdverts);
		Assert.Equal(400, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		// A newly built RemoveAdverts item has its Buy button disabled, because the purchase
		// already went through. Buying it left the 400 scarabs untouched.
		Assert.False(BundleItem(Bundle.RemoveAdverts).GetComponentInChildren<UIButton>().isEnabled);
	}

	[Fact]
	public void J37_RestoreAtBootKeepsTheSavedDataAndFindsTheAdFreePurchase()
	{
		TestWorld.Reset();
		// Saved on this device, with a restore that did not finish on the last launch
		LevelSequence.WorldLevel templeOne = new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelOne);
		InventoryDataManager inventory = new InventoryDataManager();
		inventory.SetItemGained(Items.Scarab, 2080);
		// Scarabs and the Temple level-one highscore are saved locally only, before boot.
		inventory.Save(DataProcessType.LocalOnly);
		WorldsDataManager worlds = new WorldsDataManager();
		worlds.UnlockWorldLevel(templeOne, 500);
		worlds.Save(DataProcessType.LocalOnly);
		GameSettingsDataManager settings = new GameSettingsDataManager();
		// The restore flag is left set in settings, so Boot sees a restore that has not finished.
		settings.Set("BillingRestoreTransactions", true);
		settings.Save();
		// The ad-free version, bought on an earlier install
		Unibiller.TestPurchaseSucceeds = true;
		// The ad-free item is bought through Unibiller by its id before boot, so the restore finds
		// it.
		Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById("bungeemummy.adfreeversion"));

		Assert.True(Boot());
		EngineHost.RunFrames(3);

		Assert.True(BillingManager.Instance.IsBillerEnabled);
		Assert.True(BillingManager.Instance.HasRemovedAdverts);
		GameSettingsDataManager restarted = new GameSettingsDataManager();
		// The settings are read back through a new manager. The restore flag is cleared and the
		// ad-free purchase is recorded.
		Assert.False(restarted.Get("BillingRestoreTransactions", true));
		Assert.True(restarted.Get("StoreRemoveAdvertsPurchased", false));
		inventory = new InventoryDataManager();
		inventory.Load(DataProcessType.LocalOnly, null, null);
		Assert.Equal(2080, inventory.GetItemAmount(Items.Scarab));
		worlds = new WorldsDataManager();
		worlds.LoadFromLocal();
		// The local scarabs (2080) and the highscore (500) survive the restore.
		Assert.Equal(500, worlds.GetHighscore(templeOne));
	}

	// Sets each network's switch; the SDK events of earlier tests' managers are dropped.
	static void Ads(bool chartboost, bool adColony, bool unityAds, bool vungle)
	{
		foreach (Type sdk in new[] { typeof(Chartboost), typeof(Vungle) })
		{
			// Every non-public static field of the Chartboost and Vungle types whose type is a
			// delegate is set to null. Handlers from earlier tests are dropped this way.
			foreach (FieldInfo f in sdk.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			{
				if (typeof(Delegate).IsAssignableFrom(f.FieldType))
				{
					f.SetValue(null, null);
				}
			}
		}
		// These four switches decide which networks report an advert as available in the chains
		// below.
		Chartboost.AdsAvailable = chartboost;
		AdColony.AdsAvailable = adColony;
		Advertisement.AdsAvailable = unityAds;
		Vungle.AdsAvailable = vungle;
	}

	[Fact]
	public void J36_AdvertChainsFallBackToTheNextNetwork()
	{
		TestWorld.Reset();
		List<bool> results = new List<bool>();
		// The finally block turns all four networks back on, even when a step throws.
		try
		{
			Ads(false, true, false, false);
			AdvertManager ads = AdvertManager.Instance;
			ads.Init();
			// Interstitials: Chartboost, AdColony, Unity Ads, Vungle
			ads.ShowInterstitial(results.Add);
			Vungle.AdsAvailable = true;
			AdColony.AdsAvailable = false;
			ads.ShowInterstitial(results.Add);
			Vungle.AdsAvailable = false;
			// With all four networks off, the interstitial chain ends without an advert. Result:
			// false.
			ads.ShowInterstitial(results.Add);
			// Save-me videos: Vungle, Unity Ads, AdColony, Chartboost
			Chartboost.AdsAvailable = true;
			// Only Chartboost is available. The save-me chain reaches it last and gives true.
			ads.ShowSaveMeAd(results.Add);
			// Store videos: Vungle, Unity Ads, AdColony, Chartboost
			Chartboost.AdsAvailable = false;
			AdColony.AdsAvailable = true;
			ads.ShowStoreAd(results.Add);
			AdColony.AdsAvailable = false;
			// With all networks off, the store chain fails. The full list is true, true, false,
			// true, true, false.
			ads.ShowStoreAd(results.Add);
		}
		finally
		{
			Ads(true, true, true, true);
		}
		Assert.Equal(new[] { true, true, false, true, true, false }, results);
	}

	// An object of the level set up in the inspector, with a trigger, a renderer, an effect and a sound.
	static T Place<T>(Action<T> set) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The object stays inactive until set has configured the component, so its startup code
		// sees the configured fields.
		go.SetActive(false);
		Sound(go);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<ParticleSystem>();
		go.AddComponent<SphereCollider>().isTrigger = true;
		set(go.AddComponent<T>());
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	[Fact]
	public void J16_AchievementsAwardedInPlay()
	{
		TestWorld.Reset();
		BuildUI();
		GameObject player = BuildPlayer();
		PlayerHitPoints hitPoints = player.GetComponent<PlayerHitPoints>();
		// The player starts with 3 hit points. The fire trap hit below must leave 2.
		hitPoints.SetHitPoints(3);
		PlayGameServices.authenticate();
		// The DataManager is set up after authentication and before the achievements list is read.
		DataManager.Instance.Init(null);
		AchievementsManager achievements = DataManager.Instance.Achievements;

		Place<AchievementTrigger>(t => t._achievement = Achievement.Whoopsy).SendMessage("OnTriggerEnter", player.collider);
		Place<AchievementTrigger>(t => t._achievement = Achievement.Punisher1).SendMessage("OnTriggerEnter", player.collider);
		Place<AchievementTrigger>(t => t._achievement = Achievement.SuitUp1).SendMessage("OnTriggerEnter", player.collider);
		// An unlock that the service refuses (as offline) stays locked
		((List<GPGAchievementMetadata>)typeof(PlayGameServices).GetField("_achievements", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).RemoveAll(a => a.name == "SPIKED");
		Place<AchievementTrigger>(t => t._achievement = Achievement.Spiked).SendMessage("OnTriggerEnter", player.collider);
		// With its metadata removed, Spiked stays Locked even though its trigger fired.
		Assert.Equal(AchievementsManager.AchievementState.Locked, achievements.AchievementsDataList.Find(a => a.Achievement == Achievement.Spiked).State);

		// A fire trap hit that the player survives
		GameObject trap = new GameObject("FireTrap") { layer = LayerMask.NameToLayer("Traps") };
		trap.SetActive(false);
		HitObject hit = trap.AddComponent<HitObject>();
		// The trap reacts to trigger entry and is not destroyed by the hit.
		hit._baseOnTriggerCollider = true;
		hit._destroyOnHit = false;
		trap.AddComponent<TrapsAchievementHandler>()._trap = TrapsAchievementHandler.Traps.FireTrap;
		trap.SetActive(true);
		trap.SendMessage("OnTriggerEnter", player.collider);
		// The trap costs one hit point: 3 becomes 2.
		Assert.Equal(2, hitPoints.CurrentHitPoints);

		// The eleventh letter; a letter taken before is gone
		DataManager.Instance.GameSettings.Set(BungeeMummyAchievement.ACHIEVEMENT_COUNTER, 10);
		// The counter starts at 10 and letter B1 is already recorded as taken.
		DataManager.Instance.GameSettings.Set(BungeeMummyAchievement.ACHIEVEMENT_B1, true);
		BungeeMummyAchievement taken = Place<BungeeMummyAchievement>(l => l._letter = BungeeMummyAchievement.BungeeMummyLetters.B1);
		BungeeMummyAchievement last = Place<BungeeMummyAchievement>(l => l._letter = BungeeMummyAchievement.BungeeMummyLetters.Y11);
		last.SendMessage("OnTriggerEnter", player.collider);
		Place<AchievementModel>(m => m._achievement = Achievement.Phero3DPrintCoin).SendMessage("OnTriggerEnter", player.collider);
		// The test polls for up to 60, with a 0.2f step, until both letter objects are destroyed:
		// B1 as already taken, and Y11 after it is collected.
		Assert.True(EngineHost.RunUntil(() => taken == null && last == null, 60, 0.2f));
		// Collecting Y11 raises the counter from 10 to 11. The coin model sets its own flag in
		// settings.
		Assert.Equal(11, new GameSettingsDataManager().Get(BungeeMummyAchievement.ACHIEVEMENT_COUNTER, 0));
		Assert.True(new GameSettingsDataManager().Get(AchievementModel.ACHIEVEMENT_PHERO_COIN, false));

		// Six achievements are unclaimed. HolySmokes and FlamingPhero are among them without a
		// trigger of their own, while Punisher1, whose trigger fired, is not.
		Assert.Equal(6, achievements.UnclaimedAchievementsCount);
		foreach (Achievement unlocked in new[] { Achievement.SuitUp1, Achievement.Whoopsy, Achievement.HolySmokes, Achievement.FlamingPhero, Achievement.BungeeMummy, Achievement.Phero3DPrintCoin })
		{
			Assert.Equal(AchievementsManager.AchievementState.Unclaimed, achievements.AchievementsDataList.Find(a => a.Achievement == unlocked).State);
		}
		// A snake killed counts towards Punisher and SnakeSmash
		GameObject snake = Inactive("Snake");
		snake.AddComponent<SphereCollider>();
		EnemyHitPoints snakeHitPoints = snake.AddComponent<EnemyHitPoints>();
		snake.AddComponent<EnemyAchievementsHandler>()._enemy = EnemyAchievementsHandler.Enemies.Snake;
		snake.SetActive(true);
		// Five damage is dealt to the snake through its hit points.
		snakeHitPoints.HitFor(5);

		// ConvertToAchievementData is called before the steps are read. Punisher1 then shows 2
		// completed steps and SnakeSmash1 shows 1.
		achievements.ConvertToAchievementData(null);
		Assert.Equal(2, achievements.AchievementsDataList.Find(a => a.Achievement == Achievement.Punisher1).CompletedSteps);
		Assert.Equal(1, achievements.AchievementsDataList.Find(a => a.Achievement == Achievement.SnakeSmash1).CompletedSteps);
	}

	[Fact]
	public void J19_SignUpChecksNameEmailAndAvailability()
	{
		TestWorld.Reset();
		BuildUI();
		// A leaderboard entry holds a name, and a saved user holds an address. The later sign-ups
		// collide with these.
		new LeaderboardDataManager.Leaderboard { Username = "mummy" }.SaveAsync().Wait();
		new ParseSignIn.GameUser { Username = "someone", Email = "taken@tomb.eg" }.SaveAsync().Wait();
		GameObject go = new GameObject("SignUp");
		go.SetActive(false);
		UISignUpHandler signUp = go.AddComponent<UISignUpHandler>();
		signUp._username = Child<UIInput>(go, "Name");
		signUp._email = Child<UIInput>(go, "Email");
		go.SetActive(true);

		// With both inputs empty, the username check fails first.
		signUp.SignUpPressed();
		Assert.Equal("Invalid username. Please try again.", Press("OKOnly"));
		signUp._username.value = "Mummy";
		// An address with nothing after "@" is refused.
		signUp._email.value = "mummy@";
		signUp.SignUpPressed();
		Assert.Equal("Invalid email address. Please try again.", Press("OKOnly"));

		signUp._email.value = "phero@tomb.eg";
		signUp.SignUpPressed();
		Assert.True(WaitUntil(() => OpenDialog() != null));
		// "Mummy" is refused against the saved "mummy", so the name check ignores case. The name
		// input stays active afterwards.
		Assert.Equal("Username already exists. Please try again.", Press("OKOnly"));
		Assert.True(signUp._username.gameObject.activeSelf);

		// A name inside a taken one is free
		signUp._username.value = "Mum";
		// The same address with different capitals is still reported as in use.
		signUp._email.value = "Taken@Tomb.eg";
		signUp.SignUpPressed();
		Assert.True(WaitUntil(() => OpenDialog() != null));
		Assert.Equal("This Email is already being used. Please try again.", Press("OKOnly"));
	}
}
