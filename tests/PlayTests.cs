/*
 * Plays the Play and Tutorial scenes frame by frame through GameTest's helpers. It checks the
 * runner's moves, the field tiles and opponent spawns, touchdowns and best distance, tackles and
 * the end-of-game summary, the tutorial's hints and reward, and the FPS label. Positions are set
 * directly with RunTo, and opponents are placed with Opponent. Results are read from scene
 * objects, PlayManager.instance fields and the printed lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest {

	[Fact]
	public void Run_TapsMoveAndSwitchTheRunner_AndTheHeaderCameraAndBallFollow() {
		Start("Play");
		// Left-half taps move the runner forward.
		Tap(true, 15);
		Assert.True(runner.position.z > 0);
		Assert.Equal(string.Empty + PlayManager.instance.yards, Text("YardsText"));
		Assert.Equal("3", Text("SpeedText"));
		Assert.True(GameObject.Find("SpeedCircle").GetComponent<UnityEngine.UI.Image>().fillAmount > 0);
		// The camera stays 10 units behind the runner along z.
		Assert.Equal(runner.position.z - 10, GameObject.Find("MainCamera").transform.position.z, 3);
		Assert.Equal(GameObject.FindGameObjectWithTag("Hand").transform.position.z, GameObject.Find("Football").transform.position.z, 3);
		// Right-half taps switch the runner between lanes at x 1.6 and -1.6.
		Tap(false);
		Assert.Equal(1.6f, runner.position.x);
		Tap(false);
		Assert.Equal(-1.6f, runner.position.x);
	}

	[Fact]
	public void Field_EachTileLaysTheNext_RemovesTheOneBefore_AndSpawnsRisingNumbersOfOpponents_ThatATouchdownKeeps() {
		Start("Play");
		// New opponents per tile for the first ten tiles; the count rises and stays at five.
		int[] spawned = { 1, 2, 2, 3, 3, 4, 4, 5, 5, 5 };
		int opponents = 0;
		for (int tile = 0; tile < 10; tile++) {
			// Tiles are 20 units long, so at z = tile * 20 exactly the current tile and the next
			// one exist.
			RunTo(tile * 20);
			GameObject[] tiles = World.Active().Where(g => g.name == "Field").ToArray();
			Assert.Equal(new float[] { tile * 20, tile * 20 + 20 }, tiles.Select(t => t.transform.position.z).OrderBy(z => z));
			opponents += spawned[tile];
			Assert.Equal(opponents, World.Active().Count(g => g.tag == "Opponent"));
		}
		// Every tenth tile, 100 yards on, is the changed tile.
		FieldContinuity last = World.Active().Last(g => g.name == "Field").GetComponentInChildren<FieldContinuity>();
		Assert.Equal("Field", last.changeTile.name);
		RunTo(175);
		RunTo(180);
		// Stepping onto the changed tile still leaves exactly two tiles.
		Assert.Equal(2, World.Active().Count(g => g.name == "Field"));
		// A touchdown keeps the numbers built up: the tile after it still brings five.
		RunTo(195);
		opponents = World.Active().Count(g => g.tag == "Opponent");
		RunTo(200);
		Assert.Equal(opponents + 5, World.Active().Count(g => g.tag == "Opponent"));
	}

	[Fact]
	public void Touchdown_EveryHundredYards_AndBestDistanceOncePerRun() {
		// With a best of 60 saved, passing it at z 125 shows the best-distance panel and plays the
		// cash sound.
		PlayerPrefs.SetInt("BestDistance", 60);
		Start("Play");
		RunTo(125);
		Assert.True(Shown("HSPanel"));
		Assert.Contains("cha-ching", AudioSource.played);
		GameObject.Find("HSPanel").SetActive(false);
		// Once it is hidden, going further in the same run does not show it again.
		RunTo(127);
		Assert.False(Shown("HSPanel"));
		// The touchdown panel and achievement come at z 195, which is the 100 yards shown in the
		// summary further down.
		RunTo(195);
		Assert.True(Shown("TDPanel"));
		Assert.Contains("ACHIEVEMENT_TOUCHDOWN_ID", printed.ToString());
		GameObject.Find("TDPanel").SetActive(false);
		RunTo(196);
		Assert.False(Shown("TDPanel"));

		// With no saved best, passing 125 shows no best-distance panel.
		game.bestDistance = 0;
		Load("Play");
		RunTo(125);
		Assert.False(Shown("HSPanel"));
	}

	[Fact]
	public void Opponents_ChaseAndTackle_CelebrateWhenPlayStops_AndForwardRunnersGoOnContact() {
		Start("Play");
		// An opponent 8 ahead closes within 4 units in 1.5 seconds and tackles; 2.5 seconds later
		// it is gone.
		GameObject chaser = Opponent(8);
		World.Run(1.5f);
		Assert.True(Vector3.Distance(chaser.transform.position, runner.position) < 4);
		Assert.Equal("tackle", chaser.GetComponent<Animation>().playing);
		World.Run(2.5f);
		Assert.True(chaser == null);

		GameObject celebrating = Opponent(8);
		// Once play stops, opponents celebrate and no longer close in.
		PlayManager.instance.running = false;
		World.Run(1);
		Assert.Equal("victory", celebrating.GetComponent<Animation>().playing);
		Assert.True(Vector3.Distance(celebrating.transform.position, runner.position) > 8);

		Start("Tutorial");
		GameObject forward = GameObject.Find("ForwardRunner");
		// In the same lane the tutorial's forward runner comes toward the runner, and contact
		// removes it and costs one power, leaving 1.
		RunTo(42, 1.6f);
		World.Run(0.5f);
		Assert.True(forward.transform.position.z < 50);
		RunTo(forward.transform.position.z, 1.6f);
		World.Step();
		Assert.True(forward == null);
		Assert.Equal(1, PlayManager.instance.power);
	}

	[Fact]
	public void Tackled_EachContactCostsAPower_BelowZeroTheSummaryFollows() {
		Start("Play");
		Opponent();
		// Contact at power 2 leaves 1 and the run goes on; at 0 the same contact ends it.
		World.Step();
		Assert.Equal(1, PlayManager.instance.power);
		Assert.True(PlayManager.instance.running);
		PlayManager.instance.power = 0;
		Opponent();
		World.Step();
		Assert.False(PlayManager.instance.running);
		Assert.False(Shown("EndGamePanel"));
		// The summary appears only after about a second.
		World.Run(1.1f);
		Assert.Equal("0", Text("EndGameYardsText"));
		Assert.Equal("150", Text("EarningsText"));
		Assert.Equal("0 Yards", Text("Panel1Text"));
		Assert.Equal("Second Game Played", Text("Panel2Text"));
		Assert.True(Shown("TrainButton") && Shown("LowerPlayButton"));
		Assert.False(Shown("UpperPlayButton") || Shown("BackButton"));
		Click("TrainButton");
		Assert.Equal("Train", World.sceneName);
	}

	[Fact]
	public void Escape_EndsTheRunWithTheSummary_ThenGoesToTheMenu_AndTheEndButtonsGoWherePlayManagerSays() {
		Start("Play");
		// Power and speed this high keep tackles from ending the run before Escape ends it.
		game.speed = 100;
		game.power = 100;
		RunTo(195);
		Escape();
		Assert.Equal(new[] { "100 Yards", "Touchdown", "Best Distance", "Second Game Played" }, new[] { 1, 2, 3, 4 }.Select(i => Text("Panel" + i + "Text")));
		// The four prizes add up to the 400 shown.
		Assert.Equal(new[] { "150$", "50$", "100$", "100$" }, new[] { 1, 2, 3, 4 }.Select(i => Text("Panel" + i + "Prize")));
		Assert.Equal("400", Text("EarningsText"));
		Assert.True(Shown("UpperPlayButton") && Shown("BackButton"));
		Assert.False(Shown("TrainButton") || Shown("LowerPlayButton"));
		// The upper Play button restarts with yards back at 0.
		Click("UpperPlayButton");
		Assert.Equal(0, PlayManager.instance.yards);
		Escape();
		Click("BackButton");
		Assert.Equal("Menu", World.sceneName);
		Load("Play");
		// The first Escape ends the run with the summary and the second goes to the menu.
		Escape();
		Escape();
		Assert.Equal("Menu", World.sceneName);
	}

	[Fact]
	public void Tutorial_HintsAndTappers_ThenAFixedRewardAndOnlyTrain() {
		Start();
		Click("PlayButton");
		Assert.Equal("To move forward, tap in the left half of the scren.", Text("HintText"));
		Assert.False(Shown("RightTapper"));
		RunTo(5);
		Assert.StartsWith("Opponents try to tackle you", Text("HintText"));
		RunTo(15);
		World.Step();
		// The right tapper and highlight replace the left tapper partway through the tutorial and
		// are gone again by z 30.
		Assert.True(Shown("RightTapper") && Shown("Highlight"));
		Assert.False(Shown("LeftTapper"));
		RunTo(30);
		World.Step();
		Assert.False(Shown("RightTapper"));
		PlayManager.instance.power = 0;
		World.Step();
		Assert.Equal("If your power goes below zero, the game ends.", Text("HintText"));
		Opponent();
		World.Run(1.2f);
		// A tutorial game pays a fixed 100, labelled "First Game", and offers only Train.
		Assert.Equal("Great!", Text("EndGameYardsText"));
		Assert.Equal("100", Text("EarningsText"));
		Assert.Equal("First Game", Text("Panel1Text"));
		Assert.Equal(100, game.earnings);
		Assert.True(Shown("TrainButton"));
		Assert.False(Shown("Yards") || Shown("UpperPlayButton") || Shown("LowerPlayButton") || Shown("BackButton"));
		Assert.Equal(TutorialManager.GameState.GamePlayed, TutorialManager.instance.getState());
		Escape();
		Assert.Equal("Menu", World.sceneName);
	}

	[Fact]
	public void Fps_TheLabelShows_AndTheAverageIsSentOnce() {
		Start("Play");
		World.Run(11);
		Assert.Contains("PREVIEW VERSION!", GUI.labels.Single());
		// Eleven seconds of play print the FPS event exactly once.
		Assert.Single(printed.ToString().Split('\n'), l => l.StartsWith("Tapjoy: event FPS Play"));
	}
}
