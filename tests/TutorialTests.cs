/*
 * Runs a new player's first session by feeding one scripted command string to Play.Run against a
 * test server pointed at its new-player data, then checks the printed screens and the requests the
 * server logged. The Tutorial script taps the guide text, clicks through six hands, tries a
 * one-letter name before a valid one and presses Escape on the menu. The restart test reuses one
 * data directory, so the second run starts from what the first one saved.
 */
using System.Linq;
using Xunit;

// Tutorials: a new player (the server's data/new, guide step 0) gets the scripted guide battle (lost in 4 or 5 rounds: the enemy hand is random),
// the naming dialog, then the guided steps.
public class TutorialTests
{
	const string D = StartTests.Dyn, Text = "click UI Root (2D)/Panel/Center/GuideText(Clone)\n", Name = D + "NameDefineDlg(Clone)/Go1/";
	const string PlayHand = "click " + D + "CombatPane/Bottom/TweenTransform/PlayButton\nwait 15\n";
	/// <summary>
	/// Clicks card slots #1 to #5, since Enumerable.Range(1, 5) yields 1 through 5.
	/// </summary>
	static readonly string Pick = string.Concat(Enumerable.Range(1, 5).Select(i => "click " + D + "CombatPane/BottomLeft/TweenTransform/Table/Combat_Card(Clone)0#" + i + "\n"));
	const string Enter = "wait 2\nclick " + D + "SelectServerPane/Center/TweenTransform/Button1\nwait 4\n";
	/// <summary>
	/// The name "A" is one character, so the dialog's length error appears and a second name is
	/// needed.
	/// </summary>
	static readonly string Tutorial = Enter + "screen\n" + Text + "wait 2\n" + Pick + "wait 1\nscreen\n" + Text + PlayHand + string.Concat(Enumerable.Repeat(Pick + PlayHand, 5))
		+ "type " + Name + "InputName/SysFont = A\nclick " + Name + "Button2\nwait 1\nscreen\n"
		+ "type " + Name + "InputName/SysFont = Hero\nclick " + Name + "Button2\nwait 4\nkey Escape\nscreen\n";

	static GameServer NewPlayerServer()
	{
		GameServer server = Play.NewServer();
		// The URL changes before Play.Run, so every request of the run goes to the new-player
		// path.
		server.Url += "/new";
		return server;
	}

	static string[] Requests(GameServer server, string act)
	{
		// The trailing space stops one act name from matching a longer name that begins with it.
		lock (server.Requests)
			return server.Requests.Where(r => r.StartsWith(act + " ")).ToArray();
	}

	[Fact]
	public void TutorialFromFirstLoginToMainMenu()
	{
		GameServer server = NewPlayerServer();
		string output = Play.Run(server, Play.NewDataDir(), Tutorial);
		server.Stop();
		Assert.Contains("GuideText(Clone)/Label = Enemies ahead! Your cards decide the attack.", output);
		Assert.Contains("GuideText(Clone)/Label = Now press Play to attack!", output);
		Assert.Contains("Title = Name your hero", output);
		Assert.Contains("= Names need 2 to 10 characters.", output);
		Assert.Contains("TopLeft/TweenTransform/Level = 1", output);
		Assert.Contains("GuideRect(Clone)/Flag/Label = Tap Adventure to begin your journey.", output);
		Assert.DoesNotContain("Quit the game?", output);
		// Single means only the accepted name "Hero" reaches User.InfoUpdate, not the rejected
		// "A".
		Assert.Contains("Hero", Assert.Single(Requests(server, "User.InfoUpdate")));
		Assert.EndsWith("guideStep=1", Assert.Single(Requests(server, "User.SetGuideStep")));
	}

	[Fact]
	public void FinishedTutorialNotShownAfterRestart()
	{
		GameServer server = NewPlayerServer();
		string data = Play.NewDataDir();
		Play.Run(server, data, Tutorial);
		// This second run presses only the reward back button and takes one screen.
		string output = Play.Run(server, data, Enter + StartTests.RewardBack + "wait 1\nscreen\n");
		server.Stop();
		Assert.DoesNotContain("GuideText(Clone)", output);
		Assert.DoesNotContain("NameDefineDlg", output);
		Assert.Contains("GuideRect(Clone)/Flag/Label = Tap Adventure to begin your journey.", output);
	}
}
