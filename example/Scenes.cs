/*
 * Builds every scene in code for World.Load: Register maps each scene name to a builder, and each
 * builder makes named GameObjects, adds the scripts and fills the fields those scripts expect.
 * Small helpers make plain objects, text labels, buttons wired to a handler, box colliders and
 * placeholder clips. Play and Tutorial share Field, which adds tutorial triggers and scripted
 * opponents when its flag is set. Builders run with waking deferred, so fields set after
 * AddComponent are already in place when Awake runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds each scene's objects in code, as Unity's scene files would: the names the scripts look
/// up, their components and the fields set in the inspector. Art and sound are blank placeholders.
/// </summary>
public static class Scenes {

	public static void Register() {
		World.scenes["Menu"] = Menu;
		World.scenes["Tutorial"] = () => Field(true);
		World.scenes["Play"] = () => Field(false);
		World.scenes["Train"] = Train;
	}

	static GameObject Make(string name, GameObject parent = null, float x = 0, float z = 0) {
		GameObject g = new GameObject(name);
		// Parenting comes before the position is set, so x and z are world coordinates: the Hand
		// at -1.3, -4.8 under the Runner at -1.6, -5 ends up 0.3 to the right of it and 0.2 ahead.
		if (parent != null) g.transform.parent = parent.transform;
		g.transform.position = new Vector3(x, 0, z);
		return g;
	}

	static Text Label(string name, GameObject parent = null, string text = "") {
		Text label = Make(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>The caption stands on the button itself, so that the host's show lists it.</summary>
	static GameObject Button(string name, GameObject parent, string caption, Action<Button> handler) {
		GameObject g = Label(name, parent, caption).gameObject;
		Button button = g.AddComponent<Button>();
		// The closure passes in this very Button, so a handler can change the button that was
		// clicked, as TrainManager.Back does with interactable.
		button.onClick = () => handler(button);
		return g;
	}

	static Collider Box(GameObject g, bool trigger, float width, float depth) {
		Collider box = g.AddComponent<Collider>();
		box.isTrigger = trigger;
		// A centre one unit up and a height of two make the box span y 0 to 2 from the object's
		// origin; World's physics reports a pair only when at least one of the two boxes is a
		// trigger.
		box.center = new Vector3(0, 1, 0);
		box.size = new Vector3(width, 2, depth);
		return box;
	}

	static AudioClip[] Clips(params string[] names) {
		return Array.ConvertAll(names, n => new AudioClip(n));
	}

	static void Menu() {
		Make("GameManager").AddComponent<GameManager>();

		GameObject sound = Make("SoundManager");
		SoundManager soundManager = sound.AddComponent<SoundManager>();
		soundManager.efxSource = sound.AddComponent<AudioSource>();
		soundManager.musicSource = sound.AddComponent<AudioSource>();
		soundManager.menuMusic = new AudioClip("menu music");

		GameObject tutorial = Make("TutorialManager");
		TutorialManager tutorialManager = tutorial.AddComponent<TutorialManager>();
		// TutorialManager.Awake hides the hint panel and the highlight marker, so both must be set
		// before the scene's objects are woken once this builder returns.
		tutorialManager.hintPanel = Make("HintPanel", tutorial);
		tutorialManager.hintAnimator = tutorialManager.hintPanel.AddComponent<Animator>();
		tutorialManager.hintText = Label("HintText", tutorialManager.hintPanel);
		tutorialManager.highlightMarker = Make("Highlight", tutorial);

		MenuManager menu = Make("MenuManager").AddComponent<MenuManager>();
		menu.buttonClick = new AudioClip("click");
		menu.coins = Clips("coins 1", "coins 2", "coins 3");
		menu.chaChing = new AudioClip("cha-ching");

		GameObject stats = Make("StatsPanel");
		Label("EarningsText", stats);
		Label("SpeedText", stats);
		Label("PowerText", stats);
		Label("DailyEarningsText");
		Make("Player").AddComponent<Animation>();
		Make("MenuFootball");
		Button("PlayButton", null, "Play", menu.Play);
		Button("TrainButton", null, "Train", menu.Train);
		Button("LeaderboardsButton", null, "Leaderboards", menu.Leaderboards);
		Button("EarnButton", null, "Earn", menu.Earn);

		GameObject money = Make("TheMoney");
		GameObject moneyButton = null;
		// moneyButton is declared first so the lambda can refer to it; the lambda reads it at
		// click time, after the assignment, and hands the handler the GameObject rather than the
		// Button.
		moneyButton = Button("MoneyButton", money, "Collect", b => menu.ClickTheMoney(moneyButton));
		Make("CoinEnsemble", money);
		Label("TheMoneyText", money);
		// Two objects share the name TheMoneyText; GameObject.Find walks the roots in the order
		// they were made, so a lookup by name alone gives the one under TheMoney.
		Label("TheMoneyText", Make("TheGold"));
	}

	/// <summary>Play and Tutorial: the same field, with PlayTutorialManager and the tutorial's objects in the tutorial.</summary>
	static void Field(bool tutorial) {
		GameObject managerObject = Make(tutorial ? "PlayTutorialManager" : "PlayManager");
		PlayManager manager = tutorial ? managerObject.AddComponent<PlayTutorialManager>() : managerObject.AddComponent<PlayManager>();
		manager.chaching = new AudioClip("cha-ching");
		manager.endgameTouchdownIcon = new Sprite("touchdown icon");
		manager.endgameBestIcon = new Sprite("best icon");
		manager.endgamePresentIcon = new Sprite("present icon");

		// The opponent is a prefab, outside the world, so it neither runs nor collides until
		// World.Instantiate copies it with its components and public fields.
		GameObject opponent = Opponent(World.Prefab("Opponent"));
		opponent.AddComponent<HostilePlayer>();
		manager.hostilePlayers = new GameObject[] { opponent };

		GameObject runner = Make("Runner", null, -1.6f, -5);
		runner.AddComponent<PlayerController>();
		// The runner's box is a trigger and the opponents' boxes are not, so each runner and
		// opponent pair that overlaps gets OnTriggerEnter.
		Box(runner, true, 1, 1);
		GameObject hand = Make("Hand", runner, -1.3f, -4.8f);
		hand.tag = "Hand";
		Make("Football").AddComponent<BallController>();

		GameObject camera = Make("MainCamera", null, 0, -10);
		camera.AddComponent<DepthOfFieldDeprecated>();
		camera.AddComponent<FollowsPlayer>().player = runner;
		camera.AddComponent<FPSDisplay>();
		Make("FPSSampler").AddComponent<FPSSampler>().sceneName = tutorial ? "Tutorial" : "Play";

		GameObject header = Make("HeaderPanel");
		Label("SpeedText", header);
		Label("PowerText", header);
		Label("YardsText", header);
		Make("SpeedCircle", header).AddComponent<Image>();
		Make("PowerCircle", header).AddComponent<Image>();
		Make("EffectFootball", null, 0, 3);
		GameObject td = Make("TDPanel");
		td.AddComponent<Animator>();
		Label("TDText", td, "Touchdown!");
		GameObject hs = Make("HSPanel");
		hs.AddComponent<Animator>();
		Label("HSText", hs, "New best distance!");

		GameObject end = Make("EndGamePanel");
		Label("EndGameYardsText", end);
		Label("Yards", end, "Yards");
		Label("EarningsText", end);
		for (int i = 1; i <= 4; i++) {
			Label("Panel" + i + "Text", end);
			Label("Panel" + i + "Prize", end);
			Make("Panel" + i + "Image", end).AddComponent<Image>();
		}
		Button("UpperPlayButton", end, "Play", manager.NewGame);
		Button("LowerPlayButton", end, "Play", manager.NewGame);
		Button("TrainButton", end, "Train", manager.Train);
		Button("BackButton", end, "Back", manager.Back);

		// 20 units a tile; every tenth tile, 200 units or 100 yards on, is the end zone.
		GameObject tile = World.Prefab("Field");
		GameObject endZone = World.Prefab("EndZone");
		// The triggers are added to the prefabs before any copy is made, so every copy carries
		// one; changeTile points outside the copied tree, so a copy still refers to the other
		// prefab itself.
		Tile(tile, 9, endZone);
		Tile(endZone, 1, tile);
		// The live first tile at z 0 gets repeat 10 where the field prefab has 9.
		Tile(Make("Field"), 10, endZone);

		if (tutorial) {
			Label("LeftTapper", null, "Tap here to run");
			GameObject rightTapper = Make("RightTapper");
			rightTapper.AddComponent<Text>().text = "Tap here to switch sides";
			Hint(5, "Opponents try to tackle you. Each one costs you a power.", string.Empty, null).destroy = false;
			Hint(15, "Tap in the right half of the screen to switch sides.", "ShowRightTapper", rightTapper);
			Hint(30, "Well done! Now run as far as you can.", "HideRightTapper", null);
			// Two scripted opponents on the right side, at z 50 and 70, get the same tag and box
			// as the prefab opponent.
			Opponent(Make("ForwardRunner", null, 1.6f, 50)).AddComponent<ForwardRunner>();
			Opponent(Make("ForwardRunnerWithATwist", null, 1.6f, 70)).AddComponent<ForwardRunnerWithATwist>();
		}
	}

	/// <summary>What every opponent has: the tag PlayerController knows it by, its animations and its body.</summary>
	static GameObject Opponent(GameObject g) {
		// The tag has to match PlayerController.opponentTag, whose default is Opponent, or
		// contacts cost no power.
		g.tag = "Opponent";
		g.AddComponent<Animation>();
		Box(g, false, 1, 1);
		return g;
	}

	static void Tile(GameObject root, int repeat, GameObject changeTile) {
		// The trigger is a child at the tile's origin, 6 wide and 0.5 deep, so it moves with the
		// tile and with each copy of it.
		GameObject trigger = Make("Trigger", root);
		FieldContinuity continuity = trigger.AddComponent<FieldContinuity>();
		continuity.repeat = repeat;
		continuity.changeTile = changeTile;
		Box(trigger, true, 6, 0.5f);
	}

	static PlayTutorialTrigger Hint(float z, string text, string action, GameObject highlight) {
		// Each hint is a thin trigger strip across the field at z, which the runner's box crosses
		// as it runs forward.
		GameObject g = Make("TutorialTrigger", null, 0, z);
		Box(g, true, 6, 0.5f);
		PlayTutorialTrigger trigger = g.AddComponent<PlayTutorialTrigger>();
		trigger.hintText = text;
		trigger.triggerAction = action;
		trigger.highlight = highlight;
		return trigger;
	}

	static void Train() {
		// TrainManager.Start finds these labels by name in the first frame after the load, so each
		// name here must match its lookup exactly.
		TrainManager train = Make("TrainManager").AddComponent<TrainManager>();
		train.buttonClick = new AudioClip("click");
		train.coins = Clips("coins 1", "coins 2", "coins 3");
		Label("EarningsText");
		Label("SpeedText");
		Label("PowerText");
		Label("SpeedCostText");
		Label("PowerCostText");
		Label("DailyEarningsText");
		Button("SpeedButton", null, "Buy speed", train.UpgradeSpeed);
		Button("PowerButton", null, "Buy power", train.UpgradePower);
		Button("BackButton", null, "Back", train.Back);
	}
}
