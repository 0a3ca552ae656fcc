/*
 * Checks GameManager's economy directly and through the Train scene: what levels cost and what
 * they pay per day, the bonuses at the end of a game, the passive earnings kept in the "Vault"
 * pref, how the Tapjoy balance follows the coins, and the tutorial's state machine. Each test
 * calls Start first, so it begins in the menu with fresh prefs and zero coins. It then sets fields
 * on GameManager.instance and reads the results back from the shown texts, from PlayerPrefs or
 * from the printed Tapjoy and achievement lines.
 */
using System;
using TapjoyUnity;
using UnityEngine;
using Xunit;

public class GameManagerTests : GameTest {

	/// <summary>
	/// Subscribes only for the length of one GetCurrencyBalance call, so it returns a balance only
	/// if the response is raised during that call, and 0 otherwise; unsubscribing keeps later
	/// responses from writing into this finished frame.
	/// </summary>
	static int TapjoyBalance() {
		int balance = 0;
		Action<string, int> read = (currency, amount) => balance = amount;
		Tapjoy.OnGetCurrencyBalanceResponse += read;
		Tapjoy.GetCurrencyBalance();
		Tapjoy.OnGetCurrencyBalanceResponse -= read;
		return balance;
	}

	[Fact]
	public void Train_BuysALevelWhenTheCoinsCoverIt_AndRefusesOtherwise() {
		Start();
		game.earnings = 150;
		Load("Train");
		Assert.Equal("100$", Text("SpeedCostText"));
		Assert.Equal("200$", Text("PowerCostText"));
		// With 150 coins the 200 power level is refused: power stays 2 and the coins stay 150,
		// while the 100 speed level then goes through, leaving 50.
		Click("PowerButton");
		Assert.Equal("2", Text("PowerText"));
		Assert.Equal("150", Text("EarningsText"));
		Click("SpeedButton");
		Assert.Equal("4", Text("SpeedText"));
		Assert.Equal("50", Text("EarningsText"));
		// At speed 4 the daily income is 250, up from the menu's 200 at speed 3.
		Assert.Equal("You are earning $250 per day", Text("DailyEarningsText"));
		Assert.Contains("Tapjoy: user level 10", printed.ToString());
		Click("BackButton");
		Assert.Equal("Menu", World.sceneName);
	}

	[Fact]
	public void UpgradeStats_ChargesEachLevelBought_AndSetsEarningsBeforeTheStatsRise() {
		Start();
		game.earnings = 1000;
		// Two speed levels and one power level: 1000 - 100 - 100 - 200 leaves 600.
		game.upgradeStats(2, 1);
		// Speed 4 and 5 cost 100 each; power 3 costs 7 * 9^1.5 / 100 = 1.89, so 200.
		Assert.Equal(600, game.earnings);
		Assert.Equal(50 * (9 + 2 + 3) - 250, game.dailyEarnings);
		Assert.Equal(5, game.speed);
		Assert.Equal(3, PlayerPrefs.GetInt("Power", 0));
		Assert.DoesNotContain("YOUR_MAX_LEVEL_ACHIEVEMENT_ID", printed.ToString());
		// From speed 40 one more level is enough for the max-level achievement to be printed.
		game.speed = 40;
		game.upgradeStats(1, 0);
		Assert.Contains("YOUR_MAX_LEVEL_ACHIEVEMENT_ID", printed.ToString());
	}

	[Fact]
	public void GameEnded_PaysYardsTouchdownsBestDistanceAndGamesPlayedBonuses() {
		Start();
		GameManager.GameInfo first = game.gameEnded(120, 1);
		// 120 yards with one touchdown on a first game gives 150 + 50 + 100 + 100, which is the
		// 400 now held.
		Assert.Equal(new[] { 150, 50, 100, 100 }, new[] { first.yardEarnings, first.touchDownEarnings, first.bestDistanceEarnings, first.miscEarnings });
		Assert.Equal("Second Game Played", first.miscEarningText);
		Assert.Equal(400, game.earnings);
		GameManager.GameInfo second = game.gameEnded(40, 0);
		Assert.Equal(0, second.bestDistanceEarnings);
		Assert.Equal("Third Game Played", second.miscEarningText);
		Assert.Equal(50, second.miscEarnings);
		game.gamesPlayed = 9;
		Assert.Equal("10 Games Played", game.gameEnded(0, 0).miscEarningText);
		// A best distance of 0 means no earlier record, so reaching 50 records it but pays no
		// bonus.
		game.bestDistance = 0;
		Assert.Equal(0, game.gameEnded(50, 0).bestDistanceEarnings);
		Assert.Equal(50, game.bestDistance);
	}

