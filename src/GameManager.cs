/*
 * Persistent singleton holding player progress: power and speed levels, best distance, games
 * played and the currency balance. Upgrades, game results and timed passive earnings change the
 * balance through the earnings property, which mirrors the change to Tapjoy currency. Each of
 * these then saves balance, daily rate and timestamps as one SecurePlayerPrefs string. On a Tapjoy
 * connect the remote balance is fetched once and adjusted to match the local value.
 */
using UnityEngine;
using System;
using TapjoyUnity;

public class GameManager : MonoBehaviour {

	public int bestDistance = 0;
	public int gamesPlayed = 0;
	private static int _earnings = 0;
	/// <summary>
	/// Zero ticks mean passive earnings were never collected; weDidNotHavePassiveEarnings tests for
	/// this.
	/// </summary>
	private DateTime lastDailyEarningsTime;
	private DateTime lastSaveTime;

	public int powerToSpeedRatio = 3;
	public float upgradeMultiplier = 7;
	public float upgradeExponent = 1.5f;
	public float earningMultiplier = 50;
	public float earningOffset = -250;

	public static GameManager instance = null;
	public int power = 2;
	public int speed = 3;
	public int touchDownBonus = 50;

	public int dailyEarnings = 200;
	public int maxEarningsDays = 3;
	
	public event TapjoyConnectedAction OnTapjoyConnected;
	public event MadeTapjoyMoneyAction OnMadeTapjoyMoney;

	public int earnings
	{
		get 
		{
			if(Debug.isDebugBuild)
				Debug.Log("### RETURN " + _earnings);
			return _earnings;
		}
		set
		{
			
			if (Debug.isDebugBuild) 
				Debug.Log ("### EXISTING " + _earnings + " SETTING " + value);

			// A positive difference awards the gap and a negative one spends it, e.g. going from
			// 500 to 300 calls SpendCurrency(200).
			int spendingDifference = value - _earnings;
			// While the old balance is zero, as during the vault read in Awake, the new value is
			// stored without any Tapjoy call.
			bool initialConnect = _earnings == 0;
			_earnings = value;
			
			
			if(!initialConnect && spendingDifference != 0)
			{
				if(spendingDifference > 0)
				{
					if (Debug.isDebugBuild) 	
						Debug.Log ("***ADDING " + spendingDifference);
					Tapjoy.AwardCurrency(spendingDifference);
				}
				else
				{
					if (Debug.isDebugBuild) 
						Debug.Log ("***REMOVING " + -spendingDifference);
					Tapjoy.SpendCurrency(-spendingDifference);
				}
			}
		}
	}
	
	void Awake()
	{
		// Keeps the first instance; a later one destroys its own GameObject.
		if (instance == null)
			instance = this;
		else if (instance != this)
			Destroy(gameObject);
				
		// Saved values replace the inspector defaults, which stay as fallbacks when a key is
		// absent.
		power = SecurePlayerPrefs.GetInt ("Power", power);
		speed = SecurePlayerPrefs.GetInt ("Speed", speed);
		bestDistance = SecurePlayerPrefs.GetInt ("BestDistance", bestDistance);
		gamesPlayed = SecurePlayerPrefs.GetInt("GamesPlayed", gamesPlayed);
		ReadEarningsAndTimeFromVault ();

		DontDestroyOnLoad (gameObject);
		Screen.orientation = ScreenOrientation.Portrait;
	}




	/// <summary>
	/// Cost depends on the current power plus the increment: power 2, ratio 3, increment 1 gives 7
	/// * 9^1.5 / 100 = 1.89, rounded to 2, so 200.
	/// </summary>
	public int getNextPowerCost(int levelIncrement)
	{
		return Mathf.RoundToInt (upgradeMultiplier * Mathf.Pow (power * powerToSpeedRatio + levelIncrement * powerToSpeedRatio, upgradeExponent) / 100) * 100;
	}
	
	public int getNextSpeedCost(int levelIncrement)
	{
		// Speed 3, increment 1 gives 7 * 4^1.5 / 100 = 0.56, rounded to 1, so 100.
		return Mathf.RoundToInt (upgradeMultiplier * Mathf.Pow (speed + levelIncrement, upgradeExponent) / 100) * 100;
	}

	public int getFutureEarnings(int powerIncrement, int speedIncrement)
	{
		// Default speed 3 and power 2 make level 9, so 50 * 9 - 250 = 200, matching the starting
		// dailyEarnings.
		return Mathf.RoundToInt(earningMultiplier * (getPlayerLevel () + speedIncrement + powerToSpeedRatio * powerIncrement) + earningOffset);
	}






