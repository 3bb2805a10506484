// Jobs J17 and J18, and the scarab ledger: sign-in with the Parse account, the leaderboard screen's
// division list, and a scarab spend recorded on the user.
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;
using static TestWorld;
using Leaderboard = LeaderboardDataManager.Leaderboard;

public class AccountTests
{
	static int Count<T>() where T : ParseObject
	{
		return new ParseQuery<T>().CountAsync().Result;
	}

	static bool SignIn()
	{
		bool? result = null;
		SignInManager.Instance.SignIn(() => result = true, error => result = false);
		return WaitUntil(() => result != null) && result.Value;
	}

	// A user with a leaderboard row, as sign-up leaves them on the server.
	static ParseSignIn.GameUser StoredPlayer(string name, int score)
	{
		ParseSignIn.GameUser user = new ParseSignIn.GameUser { Username = name, Password = "pw" };
		user.SignUpAsync().Wait();
		Leaderboard row = new Leaderboard { Username = name, Score = score };
		row.SaveAsync().Wait();
		user.Leaderboard.Add(row);
		user.SaveAsync().Wait();
		return user;
	}

	[Fact]
	public void J18_FirstSignInSignsUpANewPlayerAndTheNextSignsIn()
	{
		MenuScene.Build();
		try
		{
			Assert.True(SignIn());
			Assert.Equal(PlayGameServices.LocalPlayerId, ParseUser.CurrentUser.Username);
			Leaderboard row = new ParseQuery<Leaderboard>().FirstAsync().Result;
			Assert.Equal(PlayGameServices.LocalPlayerId, row.Username);
			Assert.Equal(0, row.Score);
			Assert.Equal(row.ObjectId, ParseUser.CurrentUser.GetRelation<Leaderboard>("Leaderboard").Query.FirstAsync().Result.ObjectId);

			SignInManager.Instance.SignOut();
			Assert.Null(ParseUser.CurrentUser);

			Assert.True(SignIn());
			Assert.Equal(PlayGameServices.LocalPlayerId, ParseUser.CurrentUser.Username);
			Assert.Equal(1, Count<ParseUser>());
			Assert.Equal(1, Count<Leaderboard>());
		}
		finally
		{
			// Unhooks the Google sign-in from the service's events, which outlive the test
			SignInManager.Instance.Dispose();
		}
	}

	[Fact]
	public void J18_AnAccountWithAnotherPasswordFailsTheSignInAndEndsIt()
	{
		MenuScene.Build();
		try
		{
			new ParseSignIn.GameUser { Username = PlayGameServices.LocalPlayerId, Password = "other" }.SignUpAsync().Wait();
			ParseUser.LogOut();
			Assert.False(SignIn());
			Assert.False(SignInManager.Instance.IsProcessing);
		}
		finally
		{
			SignInManager.Instance.Dispose();
		}
	}

	[Fact]
	public void J17_DivisionListAndRankComeFromStoredRowsOrderedByScore()
	{
		MenuScene.Build();
		new ParseSignIn();	// registers the user class, as the game does before any sign-in
		StoredPlayer("top", 25000);
		StoredPlayer("low", 500);
		StoredPlayer("p15000", 15000);
		StoredPlayer("p11000", 11000);
		StoredPlayer("me", 0);
		// A level end raises the player's leaderboard score
		DataManager.Instance.PlayerData.SetHighscore(13000);
		DataManager.Instance.Leaderboard.SetHighscore(13000);
		EngineHost.RunFrames(1);

		// The leaderboard prefab, asleep under an inactive holder until the main menu opens it
		GameObject prefabs = Inactive("Prefabs");
		GameObject go = Child(prefabs, "Leaderboard");
		Sound(go);
		UILeaderboardHandler screen = go.AddComponent<UILeaderboardHandler>();
		screen._tab1Button = Child<UIButton>(go, "Tab1");
		Child<UILabel>(screen._tab1Button.gameObject, "Label");
		screen._tab2Button = Child<UIButton>(go, "Tab2");
		screen._tab3Button = Child<UIButton>(go, "Tab3");
		screen._tab4Button = Child<UIButton>(go, "Tab4");
		screen._tab1Button.defaultColor = screen._disabledColor;
		screen._tab1DivisionName = Child<UILabel>(go, "DivisionName");
		screen._tab1DivisionIcon = Child<UISprite>(go, "DivisionIcon");
		screen._tab1ScrollView = new GameObject("Tab1ScrollView").transform;
		screen._tab2ScrollView = new GameObject("Tab2ScrollView").transform;
		screen._loader = new GameObject("Loader");
		screen._retryLoad = new GameObject("Retry");
		screen._leaderboardGridPrefab = new GameObject("Grid");
		screen._leaderboardGridPrefab.AddComponent<UIGrid>();
		GameObject item = new GameObject("Item");
		UILeaderboardItem labels = item.AddComponent<UILeaderboardItem>();
		labels._rankIDLabel = Child<UILabel>(item, "Rank");
		labels._nicknameLabel = Child<UILabel>(item, "Name");
		labels._scoreLabel = Child<UILabel>(item, "Score");
		screen._leaderboardItemPrefab = item;
		GameManager.Instance.UIContoller._leaderboardPrefab = go;
		MainMenuUI menu = Inactive<MainMenuUI>("MainMenu");
		menu._buttonClick = Sound(new GameObject("Click"));
		menu.ShowLeaderboard();
		screen = UnityEngine.Object.FindObjectOfType<UILeaderboardHandler>();
		// Over to another tab and back while the division loads: it is listed once
		screen.EnableTab3();
		screen.EnableTab1();
		EngineHost.RunFrames(5);

		Assert.Equal("Division 2", screen._tab1DivisionName.text);
		Assert.Equal("LeaderboardDivisionDivision2", screen._tab1DivisionIcon.spriteName);
		Assert.Equal(2, DataManager.Instance.Leaderboard.PlayerRank);
		UILeaderboardItem[] rows = screen._tab1ScrollView.GetComponentsInChildren<UILeaderboardItem>();
		Assert.Equal(new[] { "1 p15000 15000", "2 me 13000", "3 p11000 11000" },
			rows.Select(r => r._rankIDLabel.text + " " + r._nicknameLabel.text + " " + r._scoreLabel.text));

		// The top players, never loaded before, fail to load: nothing to list, and no fault
		ParseObject.Unreachable = true;
		Assert.DoesNotContain("Exception:", Logged(() =>
		{
			screen.EnableTab2();
			EngineHost.RunFrames(5);
		}));
		Assert.False(screen._loader.activeSelf);
	}

	[Fact]
	public void ScarabSpendIsRecordedOnTheUser()
	{
		MenuScene.Build();
		new ParseSignIn();
		StoredPlayer("me", 0);

		DataManager.Instance.ScarabTransactions.AddScarabTransaction(150, "Unlocking new world RockyCaves");
		EngineHost.RunFrames(1);

		ParseSignIn.GameUser stored = (ParseSignIn.GameUser)ParseUser.LogInAsync("me", "pw").Result;
		ScarabTransactionsDataManager.ScarabTransaction spend = Assert.Single(stored.ScarabTransactions.Query.FindAsync().Result);
		Assert.Equal(150, spend.Amount);
		Assert.Equal("Unlocking new world RockyCaves", spend.Description);
	}
}
