/*
 * Drives the game from standard input: it registers the scene builders, loads Menu, runs one frame
 * so the menu scripts get Start, connects Tapjoy, then takes one command per line until quit, end
 * of input or Application.Quit. Each command sets input for one frame or presses a button, then
 * advances simulated time with World.Run, and show prints what the world holds at that moment.
 */
using System;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the menu, connects Tapjoy as its plugin does on start, and runs frames
/// from the commands typed on standard input.
/// </summary>
public static class Program {

	public static void Main() {
		Scenes.Register();
		World.Load("Menu");
		World.Step();
		Tapjoy.Connect();
		string line;
		// World.quit is set by Application.Quit, so a script can end this loop as well as the quit
		// command.
		while (!World.quit && (line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			if (!Command(words))
				Console.WriteLine("commands: tap left [N], tap right [N], key escape, click NAME, wait SECONDS, show, quit");
		}
	}

	static bool Command(string[] words) {
		string argument = words.Length > 1 ? words[1] : null;
		if (words[0] == "tap" && (argument == "left" || argument == "right")) {
			int count = words.Length > 2 ? int.Parse(words[2]) : 1;
			for (int i = 0; i < count && !World.quit; i++) {
				// Input is cleared after every Step, so each tap lasts only the first of the
				// roughly six frames in a 0.1-second run.
				Input.tap = true;
				// On the 1080 by 1920 screen this is x 270 or 810 against PlayerController's split
				// at 540, with y 960.
				Input.mousePosition = new Vector3(Screen.width * (argument == "left" ? 0.25f : 0.75f), Screen.height / 2, 0);
				World.Run(0.1f);
			}
		} else if (words[0] == "key" && argument == "escape") {
			Input.key = KeyCode.Escape;
			World.Run(0.1f);
		} else if (words[0] == "click" && argument != null) {
			GameObject found = GameObject.Find(argument);
			Button button = found == null ? null : found.GetComponent<Button>();
			// Find only sees active objects, and a button whose handler set interactable to false
			// can't be clicked again.
			if (button == null || !button.interactable) {
				Console.WriteLine("can't click " + argument);
			} else {
				button.onClick();
				World.Run(0.1f);
			}
		} else if (words[0] == "wait" && argument != null) {
			World.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
		} else if (words[0] == "show") {
			Show();
		} else {
			return false;
		}
		return true;
	}

	static void Show() {
		Console.WriteLine("Scene: " + World.sceneName);
		foreach (GameObject g in World.Active())
			if (g.GetComponent<Text>() != null)
				Console.WriteLine(g.name + ": " + g.GetComponent<Text>().text);
		foreach (string label in GUI.labels)
			Console.WriteLine("Label: " + label);
		Console.WriteLine("Sounds: " + string.Join(", ", AudioSource.played));
		AudioSource.played.Clear();
		// The static instance outlives the Play scene, but == makes a destroyed runner equal null,
		// so this prints only while a runner exists.
		if (PlayerController.instance != null)
			Console.WriteLine("Runner z: " + PlayerController.instance.transform.position.z.ToString("0.0"));
	}
}