	/// <summary>
	/// Argument order is speed then power, the reverse of getFutureEarnings.
	/// </summary>
	public void upgradeStats(int speedIncrement, int powerIncrement)
	{
		int earnings_ = earnings;
		
		// Sums the cost of every level bought while speed and power still hold their old values;
		// each cost is priced at current level plus i.
		for(int i = speedIncrement; i > 0; i--)
			earnings_ -= getNextSpeedCost (i);
		
		for(int i = powerIncrement; i > 0; i--)
			earnings_ -= getNextPowerCost (i);
		
		// One write through the property, so the whole purchase reaches Tapjoy as a single spend.
		earnings = earnings_;
		
		// Runs before speed and power change, since getFutureEarnings adds the increments to the
		// current level itself.
		dailyEarnings = getFutureEarnings (powerIncrement, speedIncrement);

		speed += speedIncrement;
		power += powerIncrement;
		
		SecurePlayerPrefs.SetInt ("Speed", speed);
		SecurePlayerPrefs.SetInt ("Power", power);
		SaveEarningsAndTimeToVault ();
		
		Tapjoy.SetUserLevel(getPlayerLevel ());
		
		if(getPlayerLevel () >= 50)
			Social.ReportProgress("YOUR_MAX_LEVEL_ACHIEVEMENT_ID", 100, (bool success) => {});
	}






	public GameInfo gameEnded(int yards, int touchdowns)
	{
		
		GameInfo gameInfo = new GameInfo();


		// yards/50 is integer division: 120 yards gives (2 + 1) * 50 = 150.
		gameInfo.yardEarnings = (yards/50 + 1) * 50;
		gameInfo.touchDownEarnings = touchdowns * touchDownBonus;
		

		if (yards > bestDistance) {
			bestDistance = yards;
			SecurePlayerPrefs.SetInt ("BestDistance", bestDistance);
			Tapjoy.TrackEvent("BestDistance", bestDistance);
			// Only a new record above 50 yards pays a bonus: 50 plus 50 per touchdown.
			if(bestDistance > 50)
				gameInfo.bestDistanceEarnings = 50 + 50 * touchdowns;
		}

		gamesPlayed += 1;
		SecurePlayerPrefs.SetInt("GamesPlayed", gamesPlayed);
		// Checked after the increment; a multiple of 10 wins over the early-game cases.
		if (gamesPlayed % 10 == 0) {
			gameInfo.miscEarnings = 100;
			gameInfo.miscEarningText = gamesPlayed + " Games Played";
		} else if (gamesPlayed == 1) {
			gameInfo.miscEarnings = 100;
			gameInfo.miscEarningText = "Second Game Played";
		} else if (gamesPlayed == 2) {
			gameInfo.miscEarnings = 50;
			gameInfo.miscEarningText = "Third Game Played";
		} 



		// The total is added in one property write, so Tapjoy receives one award per game.
		gameInfo.earnings = gameInfo.yardEarnings + gameInfo.touchDownEarnings + gameInfo.bestDistanceEarnings + gameInfo.miscEarnings;
		earnings += gameInfo.earnings;
		SaveEarningsAndTimeToVault ();

		Social.ReportProgress("YOUR_BEND_ACHIEVEMENT_ID", 100, (bool success) => {});

		return gameInfo;
	}
	
	
	
	
	
	
	
	public bool canWeBuySomething()
	{
		return getNextSpeedCost (1) <= earnings || getNextPowerCost (1) <= earnings;
	}
	
	
	
	
	
	
	
	
	public bool areThereAnyPassiveEarningsNow()
	{
		// The first collection needs a player level above 9; later ones need at least two hours
		// since the last collection.
		if (weDidNotHavePassiveEarnings ()) {
			if(Debug.isDebugBuild)
				Debug.Log ("First Time");
			if (getPlayerLevel () > 9) {
				if(Debug.isDebugBuild)
					Debug.Log ("Time is now");
				return true;
			}
			return false;
		} else {
			if (numberOfMinutesSince (lastDailyEarningsTime) >= 2*60)
				return true;
		}

		return false;
	}
	
	public bool weDidNotHavePassiveEarnings()
	{
		return lastDailyEarningsTime.Equals (new DateTime (0));
	}
	
	public EarningsInfo getPassiveEarnings(bool firstTime)
	{
		// if we are beyond max days, don't count the extra time 
		
		EarningsInfo earningsInfo = new EarningsInfo ();
		// Elapsed time is capped at maxEarningsDays: five days away with the cap at 3 counts as
		// 4320 minutes, paying 4320 * 200 / 1440 = 600 over 72 hours.
		int minutes = numberOfMinutesSince (lastDailyEarningsTime);
		if (minutes > 24*60 * maxEarningsDays)
			minutes = 24*60 * maxEarningsDays;
		
		earningsInfo.hours = minutes / 60;
		earningsInfo.amount = minutes * dailyEarnings / (24*60);
		
		// The first collection ignores elapsed time, which would be measured from tick 0, and pays
		// one full day.
		if (firstTime) {
			earningsInfo.amount = dailyEarnings;
			earningsInfo.hours = 24;
		}
		
		earnings += earningsInfo.amount;
		// Restarts the clock that areThereAnyPassiveEarningsNow and the next collection measure
		// from.
		lastDailyEarningsTime = DateTime.Now;
		SaveEarningsAndTimeToVault ();
		
		return earningsInfo;
	}

