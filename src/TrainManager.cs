/*
 * Runs the Train scene: Start looks up six texts by name and fills them from GameManager, the
 * speed and power buttons buy one level when the coins cover its cost, and Back or Escape load
 * Menu. Coins, levels and costs all live in GameManager, so after each purchase Bought plays a
 * coin sound and UpdateUI reads them again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Train scene controller: shows the coins, the levels and the next costs, and buys a level of
/// speed or power when the coins cover it.
/// </summary>
public class TrainManager : MonoBehaviour {

	public AudioClip buttonClick;
	public AudioClip[] coins;

	private GameManager gameManager;
	private SoundManager soundManager;
	private Text earningsText;
	private Text speedText;
	private Text powerText;
	private Text speedCostText;
	private Text powerCostText;
	private Text dailyEarningsText;

	/// <summary>
	/// Both singletons are set by the Menu scene's objects; SoundManager survives the load through
	/// DontDestroyOnLoad.
	/// </summary>
	void Start() {
		gameManager = GameManager.instance;
		soundManager = SoundManager.instance;
		earningsText = GameObject.Find("EarningsText").GetComponent<Text>();
		speedText = GameObject.Find("SpeedText").GetComponent<Text>();
		powerText = GameObject.Find("PowerText").GetComponent<Text>();
		speedCostText = GameObject.Find("SpeedCostText").GetComponent<Text>();
		powerCostText = GameObject.Find("PowerCostText").GetComponent<Text>();
		dailyEarningsText = GameObject.Find("DailyEarningsText").GetComponent<Text>();
		UpdateUI();
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.LoadLevel("Menu");
		}
	}

	public void UpgradeSpeed(Button button) {
		// The cost may equal the coins; when it is higher nothing happens, not even a sound.
		if (gameManager.getNextSpeedCost(1) <= gameManager.earnings) {
			gameManager.upgradeStats(1, 0);
			Bought();
		}
	}

	public void UpgradePower(Button button) {
		if (gameManager.getNextPowerCost(1) <= gameManager.earnings) {
			gameManager.upgradeStats(0, 1);
			Bought();
		}
	}

	public void Back(Button button) {
		soundManager.PlaySingle(buttonClick);
		// Turning the button off makes the host's click refuse it until the load, which takes
		// effect at the end of the frame.
		button.interactable = false;
		Application.LoadLevel("Menu");
	}

	private void Bought() {
		soundManager.RandomizeSfx(coins);
		UpdateUI();
	}

	void UpdateUI() {
		earningsText.text = string.Empty + gameManager.earnings;
		speedText.text = string.Empty + gameManager.speed;
		powerText.text = string.Empty + gameManager.power;
		speedCostText.text = gameManager.getNextSpeedCost(1) + "$";
		powerCostText.text = gameManager.getNextPowerCost(1) + "$";
		dailyEarningsText.text = String.Format("You are earning ${0} per day", gameManager.dailyEarnings);
	}
}
