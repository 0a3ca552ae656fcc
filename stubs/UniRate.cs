// Stand-in for the UniRate plugin, a prompt asking the player to rate the game: it counts events
// and, asked once the count reaches the threshold, prints the prompt once.
using System;

public class UniRate {
	public static readonly UniRate Instance = new UniRate();
	public int eventsUntilPrompt = 3;
	int events;
	bool prompted;

	public void LogEvent(bool canPromptForRating) {
		events++;
		if (canPromptForRating && events >= eventsUntilPrompt && !prompted) {
			prompted = true;
			Console.WriteLine("UniRate: would you rate this game?");
		}
	}
}