	public class GameInfo
	{
		public int earnings;
		public int yardEarnings;
		public int touchDownEarnings;
		public int bestDistanceEarnings;


		public int miscEarnings;
		public string miscEarningText;
	}
	
	public class EarningsInfo
	{
		public int amount;
		public int hours;
	}
	
	
	
	
	
	
	public int getPlayerLevel()
	{
		if (Debug.isDebugBuild) 
			Debug.Log ("Player Level" + (speed + powerToSpeedRatio * power));
		// Power counts powerToSpeedRatio times as much as speed: speed 3, power 2 gives 9.
		return speed + powerToSpeedRatio * power;
	}
	
	
	
	
	
	
	

	public void SaveEarningsAndTimeToVault() {

		lastSaveTime = DateTime.Now;
		if (Debug.isDebugBuild) 
			Debug.Log (string.Format("Saving to Vault: {0}|{1}|{2}|{3}", earnings, dailyEarnings, lastDailyEarningsTime.Ticks, lastSaveTime.Ticks));
		// Fields are balance|daily rate|last collection ticks|save ticks, the order
		// ReadEarningsAndTimeFromVault splits in.
		SecurePlayerPrefs.SetString ("Vault", string.Format("{0}|{1}|{2}|{3}", earnings, dailyEarnings, lastDailyEarningsTime.Ticks, lastSaveTime.Ticks));

	}

	void ReadEarningsAndTimeFromVault() {
		// The default uses the current field values and zero ticks, so a fresh install keeps the
		// inspector values and has no passive earnings yet.
		string vaultContent = SecurePlayerPrefs.GetString ("Vault", string.Format("{0}|{1}|{2}|{3}", earnings, dailyEarnings, 0, 0));
		if (Debug.isDebugBuild) 
			Debug.Log ("Vault " + vaultContent);
		string[] splits = vaultContent.Split ('|');
		earnings = int.Parse (splits [0]);
		dailyEarnings = int.Parse (splits [1]);
		lastDailyEarningsTime = new DateTime (long.Parse (splits [2]));
		lastSaveTime = new DateTime (long.Parse (splits [3]));
	}
	
	private int numberOfMinutesSince(DateTime since)
	{
		// Fractional minutes are truncated toward zero by the int cast.
		return (int)(DateTime.Now - since).TotalMinutes;
	}
	
	

		


	/// <summary>
	/// The balance-response handler is not added here; HandleConnectSuccess adds it for each
	/// connection.
	/// </summary>
	void OnEnable() {

		// Tapjoy
		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		Tapjoy.OnConnectFailure += HandleConnectFailure;
		Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;

	}
	
	void OnDisable() {
		Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
		Tapjoy.OnConnectFailure -= HandleConnectFailure;
		Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
		// Also removes the balance-response handler in case a connect's response has not arrived
		// yet.
		Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
	}


	public void HandleEarnedCurrency(string currencyName, int amount)
	{
		if(Debug.isDebugBuild)
			Debug.Log ("***MADE TAPJOY MONEY " + amount);
		// Writes the backing field directly, so credit earned through Tapjoy is not awarded back
		// to it by the earnings setter.
		_earnings += amount;
		SaveEarningsAndTimeToVault();
		if(OnMadeTapjoyMoney != null)
			OnMadeTapjoyMoney.Invoke(amount);
	}
	
	public delegate void TapjoyConnectedAction();
	public delegate void MadeTapjoyMoneyAction(int sum);
	
	public void HandleConnectSuccess() {
		if(Debug.isDebugBuild)
			Debug.Log ("TAPJOY CONNECT SUCCESS!");
		// Added here and removed in the response handler, so each successful connect triggers one
		// reconciliation.
		Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
		Tapjoy.GetCurrencyBalance();
		if(OnTapjoyConnected != null)
			OnTapjoyConnected();
	}
	
	public void HandleGetCurrencyBalanceResponse(string currencyName, int balanceTapjoyThinksWeHave)
	{
		if(Debug.isDebugBuild)
			Debug.Log ("Tapjoy thinks we have " + balanceTapjoyThinksWeHave);

		// The local balance wins: local 500 against Tapjoy 450 awards 50, and local 400 spends 50.
		int difference = earnings - balanceTapjoyThinksWeHave;

		if(difference != 0) {
			Tapjoy.TrackEvent("TJMDifference", difference);
			
			if(difference > 0)
			{
				if(Debug.isDebugBuild)	
					Debug.Log ("***INITIAL ADDING " + difference);
				Tapjoy.AwardCurrency(difference);
			}
			else
			{
				if(Debug.isDebugBuild)
					Debug.Log ("***INITIAL REMOVING " + -difference);
				Tapjoy.SpendCurrency(-difference);
			}
		}

		
		Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
	}
	
	/// <summary>
	/// Calls Connect again at once, and a later success runs HandleConnectSuccess.
	/// </summary>
	public void HandleConnectFailure() {

		// retry connection
		Tapjoy.Connect();
	}
}
