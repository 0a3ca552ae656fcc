using System;
using System.IO;
using System.Reflection;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install would: its own saved prefs, an empty world, what the
/// stand-ins print captured. The scenes are the ones example/ builds.
/// </summary>
public abstract class GameTest {
	protected readonly StringWriter printed = new StringWriter();

	protected GameTest() {
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"));
		Scenes.Register();
		Console.SetOut(printed);
		AudioSource.played.Clear();
	}

	protected static GameManager game { get { return GameManager.instance; } }
	protected static Transform runner { get { return PlayerController.instance.transform; } }

	/// <summary>Starts the program afresh, as after a restart (the saved prefs stay), in the menu and then the scene.</summary>
	protected void Start(string scene = "Menu") {
		World.Reset();
		// A static of GameManager's, which a new process would start at zero, and Tapjoy, which it would find unconnected.
		typeof(GameManager).GetField("_earnings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		typeof(Tapjoy).GetProperty("IsConnected").SetValue(null, false);
		Load("Menu");
		if (scene != "Menu") Load(scene);
	}

	protected static void Load(string scene) {
		Application.LoadLevel(scene);
		World.Run(0.1f);
	}

	protected static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
	protected static bool Shown(string name) { return GameObject.Find(name) != null; }

	protected static void Click(string name) {
		GameObject.Find(name).GetComponent<Button>().onClick();
		World.Run(0.1f);
	}

	protected static void Escape() {
		Input.key = KeyCode.Escape;
		World.Run(0.1f);
	}

	protected static void Tap(bool left, int count = 1) {
		for (int i = 0; i < count; i++) {
			Input.tap = true;
			Input.mousePosition = new Vector3(left ? 100 : 1000, 500, 0);
			World.Run(0.1f);
		}
	}

	protected static void RunTo(float z, float x = 0) {
		runner.position = new Vector3(x, 0, z);
		World.Step();
	}

	/// <summary>Puts an opponent where the runner is, for a contact in the next frame.</summary>
	protected static GameObject Opponent(float zAhead = 0) {
		return (GameObject)UnityEngine.Object.Instantiate(PlayManager.instance.hostilePlayers[0], runner.position + new Vector3(0, 0, zAhead), Quaternion.identity);
	}
}
