/*
 * Runs the built program as a separate dotnet process twice, with the same prefs file, sending
 * commands on standard input and reading standard output. The first run plays the tutorial for its
 * 100, then spends it on speed 4. The second collects a day at 250 and finds 250 coins, speed 4
 * and power 2.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>The program as a player starts it, twice: what was bought and earned is still there.</summary>
public class StartTests {

	static string Play(string prefs, string commands) {
		ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(GameManager).Assembly.Location) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
		};
		start.Environment["PLAYERPREFS"] = prefs;
		using (Process program = Process.Start(start)) {
			// Reading standard error in the background keeps a full error pipe from stalling the
			// program while its output is read.
			program.ErrorDataReceived += (sender, e) => { };
			program.BeginErrorReadLine();
			program.StandardInput.Write(commands);
			// Closing standard input marks the end of the commands.
			program.StandardInput.Close();
			string output = program.StandardOutput.ReadToEnd();
			program.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void SavedState_SurvivesARestartOfTheProgram() {
		string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
		string first = Play(prefs, "click PlayButton\ntap left 30\ntap right\ntap left 60\nwait 2\nshow\nclick TrainButton\nclick SpeedButton\nquit\n");
		Assert.Contains("EndGameYardsText: Great!", first);
		string second = Play(prefs, "click MoneyButton\nwait 3\nshow\nclick PlayButton\nshow\n");
		Assert.Contains("Scene: Menu\nHintText: Your earnings keep coming", second);
		Assert.Contains("EarningsText: 250\nSpeedText: 4\nPowerText: 2", second);
		Assert.Contains("Scene: Play", second);
	}
}
