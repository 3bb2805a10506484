// Jobs J01-J04: boot, settings, level progress and inventory, through the game's data layer.
using System;
using UnityEngine;
using Xunit;
using WorldLevelData = WorldsDataManager.WorldLevelData;
using Stars = WorldsDataManager.LevelStars;

public class DataTests
{
	[Fact]
	public void J01_BootReachesMainMenuOnceDataIsReady()
	{
		// Each test starts from Reset because the engine and the game's managers live in one
		// static world that the previous test may have changed.
		TestWorld.Reset();
		Assert.True(TestWorld.Boot());
		// Init saved the settings, so a restart is no longer the first run.
		Assert.False(new GameSettingsDataManager().Get("ApplicationFirstRun", true));
	}

	[Fact]
	public void J02_SettingsSavedAreReadBackByANewStore()
	{
		TestWorld.Reset();
		// The date is built with DateTimeKind.Local. DateTime equality compares ticks only, not
		// Kind, so the assert below checks that the stored clock time comes back unchanged.
		DateTime when = new DateTime(2026, 12, 18, 10, 30, 0, DateTimeKind.Local);
		GameSettingsDataManager settings = new GameSettingsDataManager();
		settings.Set("SoundOn", false);
		settings.Set("SelectedSkin", 3);
		settings.Set("MusicVolume", 0.25f);
		settings.Set("PlayerID", "p1");
		settings.Set("StoreShareDone", when);
		settings.Save();

		// A second instance holds nothing from the first, so every value it reads must come from
		// what Save wrote.
		GameSettingsDataManager restarted = new GameSettingsDataManager();
		Assert.False(restarted.Get("SoundOn", true));
		Assert.Equal(3, restarted.Get("SelectedSkin", 0));
		Assert.Equal(0.25f, restarted.Get("MusicVolume", 1f));
		Assert.Equal("p1", restarted.Get("PlayerID", string.Empty));
		Assert.Equal(when, restarted.Get("StoreShareDone", DateTime.MinValue));
		// A key that was never set gives back the default passed in, here 7.
		Assert.Equal(7, restarted.Get("Unset", 7));
	}

	[Fact]
	public void J03_LevelProgressMergesLocalAndCloud()
	{
		TestWorld.Reset();
		PlayGameServices.authenticate();
		LevelSequence.WorldLevel both = new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelOne);
		LevelSequence.WorldLevel localOnly = new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelTwo);
		LevelSequence.WorldLevel cloudOnly = new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelThree);
		GoogleGameServicesDataHandler slot = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.WorldSettings);
		// The cloud is seeded with `both` at 500 and TwoStars and with `cloudOnly` at 300 and
		// OneStars. `localOnly` is not in it.
		slot.SaveSlot(JsonFx.Json.JsonWriter.Serialize(new[] { new WorldLevelData(both, 500, 0, Stars.TwoStars), new WorldLevelData(cloudOnly, 300, 0, Stars.OneStars) }));

		WorldsDataManager device = new WorldsDataManager();
		device.UnlockWorldLevel(both, 800);
		device.UpdateStars(both, Stars.OneStars);
		device.UnlockWorldLevel(localOnly, 200);
		device.UpdateStars(localOnly, Stars.ThreeStars);
		device.UpdateLeaderboardScore(localOnly, 90);
		// The device copy has `both` at 800 and OneStars, and `localOnly` at 200 with ThreeStars
		// and a leaderboard score of 90. LocalOnly leaves the cloud slot as seeded.
		device.Save(DataProcessType.LocalOnly);

		bool done = false;
		DataManager.Instance.Init(() => done = true);
		WorldsDataManager worlds = DataManager.Instance.Worlds;

		// The assert runs straight after Init with no frames in between, so the completion
		// callback has to run before Init returns.
		Assert.True(done);
		// Each field takes the better side: the high score 800 comes from local (over 500), the
		// stars TwoStars come from the cloud (over OneStars), and a level found only in the cloud
		// is unlocked.
		Assert.Equal(800, worlds.GetHighscore(both));
		Assert.Equal(Stars.TwoStars, worlds.GetStars(both));
		Assert.True(worlds.IsLevelUnlocked(cloudOnly));
		Assert.Equal(Stars.OneStars, worlds.GetStars(cloudOnly));
		string cloud = null;
		// Reading the slot again shows that Init wrote the merged result back, including the stars
		// and leaderboard score that only the device had.
		slot.LoadSlot(data => cloud = data, null);
		WorldLevelData[] cloudData = new JsonFx.Json.JsonReader(cloud).Deserialize<WorldLevelData[]>();
		// All three levels are in the Temple world, so matching on Level alone is enough to pick
		// each entry.
		WorldLevelData cloudBoth = Array.Find(cloudData, d => d.Level == both.Level);
		WorldLevelData cloudLocalOnly = Array.Find(cloudData, d => d.Level == localOnly.Level);
		Assert.Equal(800, cloudBoth.HighScore);
		Assert.Equal(Stars.TwoStars, cloudBoth.LevelStars);
		Assert.Equal(Stars.ThreeStars, cloudLocalOnly.LevelStars);
		Assert.Equal(90, cloudLocalOnly.LeaderboardScore);
	}

	[Fact]
	public void J03_AFirstCloudLoadCreatesAMissingSlotAndAFailedOneLeavesTheCloudProgress()
	{
		TestWorld.Reset();
		PlayGameServices.authenticate();
		GoogleGameServicesDataHandler slot = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.WorldSettings);
		DataManager.Instance.Init(null);
		string cloud = null;
		slot.LoadSlot(data => cloud = data, null);
		// The slot did not exist, so the first load creates it holding an empty JSON array.
		Assert.Equal("[]", cloud);

		LevelSequence.WorldLevel elsewhere = new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelNine);
		slot.SaveSlot(JsonFx.Json.JsonWriter.Serialize(new[] { new WorldLevelData(elsewhere, 700) }));
		PlayGameServices.LoadError = "network error";
		// With LoadError set, the cloud load fails during this Init, and the 700 on `elsewhere`
		// stays out of local progress, as the next assert shows. LoadError is cleared before
		// SaveAll so that the save reaches the cloud.
		DataManager.Instance.Init(null);
		PlayGameServices.LoadError = null;
		Assert.False(DataManager.Instance.Worlds.IsLevelUnlocked(elsewhere));
		DataManager.Instance.SaveAll();
		// After SaveAll the local data reports the cloud's 700, so saving picked up the cloud
		// entry instead of overwriting it.
		Assert.Equal(700, DataManager.Instance.Worlds.GetHighscore(elsewhere));
	}

	[Fact]
	public void J04_ItemUsedBeyondItsCountIsRefused()
	{
		TestWorld.Reset();
		InventoryDataManager inventory = new InventoryDataManager();
		inventory.SetItemGained(InventoryDataManager.Items.Scarab, 5);

		// Using 6 of 5 is refused and the count stays 5. Using 2 then leaves 3, which a fresh
		// instance loads back from local storage.
		Assert.False(inventory.SetItemUsed(InventoryDataManager.Items.Scarab, 6));
		Assert.Equal(5, inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
		Assert.True(inventory.SetItemUsed(InventoryDataManager.Items.Scarab, 2));
		inventory.Save(DataProcessType.LocalOnly);

		InventoryDataManager restarted = new InventoryDataManager();
		restarted.Load(DataProcessType.LocalOnly, null, null);
		Assert.Equal(3, restarted.GetItemAmount(InventoryDataManager.Items.Scarab));
	}
}
