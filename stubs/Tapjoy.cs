// Stand-in for the Tapjoy plugin, an ad and offerwall service: connecting always works, the
// currency balance is kept in memory, and no offer is ever completed here, so OnEarnedCurrency is
// never raised; the offerwall closes unpaid.
using System;

namespace TapjoyUnity {

	public static class Tapjoy {
		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<string, int> OnEarnedCurrency;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		static int balance;

		public static bool IsConnected { get; private set; }

		public static void Connect() {
			IsConnected = true;
			if (OnConnectSuccess != null) OnConnectSuccess();
		}
		public static void AwardCurrency(int amount) { balance += amount; }
		public static void SpendCurrency(int amount) { balance -= amount; }
		public static void GetCurrencyBalance() {
			if (OnGetCurrencyBalanceResponse != null) OnGetCurrencyBalanceResponse("Coins", balance);
		}
		/// <summary>
		/// These only print; the real SDK sends them to its service.
		/// </summary>
		public static void TrackEvent(string name, long value) { Console.WriteLine("Tapjoy: event " + name + " " + value); }
		public static void TrackEvent(string name, string parameter, long value) { Console.WriteLine("Tapjoy: event " + name + " " + parameter + " " + value); }
		public static void SetUserLevel(int level) { Console.WriteLine("Tapjoy: user level " + level); }
	}

	public class TJPlacement {
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;
		public string name;

		public static TJPlacement CreatePlacement(string name) { return new TJPlacement { name = name }; }
		/// <summary>
		/// OnContentReady is raised at once, inside this call, while the real SDK raises it later,
		/// after fetching content from its servers.
		/// </summary>
		public void RequestContent() {
			if (OnContentReady != null) OnContentReady(this);
		}
		public void ShowContent() {
			Console.WriteLine("Tapjoy: offerwall " + name + " shown");
			if (OnContentShow != null) OnContentShow(this);
			if (OnContentDismiss != null) OnContentDismiss(this);
		}
	}
}