	[Fact]
	public void PassiveEarnings_NeedALevelAboveNine_ThenTwoHours_AndAccrueAtMostThreeDays() {
		Start();
		Assert.False(game.areThereAnyPassiveEarningsNow());
		game.speed = 4;
		Assert.True(game.areThereAnyPassiveEarningsNow());
		GameManager.EarningsInfo first = game.getPassiveEarnings(true);
		Assert.Equal(new[] { 200, 24 }, new[] { first.amount, first.hours });
		Assert.False(game.areThereAnyPassiveEarningsNow());

		// A vault timestamp from 110 minutes ago is under the two hours needed, so nothing is
		// shown as due yet.
		PlayerPrefs.SetString("Vault", "0|240|" + DateTime.Now.AddMinutes(-110).Ticks + "|0");
		Start();
		Assert.False(game.areThereAnyPassiveEarningsNow());
		PlayerPrefs.SetString("Vault", "0|240|" + DateTime.Now.AddDays(-10).Ticks + "|0");
		Start();
		Assert.True(game.areThereAnyPassiveEarningsNow());
		GameManager.EarningsInfo capped = game.getPassiveEarnings(false);
		// Ten days away are capped at 72 hours: three days at the vault's 240 a day is 720.
		Assert.Equal(new[] { 720, 72 }, new[] { capped.amount, capped.hours });
	}

	[Fact]
	public void Tapjoy_MirrorsEveryChangeButFromZero_SettlesTheGapOnceAfterConnecting_AndRetriesAFailedConnect() {
		Start();
		int start = TapjoyBalance();
		game.earnings = 100;
		// The change from zero to 100 is not sent, while the later +200 and -50 are.
		Assert.Equal(start, TapjoyBalance());
		game.earnings = 300;
		Assert.Equal(start + 200, TapjoyBalance());
		game.earnings = 250;
		Assert.Equal(start + 150, TapjoyBalance());
		Tapjoy.Connect();
		// After connecting, the balance is set to the coins, 250, whatever it was before.
		Assert.Equal(250, TapjoyBalance());
		Tapjoy.AwardCurrency(10);
		Assert.Equal(260, TapjoyBalance());

		int connects = 0;
		Action connected = () => connects++;
		Tapjoy.OnConnectSuccess += connected;
		// A failed connect leads to exactly one new successful connect.
		game.HandleConnectFailure();
		Tapjoy.OnConnectSuccess -= connected;
		Assert.Equal(1, connects);
	}

	[Fact]
	public void Tutorial_StatesMoveOnOnlyInOrder_AndAreSaved() {
		Start();
		TutorialManager tutorial = TutorialManager.instance;
		// EarningsCollected is ignored before GamePlayed, so the state stays Start.
		tutorial.Trigger(TutorialManager.HintTrigger.EarningsCollected);
		Assert.Equal(TutorialManager.GameState.Start, tutorial.getState());
		tutorial.Trigger(TutorialManager.HintTrigger.GamePlayed);
		Assert.Equal(TutorialManager.GameState.GamePlayed, tutorial.getState());
		tutorial.Trigger(TutorialManager.HintTrigger.GamePlayed);
		tutorial.Trigger(TutorialManager.HintTrigger.EarningsCollected);
		Assert.Equal(TutorialManager.GameState.Done, tutorial.getState());
		tutorial.Trigger(TutorialManager.HintTrigger.GameStarted);
		Assert.False(tutorial.isHintDisplayed());
		Assert.Equal((int) TutorialManager.GameState.Done, PlayerPrefs.GetInt("TutorialState", 0));
	}
}
