using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton that walks a new player through the first game, the first training and the
/// first earnings. Its hint panel lives on its own object, so hints show in every scene.
/// </summary>
public class TutorialManager : MonoBehaviour {

	public enum HintTrigger { GameStarted, GamePlayed, EarningsCollected }
	public enum GameState { Start, GamePlayed, Done }

	public static TutorialManager instance = null;

	public GameObject hintPanel;
	public Text hintText;
	public Animator hintAnimator;
	public GameObject highlightMarker;

	private GameState state;

	void Awake() {
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
		// Saved so that a restarted game does not play the tutorial again.
		state = (GameState) PlayerPrefs.GetInt("TutorialState", (int) GameState.Start);
		hideHint();
	}

	public GameState getState() {
		return state;
	}

	public void Trigger(HintTrigger trigger) {
		if (state == GameState.Start && trigger == HintTrigger.GameStarted) {
			showHint("Tap Play for your first game.");
		} else if (state == GameState.Start && trigger == HintTrigger.GamePlayed) {
			setState(GameState.GamePlayed);
			showHint("Tap Train and spend your coins on speed and power.");
		} else if (state == GameState.GamePlayed && trigger == HintTrigger.EarningsCollected) {
			setState(GameState.Done);
			showHint("Your earnings keep coming while you are away. Come back later for more.");
		} else if (trigger == HintTrigger.GameStarted) {
			// A hint left over from an earlier scene does not stay on the menu.
			hideHint();
		}
	}

	private void setState(GameState newState) {
		state = newState;
		PlayerPrefs.SetInt("TutorialState", (int) state);
	}

	public void showHint(string text) {
		hintText.text = text;
		hintPanel.SetActive(true);
	}

	public void hideHint() {
		hintPanel.SetActive(false);
		highlightMarker.SetActive(false);
	}

	public bool isHintDisplayed() {
		return hintPanel.activeSelf;
	}

	public void Animate() {
		hintAnimator.Play("show");
	}

	public void highlight(GameObject target) {
		highlightMarker.transform.position = target.transform.position;
		highlightMarker.SetActive(true);
	}
}
