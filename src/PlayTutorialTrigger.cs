/*
 * Tutorial trigger zones: when a collider enters one, its hint is shown and animated, an optional
 * object is highlighted, and an optional method named in triggerAction is called on this
 * component. All zones share the tapper swap through static fields.
 */
using UnityEngine;

public class PlayTutorialTrigger : MonoBehaviour {
	
	public string hintText;
	public string triggerAction;
	public GameObject highlight;
	public bool destroy = true;
	
	private TutorialManager tutorialManager;
	/// <summary>
	/// Static so that every zone shares one reference, because GameObject.Find cannot find
	/// RightTapper after the first zone has deactivated it.
	/// </summary>
	private static GameObject rightTapper;
	private static PlayManager playManager;
	
	public void Start() {
		tutorialManager = TutorialManager.instance;
		tutorialManager.showHint("To move forward, tap in the left half of the scren.");
		if (rightTapper == null) {
			rightTapper = GameObject.Find("RightTapper");
			rightTapper.SetActive(false);
		}
		if (playManager == null) {
			playManager = PlayManager.instance;
		}
	}

	void Update () {
		Debug.Log("!Power" + playManager.power);
		// Every zone still present shows the final hint and destroys itself once power is exactly
		// 0.
		if (playManager.power == 0) {
			Debug.Log("Power" + playManager.power);
			tutorialManager.showHint("If your power goes below zero, the game ends.");
			tutorialManager.Animate();
			Destroy(gameObject);

		} 
	}
	
	void OnTriggerEnter (Collider other) {
		tutorialManager.showHint(hintText);
		tutorialManager.Animate();
		if (highlight != null) {
			tutorialManager.highlight(highlight);
		}
		// Invoke calls the named method, such as ShowRightTapper, on this component; that method
		// then handles destroy itself.
		if (! triggerAction.Equals(string.Empty)) {
			Invoke(triggerAction, 0f);
		} else {
			if (destroy) {
				Destroy(gameObject);
			}
		}
	}

	public void ShowRightTapper() {
		GameObject.Find("LeftTapper").SetActive(false);
		rightTapper.SetActive(true);
		if (destroy) {
			Destroy(gameObject);
		}
	}

	public void HideRightTapper() {
		rightTapper.SetActive(false);
		if (destroy) {
			Destroy(gameObject);
		}
	}
}
