/*
 * Drives the main menu scene. On Start it caches UI objects from the scene by name, shows the
 * player's stats, and starts a coroutine that may reveal a collectable earnings panel. Tapping
 * that panel (ClickTheMoney) credits passive earnings through GameManager and runs moneyFloat,
 * which animates the amount upward, then restores the stats panel with refreshed figures. It also
 * loads a Tapjoy offerwall placement and shows the Earn button once content is ready. After the
 * wall closes it polls the currency balance until GameManager reports an award through
 * MadeTapjoyMoney, which reuses the same float animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using TapjoyUnity;

public class MenuManager : MonoBehaviour {

	public AudioClip buttonClick;
	public AudioClip[] coins;
	public AudioClip chaChing;

	private Text earningsText;
	private Text dailyEarningsText;
	private Text speedText;
	private Text powerText;
	private Animation playerAnim;
	private GameObject earnButton;
	private GameObject leaderboardsButton;
	private GameObject ball;
	private GameObject theMoney;
	/// <summary>
	/// Panel shown for offerwall rewards; MadeTapjoyMoney also assigns it into theMoney.
	/// </summary>
	private GameObject theGold;
	private Text theMoneyText;
	private GameObject statsPanel;
	private GameManager gameManager;
	private TutorialManager tutorialManager;
	private SoundManager soundManager;
	/// <summary>
	/// Set by HandlePassiveEarnings; ClickTheMoney does nothing while it is false, so earnings can
	/// be collected only after a check has found some.
	/// </summary>
	private bool passiveEarnings;
	private TJPlacement earnPlacement;
	/// <summary>
	/// Stop flag for WaitingForTapjoyMoney: cleared when the offerwall closes and set by
	/// MadeTapjoyMoney.
	/// </summary>
	private bool tapjoyMoney;

	void Start() {
		gameManager = GameManager.instance;
		tutorialManager = TutorialManager.instance;
		soundManager = SoundManager.instance;
		earningsText = GameObject.Find("EarningsText").GetComponent<Text>();
		dailyEarningsText = GameObject.Find("DailyEarningsText").GetComponent<Text>();
		speedText = GameObject.Find("SpeedText").GetComponent<Text>();
		powerText = GameObject.Find("PowerText").GetComponent<Text>();
		playerAnim = GameObject.Find("Player").GetComponent<Animation>();
		ball = GameObject.Find("MenuFootball");
		earnButton = GameObject.Find("EarnButton");
		// GameObject.Find sees only active objects, so each reference is stored before its object
		// is deactivated; only HandlePlacementContentReady shows the Earn button again.
		earnButton.SetActive(false);
		leaderboardsButton = GameObject.Find("LeaderboardsButton");
		leaderboardsButton.SetActive(false);
		theMoney = GameObject.Find("TheMoney");
		theMoney.SetActive(false);
		theGold = GameObject.Find("TheGold");
		theGold.SetActive(false);
		statsPanel = GameObject.Find("StatsPanel");
		// Stats are written before the coroutine starts, because below level 50 it can call
		// ShowMeTheMoney in this same frame, and that clears the daily-earnings line.
		UpdateUIStats();
		tutorialManager.Trigger(TutorialManager.HintTrigger.GameStarted);
		soundManager.PlayMenuMusic();
		StartCoroutine("HandlePassiveEarnings");

		// If the SDK is already connected the placement is requested now; otherwise the request
		// waits for GameManager's OnTapjoyConnected event, which OnDisable unsubscribes.
		if (Tapjoy.IsConnected) {
			if (Debug.isDebugBuild) {
				Debug.Log("Tapjoy Is Connected");
			}
			TriggerLoadingOfferwall();
		} else {
			if (Debug.isDebugBuild) {
				Debug.Log("Tapjoy Is Not Connected");
			}
			gameManager.OnTapjoyConnected += TriggerLoadingOfferwall;
		}
		gameManager.OnMadeTapjoyMoney += MadeTapjoyMoney;

		// The stored flag defaults to 1, so automatic sign-in at launch happens only after an
		// earlier sign-in succeeded and stored 0. A failure stores 1 again, which stops automatic
		// attempts until a sign-in through the Leaderboards button succeeds.
		if (PlayerPrefs.GetInt("FailedLeaderboards", 1) == 0) {
			InitSocial();
			Social.localUser.Authenticate((bool success) => {
				if (!success) {
					PlayerPrefs.SetInt("FailedLeaderboards", 1);
				} else {
					PlayerPrefs.SetInt("FailedLeaderboards", 0);
			   	}
			});
		}

		// The leaderboards button appears only when GameManager reports that passive earnings
		// existed before; HandlePlacementContentReady applies the same condition to the Earn
		// button.
		if (! gameManager.weDidNotHavePassiveEarnings()) {
			leaderboardsButton.SetActive(true);
		}
	}

	/// <summary>
	/// Called right before each Authenticate call, so the Social API is served by the Play Games
	/// platform when sign-in runs.
	/// </summary>
	void InitSocial() {
		PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration());
		if (Debug.isDebugBuild) {
			PlayGamesPlatform.DebugLogEnabled = true;
		}
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();
	}

	/// <summary>
	/// Below player level 50 the device clock is trusted. From level 50 on, a time is fetched from
	/// a web service, and earnings are checked only if that time lies within 26 hours of the
	/// device's UTC time. For example, a device clock 30 hours ahead gives a difference of 30, so a
	/// hint is shown instead and nothing is credited. A failed download credits nothing and only
	/// logs an analytics event.
	/// </summary>
	IEnumerator HandlePassiveEarnings() {
		if (gameManager.getPlayerLevel() < 50) {
			passiveEarnings = gameManager.areThereAnyPassiveEarningsNow();
			if (passiveEarnings) {
				ShowMeTheMoney();
			}
		} else {
			WWW www = new WWW("http://www.timeapi.org/utc/now");
			// Wait until the download is done
			yield return www;
			if (www.error == null) {
				DateTime serverTime = DateTime.Parse(www.text);
				double hourDifference = Math.Abs((serverTime - DateTime.UtcNow).TotalHours);
				if (Debug.isDebugBuild) {
					Debug.Log("Server hour difference: " + hourDifference);
				}
				if (hourDifference < 26 ) {
					passiveEarnings = gameManager.areThereAnyPassiveEarningsNow();
					if (passiveEarnings) {
						ShowMeTheMoney();
					}
				} else {
					// The hint is shown only when no other hint is up, so it never replaces one.
					if (! tutorialManager.isHintDisplayed()) {
						Tapjoy.TrackEvent("IncorrectTime", 0);
						tutorialManager.showHint("The time and date are not correct on your device. Set the right time and date to continue getting your daily earnings.");
					}
				}
			} else {
				Tapjoy.TrackEvent("ErrorGettingTime", 0);
				if (Debug.isDebugBuild) {
					Debug.Log("Error getting time");
				}
			}
		}
	}

	/// <summary>
	/// The handlers are attached to static TJPlacement events, so they fire for any placement;
	/// OnDisable detaches them when the menu goes away.
	/// </summary>
	void TriggerLoadingOfferwall(){
		earnPlacement = TJPlacement.CreatePlacement("Earn");
		TJPlacement.OnContentReady += HandlePlacementContentReady;
		TJPlacement.OnContentShow += HandlePlacementContentShow;
		TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
		earnPlacement.RequestContent();
	}

	void Update() {
		// Unity reports the Android back key as Escape, so back quits the app from the menu.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	public void Play(Button button) {
		soundManager.PlaySingle(buttonClick);
		ball.SetActive(false);
		// The button is disabled so repeated taps cannot queue more scene loads; the tutorial
		// scene is chosen while the tutorial is still in its Start state.
		button.interactable = false;
		if (tutorialManager.getState() == TutorialManager.GameState.Start) {
			Application.LoadLevel("Tutorial");
		} else {
			Application.LoadLevel("Play");
		}
	}

	public void Train(Button button) {
		soundManager.PlaySingle(buttonClick);
		button.interactable = false;
		Application.LoadLevel("Train");
	}

	public void Leaderboards(Button button) {
		soundManager.PlaySingle(buttonClick);
		button.interactable = false;
		// The button stays disabled until sign-in ends, and every branch enables it again. Scores
		// are reported before the leaderboard UI opens.
		if (Social.localUser.authenticated) {
			uploadScores();
			Social.ShowLeaderboardUI();
			button.interactable = true;
		} else {
			InitSocial();
			Social.localUser.Authenticate((bool success) => {
				if (!success) {
					PlayerPrefs.SetInt("FailedLeaderboards", 1);
					button.interactable = true;
				} else {
					uploadScores();
					PlayerPrefs.SetInt("FailedLeaderboards", 0);
					Social.ShowLeaderboardUI();
					button.interactable = true;
			    }
			});
		}
	}

	private void uploadScores() {
		// The results of both reports are ignored.
		Social.ReportScore(gameManager.bestDistance, "LEADERBOARD_BEST_DISTANCE_ID", (bool success) => {});
		Social.ReportScore(gameManager.dailyEarnings, "LEADERBOARD_DAILY_EARNINGS_ID", (bool success) => {});
	}

	public void Earn(Button button) {
		soundManager.PlaySingle(buttonClick);
		button.interactable = false;
		// The button is made active only by HandlePlacementContentReady, which runs after
		// TriggerLoadingOfferwall has created earnPlacement. After this tap it stays
		// non-interactable until the next content-ready callback.
		earnPlacement.ShowContent();
	}

	/// <summary>
	/// Hides the stats and shows the collectable panel; the daily-earnings line is cleared so that
	/// ClickTheMoney can reuse it for the collected period.
	/// </summary>
	public void ShowMeTheMoney() {
		statsPanel.SetActive(false);
		dailyEarningsText.text = String.Empty;
		theMoney.SetActive(true);
	}

	public void ClickTheMoney(GameObject moneyButton) {
		if (passiveEarnings) {
			soundManager.RandomizeSfx(coins);
			UniRate.Instance.LogEvent(true);
			GameManager.EarningsInfo info = gameManager.getPassiveEarnings(gameManager.weDidNotHavePassiveEarnings());
			moneyButton.SetActive(false);
			GameObject.Find("CoinEnsemble").SetActive(false);
			// Looked up here, while its panel is active, because GameObject.Find skips inactive
			// objects.
			theMoneyText = GameObject.Find("TheMoneyText").GetComponent<Text>();
			theMoneyText.text = "+" + info.amount + "$";
			// Integer division by 24: 23 hours reads "Earnings for 23 hours", 24 gives "1 day" and
			// 50 gives "2 days".
			int days = info.hours / 24;
			if (days == 0) {
				dailyEarningsText.text = "Earnings for " + info.hours + " hours";
			} else {
				dailyEarningsText.text = "Earnings for " + days + (days == 1 ? " day" : " days");
			}
			StartCoroutine("moneyFloat");
			tutorialManager.Trigger(TutorialManager.HintTrigger.EarningsCollected);
			Social.ReportProgress("ACHIEVEMENT_EARNINGS_COLLECTED_ID", 100.0f, (bool success) => {
		    });
		}
	}

	/// <summary>
	/// After a one-second pause, top grows by 1500 per second of frame time until it reaches 80% of
	/// the screen height; on a 1000-pixel screen that is 800, about 0.53 s. Each frame sets the
	/// text's vertical offsets to top, raising it. Both x offsets are reduced again from their
	/// current values, the right edge faster than the left, so the label drifts left and narrows.
	/// At the end the text is reset, theMoney is hidden and the stats come back refreshed.
	/// </summary>
	IEnumerator moneyFloat() {
		yield return new WaitForSeconds(1f);
		float top = 0f;
		while(top < Screen.height * 0.8) {
			theMoneyText.rectTransform.offsetMax = new Vector2(theMoneyText.rectTransform.offsetMax.x - top / 20, top);
			theMoneyText.rectTransform.offsetMin = new Vector2(theMoneyText.rectTransform.offsetMin.x - top / 30, top);
			yield return null;
			top = top + Time.deltaTime * 1500;
		}
		soundManager.PlaySingle(chaChing);
		theMoneyText.text = String.Empty;
		theMoney.SetActive(false);
		statsPanel.SetActive(true);
		UpdateUIStats();
	}

	void UpdateUIStats() {
		earningsText.text = string.Empty + gameManager.earnings;
		speedText.text = string.Empty + gameManager.speed;
		powerText.text = string.Empty + gameManager.power;
		dailyEarningsText.text = String.Format("You are earning ${0} per day", gameManager.dailyEarnings);
	}

	/// <summary>
	/// Fires for every placement's content; the Earn button is shown and enabled under the same
	/// condition as the leaderboards button in Start.
	/// </summary>
	public void HandlePlacementContentReady(TJPlacement placement)
	{
		if (! gameManager.weDidNotHavePassiveEarnings()) {
			earnButton.SetActive(true);
			earnButton.GetComponent<Button>().interactable = true;
		}
	}

	public void HandlePlacementContentShow(TJPlacement placement)
	{
		// The content has been shown, request new content for the next time the user comes back to the activity.
		earnPlacement.RequestContent();
	}

	public void HandlePlacementContentDismiss(TJPlacement placement)
	{
		if (Debug.isDebugBuild) {
			Debug.Log("Dismissed");
		}
		// Cleared before polling starts, so an earlier award cannot end the new loop at once.
		tapjoyMoney = false;
		tutorialManager.showHint("It can take a few minutes for your additional earnings to arrive.");
		StartCoroutine("WaitingForTapjoyMoney");
	}

	/// <summary>
	/// Requests the balance every 3.5 seconds. The loop ends only after MadeTapjoyMoney has set
	/// tapjoyMoney; until then it runs for as long as this component does.
	/// </summary>
	IEnumerator WaitingForTapjoyMoney() {
		while (true) {
			Tapjoy.GetCurrencyBalance();
			yield return new WaitForSeconds(3.5f);
			if (tapjoyMoney) break;
		}
	}

	/// <summary>
	/// Reached through GameManager's OnMadeTapjoyMoney event. theMoney is pointed at the gold panel
	/// so that moneyFloat hides that panel when it finishes, and the field keeps that value
	/// afterwards.
	/// </summary>
	public void MadeTapjoyMoney(int sum) {
		tapjoyMoney = true;
		tutorialManager.hideHint();
		theGold.SetActive(true);
		theMoney = theGold;
		soundManager.RandomizeSfx(coins);
		statsPanel.SetActive(false);
		theMoneyText = GameObject.Find("TheMoneyText").GetComponent<Text>();
		theMoneyText.text = "+" + sum + "$";
		StartCoroutine("moneyFloat");
		Social.ReportProgress("ACHIEVEMENT_OFFERWALL_EARNINGS_ID", 100.0f, (bool success) => {
	    });
	}

	/// <summary>
	/// Removes every subscription made in Start and TriggerLoadingOfferwall, so events raised after
	/// the menu is gone do not reach this object.
	/// </summary>
	void OnDisable() {
		gameManager.OnTapjoyConnected -= TriggerLoadingOfferwall;
		TJPlacement.OnContentReady -= HandlePlacementContentReady;
		TJPlacement.OnContentShow -= HandlePlacementContentShow;
		TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
		gameManager.OnMadeTapjoyMoney -= MadeTapjoyMoney;
	}

}
