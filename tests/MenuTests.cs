/*
 * Drives the Menu scene through GameTest's helpers and checks what a player sees there. The tests
 * cover the first screen and hint, which scene Play opens, collecting passive earnings, checking
 * the clock against a time server, leaderboards and the Tapjoy offerwall. Setup goes through saved
 * prefs before Start ("Speed", "TutorialState", "Vault"), so each case begins as a returning
 * player would. Outside effects are read back from printed lines and from AudioSource.played.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using TapjoyUnity;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest {

	[Fact]
	public void Menu_ShowsStatsMusicAndTheFirstHint_AndEscapeQuits() {
		Start();
		Assert.Equal("0", Text("EarningsText"));
		Assert.Equal("3", Text("SpeedText"));
		Assert.Equal("2", Text("PowerText"));
		Assert.Equal("You are earning $200 per day", Text("DailyEarningsText"));
		Assert.Equal("Tap Play for your first game.", Text("HintText"));
		Assert.Contains("menu music", AudioSource.played);
		// A fresh install shows none of these; the tests below set a "Vault" entry before Start to
		// get the buttons.
		Assert.False(Shown("LeaderboardsButton") || Shown("EarnButton") || Shown("TheMoney"));
		Escape();
		Assert.True(World.quit);
	}

	[Fact]
	public void Play_OpensTheTutorialUntilItHasBeenPlayed() {
		Start();
		Click("PlayButton");
		Assert.Equal("Tutorial", World.sceneName);
		// Once the tutorial counts as played, Play goes to the Play scene instead.
		TutorialManager.instance.Trigger(TutorialManager.HintTrigger.GamePlayed);
		Escape();
		Assert.Equal("Menu", World.sceneName);
		Click("PlayButton");
		Assert.Equal("Play", World.sceneName);
	}

	[Fact]
	public void PassiveEarnings_FirstPayoutIsADay_AndTheStatsComeBack() {
		PlayerPrefs.SetInt("Speed", 4);
		// Speed 4 puts the level above nine, so the first day's 200 is waiting at start.
		PlayerPrefs.SetInt("TutorialState", (int) TutorialManager.GameState.GamePlayed);
		Start();
		Assert.True(Shown("TheMoney"));
		Assert.False(Shown("StatsPanel"));
		Click("MoneyButton");
		Assert.Equal("+200$", Text("TheMoneyText"));
		Assert.Equal("Earnings for 1 day", Text("DailyEarningsText"));
		Assert.Equal(TutorialManager.GameState.Done, TutorialManager.instance.getState());
		World.Run(3);
		Assert.True(Shown("StatsPanel"));
		Assert.Equal("200", Text("EarningsText"));
		Assert.Contains("cha-ching", AudioSource.played);
		Load("Menu");
		Assert.False(Shown("TheMoney"));
	}

	[Fact]
	public void PassiveEarnings_FromLevelFifty_AskTheTimeServer() {
		PlayerPrefs.SetInt("Speed", 50);
		PlayerPrefs.SetInt("TutorialState", (int) TutorialManager.GameState.Done);
		// Port 0 takes a free port and the listener is stopped at once, so the proxy set below
		// refuses connections and the time check fails.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		int port = ((IPEndPoint) server.LocalEndpoint).Port;
		server.Stop();
		// The time server's name is reached through a proxy on this machine.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
		Start();
		Assert.Contains("Tapjoy: event ErrorGettingTime 0", printed.ToString());
		Assert.False(Shown("TheMoney"));

		// The same port now answers a single request with a UTC time 60 hours ahead, in the
		// round-trip "o" format.
		server = new TcpListener(IPAddress.Loopback, port);
		server.Start();
		Task.Run(() => {
			using (TcpClient client = server.AcceptTcpClient()) {
				// Reads the request before answering, so the reply is not written before the
				// client has sent anything.
				client.GetStream().ReadAtLeast(new byte[4096], 1);
				string body = DateTime.UtcNow.AddHours(60).ToString("o");
				byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
				client.GetStream().Write(reply, 0, reply.Length);
			}
		});
		Load("Menu");
		server.Stop();
		Assert.StartsWith("The time and date are not correct", Text("HintText"));
		Assert.False(Shown("TheMoney"));
	}

	[Fact]
	public void Leaderboards_SignInReportsScores_AndSignInIsTriedAtTheNextStart() {
		// A vault timestamp of now gives nothing to collect, yet it brings the leaderboard and
		// earn buttons; the 200 reported below is its daily figure.
		PlayerPrefs.SetString("Vault", "0|200|" + DateTime.Now.Ticks + "|0");
		Start();
		Click("LeaderboardsButton");
		Assert.Contains("Social: sign-in succeeded", printed.ToString());
		Assert.Contains("Social: score 0 to LEADERBOARD_BEST_DISTANCE_ID", printed.ToString());
		Assert.Contains("Social: score 200 to LEADERBOARD_DAILY_EARNINGS_ID", printed.ToString());
		Assert.Contains("Social: leaderboards shown", printed.ToString());
		// A successful sign-in stores 0 here.
		Assert.Equal(0, PlayerPrefs.GetInt("FailedLeaderboards", 1));
		Load("Menu");
		// Counts "sign-in" in the output: once from the click and once more from the menu loaded
		// again.
		Assert.Equal(2, printed.ToString().Split("sign-in").Length - 1);
	}

	[Fact]
	public void Offerwall_EarnShowsTheWall_AndArrivingMoneyShowsTheGold() {
		PlayerPrefs.SetString("Vault", "0|200|" + DateTime.Now.Ticks + "|0");
		Start();
		// A menu left before Tapjoy connects takes its connect handler with it.
		Load("Menu");
		Tapjoy.Connect();
		World.Run(0.1f);
		// Exactly one delegate means the handler of the menu that was left was not kept alongside
		// the new one.
		Assert.Single(((Delegate) typeof(GameManager).GetField("OnTapjoyConnected", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game)).GetInvocationList());
		Click("EarnButton");
		Assert.Contains("Tapjoy: offerwall Earn shown", printed.ToString());
		Assert.Equal("It can take a few minutes for your additional earnings to arrive.", Text("HintText"));
		// Earned currency shows the gold and the amount, and it hides the offerwall hint.
		game.HandleEarnedCurrency("Coins", 300);
		Assert.True(Shown("TheGold"));
		Assert.Equal("+300$", Text("TheMoneyText"));
		Assert.False(TutorialManager.instance.isHintDisplayed());
		World.Run(3);
		Assert.False(Shown("TheGold"));
		Assert.Equal("300", Text("EarningsText"));
	}
}
