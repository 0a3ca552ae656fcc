/*
 * Replaces the end screen and the Escape handling for the tutorial run, while keeping
 * PlayManager's setup, yard counting and enemy spawning.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayTutorialManager : PlayManager
{
	/// <summary>
	/// Hides the base method by name instead of overriding it. Earnings are fixed at 100 and saved
	/// through GameManager, and none of the play or back buttons remain.
	/// </summary>
	public void EndOfGameShowdown()
	{
		SwitchToEndgameMode();
		GameObject.Find ("EndGameYardsText").GetComponent<Text>().text = "Great!";
		GameObject.Find ("EarningsText").GetComponent<Text>().text = "100";
		
		GameObject.Find ("Panel1Text").GetComponent<Text>().text = "First Game";
		GameObject.Find("Panel1Prize").GetComponent<Text>().text = "100$";
		
		GameObject.Find ("Yards").SetActive(false);
		gameManager.earnings = 100;
		gameManager.SaveEarningsAndTimeToVault();
		GameObject.Find ("UpperPlayButton").SetActive(false);
		GameObject.Find ("BackButton").SetActive(false);
		GameObject.Find ("LowerPlayButton").SetActive(false);

		TutorialManager tutorialManager = TutorialManager.instance;
		tutorialManager.Trigger(TutorialManager.HintTrigger.GamePlayed);
	}
	/// <summary>
	/// Escape goes straight to the menu with no end screen.
	/// </summary>
	new void Update() {
		countYards();
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.LoadLevel("Menu");
		}
	}
}
