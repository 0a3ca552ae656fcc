/*
 * Runs one play scene, with a static instance that other scripts use to reach it. Awake copies
 * speed and power from GameManager, so the run works on its own copies. Each frame Update derives
 * yards from the player's z position and fires the touchdown and best-distance banners, while the
 * UpdateUI coroutine refreshes the header ten times a second. InstantiateEnemies spawns defenders
 * in a number that follows a density rising with each call and each touchdown. A tackle or Escape
 * ends the run once, and EndOfGameShowdown reports the result to GameManager and fills the
 * end-screen panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityStandardAssets.ImageEffects;

public class PlayManager : MonoBehaviour {

	public static PlayManager instance = null;

	public int yards;
	public int power;
	public int speed;
	public AudioClip chaching;
	public GameObject[] hostilePlayers;
	public Sprite endgameTouchdownIcon;
	public Sprite endgameBestIcon;
	public Sprite endgamePresentIcon;
	/// <summary>
	/// True while the run is on; Tackled and Escape clear it so the end of the game is handled only
	/// once.
	/// </summary>
	public bool running = true;

	protected GameManager gameManager;
	private SoundManager soundManager;
	private PlayerController player;
	private Text speedText;
	private Text powerText;
	private Text yardsText;
	private Image speedCircle;
	private Image powerCircle;
	private GameObject tdPanel;
	private Animator tdAnimator;
	private GameObject hsPanel;
	private Animator hsAnimator;
	private DepthOfFieldDeprecated dof;
	private GameObject headerPanel;
	private GameObject effectFootball;
	private GameObject endGamePanel;
	private int lastYards;
	private int touchdowns;
	/// <summary>
	/// Enemies per InstantiateEnemies call, kept as a float and compared against the loop index; it
	/// stays between 1 and 5.
	/// </summary>
	private float density = 1f;
	/// <summary>
	/// Limits the best-distance banner to one showing per run.
	/// </summary>
	private bool bestDistanceProcessed;

	void Awake() {
		// The first instance keeps the static slot, and any later one destroys its own object.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		gameManager = GameManager.instance;
		power = gameManager.power;
		speed = gameManager.speed;
	}

	protected void Start() {
		soundManager = SoundManager.instance;
		player = PlayerController.instance;
		headerPanel = GameObject.Find("HeaderPanel");
		speedText = GameObject.Find("SpeedText").GetComponent<Text>();
		powerText = GameObject.Find("PowerText").GetComponent<Text>();
		yardsText = GameObject.Find("YardsText").GetComponent<Text>();
		speedCircle = GameObject.Find("SpeedCircle").GetComponent<Image>();
		powerCircle = GameObject.Find("PowerCircle").GetComponent<Image>();
		effectFootball = GameObject.Find("EffectFootball");
		effectFootball.SetActive(false);
		endGamePanel = GameObject.Find("EndGamePanel");
		endGamePanel.SetActive(false);

		dof = GameObject.Find("MainCamera").GetComponent<DepthOfFieldDeprecated>();
		dof.enabled = false;

		tdPanel = GameObject.Find("TDPanel");
		tdAnimator = tdPanel.GetComponent<Animator>();
		tdPanel.SetActive(false);
		hsPanel = GameObject.Find("HSPanel");
		hsAnimator = hsPanel.GetComponent<Animator>();
		hsPanel.SetActive(false);
		StartCoroutine("UpdateUI");
	}

	void Update() {
		countYards();
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// The first Escape ends the run and shows the end screen; Escape on that screen
			// returns to the menu.
			if (running == true) {
				running = false;
				player.Stop();
				EndOfGameShowdown();
			} else {
				Application.LoadLevel("Menu");
			}
		}
	}

	protected void countYards() {
		// The cast truncates toward zero: z = 195 gives (195 + 5) / 2 = 100 yards. Checks run only
		// when the value changes, so each multiple of 100 triggers one touchdown as it is crossed.
		// The best-distance banner needs more than 50 yards, a run beyond the stored best, and a
		// stored best other than 0, so a first-ever run shows none.
		yards = (int) ((player.transform.position.z + 5) / 2);
		if (lastYards != yards) {
			lastYards = yards;
			if (yards > 0 && yards % 100 == 0) {
				processTouchdown();
			}
			if (yards > 50 && yards > gameManager.bestDistance && gameManager.bestDistance != 0 && ! bestDistanceProcessed) {
				processBestDistance();
				bestDistanceProcessed = true;
			}
		}
	}

	void processTouchdown() {
		tdPanel.SetActive(true);
		tdAnimator.Play("initial");
		soundManager.PlaySingle(chaching);
		touchdowns++;
		// Each touchdown raises the enemy density to at least 1 + 0.5 per touchdown, capped at 5;
		// a density already built up by the tiles stays. Example: 3 touchdowns give at least 2.5.
		density = Mathf.Max(density, 1f + 0.5f * touchdowns);
		if (density > 5) density = 5;
		// Reported on every touchdown; the result is ignored.
		Social.ReportProgress("ACHIEVEMENT_TOUCHDOWN_ID", 100.0f, (bool success) => {
		});
	}

	void processBestDistance() {
		hsPanel.SetActive(true);
		hsAnimator.Play("initial");
		soundManager.PlaySingle(chaching);
	}

	IEnumerator UpdateUI() {
		while (true) {
			speedText.text = string.Empty + speed;
			yardsText.text = string.Empty + yards;
			// Negative power shows no number, and zero turns the label red for the rest of the
			// run. The ring is current power over GameManager's starting value: 30 of 60 fills
			// 0.5.
			powerText.text = power < 0 ? string.Empty : string.Empty + power;
			if (power == 0) {
				powerText.color = Color.red;
			}
			powerCircle.fillAmount = (float) power / gameManager.power;
			speedCircle.fillAmount = player.normalizedSpeed;
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void InstantiateEnemies(float zOffset) {
		if (Debug.isDebugBuild) {
			Debug.Log("Density " + density);
		}
		// The int index is compared with the float density, so 2.5 spawns 3 enemies. They start at
		// zOffset + 17 and are spaced 17 / (density + 1) apart, about 4.86 units for 2.5, each in
		// a random lane at x = ±1.6. Afterwards density rises by 0.5 per call until it reaches 5.
		for (int i = 0; i < density; i++) {
			Instantiate(
				hostilePlayers[Random.Range(0, hostilePlayers.Length)],
				new Vector3((Random.value >= 0.5) ? -1.6f : 1.6f, 0, zOffset + 17 + i * (17f / (density + 1f)) ),
				Quaternion.identity
			);
		}
		if (density < 5) {
			density += 0.5f;
		}
	}

	public void Tackled() {
		// The guard stops a second tackle from scheduling another end screen; the end screen
		// appears one second later.
		if (running) {
			running = false;
			Invoke("EndOfGameShowdown", 1f);
		}
	}

	public void EndOfGameShowdown() {
		SwitchToEndgameMode();
		GameObject.Find ("EndGameYardsText").GetComponent<Text>().text = string.Empty + yards;
		// Runs once per run, because both callers clear running first; GameManager returns the
		// earnings breakdown.
		GameManager.GameInfo info = gameManager.gameEnded(yards, touchdowns);
		GameObject.Find ("EarningsText").GetComponent<Text>().text = string.Empty + info.earnings;

		GameObject.Find ("Panel1Text").GetComponent<Text>().text = yards + " Yards";
		GameObject.Find("Panel1Prize").GetComponent<Text>().text = info.yardEarnings + "$";
		// Panel 1 always holds yards. The touchdown, best-distance and misc rows take the next
		// free panel in that order, so shown panels have no gaps: with no touchdowns but a best
		// distance, the best-distance row goes into panel 2.
		int panelCount = 2;
		if (touchdowns > 0) {
			GameObject.Find ("Panel" + panelCount + "Text").GetComponent<Text>().text = touchdowns == 1 ? "Touchdown" : touchdowns + " Touchdowns";
			GameObject.Find("Panel" + panelCount + "Prize").GetComponent<Text>().text = info.touchDownEarnings + "$";
			GameObject.Find("Panel" + panelCount + "Image").GetComponent<Image>().sprite = endgameTouchdownIcon;
			panelCount++;
		}
		if (info.bestDistanceEarnings > 0) {
			GameObject.Find ("Panel" + panelCount + "Text").GetComponent<Text>().text = "Best Distance";
			GameObject.Find ("Panel" + panelCount + "Prize").GetComponent<Text>().text = info.bestDistanceEarnings + "$";
			GameObject.Find ("Panel" + panelCount + "Image").GetComponent<Image>().sprite = endgameBestIcon;
			panelCount++;
		}
		if (info.miscEarnings > 0) {
			GameObject.Find ("Panel" + panelCount + "Text").GetComponent<Text>().text = info.miscEarningText;
			GameObject.Find ("Panel" + panelCount + "Prize").GetComponent<Text>().text = info.miscEarnings + "$";
			GameObject.Find ("Panel" + panelCount + "Image").GetComponent<Image>().sprite = endgamePresentIcon;
			panelCount++;
		}
		// If something can be bought, Train and the lower Play button remain; otherwise the upper
		// Play and Back buttons remain.
		if (gameManager.canWeBuySomething()) {
			GameObject.Find ("UpperPlayButton").SetActive(false);
			GameObject.Find ("BackButton").SetActive(false);
		} else {
			GameObject.Find ("TrainButton").SetActive(false);
			GameObject.Find ("LowerPlayButton").SetActive(false);
		}
	}

	protected void SwitchToEndgameMode() {
		dof.enabled = true;
		headerPanel.SetActive(false);
		tdPanel.SetActive(false);
		hsPanel.SetActive(false);
		// The effect football's z is shifted by the player's z, which keeps its original offset
		// relative to where the run ended.
		effectFootball.transform.position = new Vector3(effectFootball.transform.position.x, effectFootball.transform.position.y, effectFootball.transform.position.z + player.transform.position.z);
		effectFootball.SetActive(true);
		endGamePanel.SetActive(true);
	}

	public void NewGame(Button button) {
		button.interactable = false;
		Application.LoadLevel("Play");
	}

	public void Train(Button button) {
		button.interactable = false;
		Application.LoadLevel("Train");
	}

	public void Back(Button button) {
		button.interactable = false;
		Application.LoadLevel("Menu");
	}

}
