using UnityEngine;

/// <summary>
/// The runner: taps in the left half of the screen speed it up, taps in the right half switch it to
/// the other side of the field, and every opponent it runs into costs one power.
/// </summary>
public class PlayerController : MonoBehaviour {

	public static PlayerController instance = null;

	public float tapAcceleration = 3f;
	public float deceleration = 4f;
	public float baseTopSpeed = 6f;
	public float topSpeedPerLevel = 2f;
	public float sideX = 1.6f;
	public string opponentTag = "Opponent";

	private float speed;
	private bool stopped;

	public float normalizedSpeed {
		get { return speed / topSpeed(); }
	}

	void Awake() {
		instance = this;
	}

	private float topSpeed() {
		return baseTopSpeed + topSpeedPerLevel * PlayManager.instance.speed;
	}

	void Update() {
		if (stopped) {
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			if (Input.mousePosition.x < Screen.width / 2) {
				speed = Mathf.Min(speed + tapAcceleration, topSpeed());
			} else {
				// The two sides are where PlayManager.InstantiateEnemies places opponents.
				transform.position = new Vector3(transform.position.x < 0 ? sideX : -sideX, transform.position.y, transform.position.z);
			}
		}
		speed = Mathf.Max(speed - deceleration * Time.deltaTime, 0f);
		transform.position += new Vector3(0, 0, speed * Time.deltaTime);
	}

	void OnTriggerEnter(Collider other) {
		if (stopped || other.gameObject.tag != opponentTag) {
			return;
		}
		PlayManager.instance.power -= 1;
		// The tutorial states the rule: below zero power the game ends.
		if (PlayManager.instance.power < 0) {
			Stop();
			PlayManager.instance.Tackled();
		}
	}

	public void Stop() {
		stopped = true;
		speed = 0f;
	}
}
