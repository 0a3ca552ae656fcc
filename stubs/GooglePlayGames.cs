// Stand-in for the Google Play Games plugin, a sign-in service: activating it lets Social sign in.
namespace GooglePlayGames.BasicApi {
	public class PlayGamesClientConfiguration {
	}
}

namespace GooglePlayGames {
	public static class PlayGamesPlatform {
		public static bool DebugLogEnabled;
		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) {
		}
		public static void Activate() { UnityEngine.Social.playGamesActive = true; }
	}
}
