using System.IO;
using System.Linq;
using Xunit;

// Adventure to battle to rewards (main menu Button21), driven as a player does.
public class BattleTests
{
	const string D = StartTests.Dyn;
	const string Enter = "click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page2/Button21\nwait 3\nclick " + D + "CataloguePane/Center/TweenTransform/Book/Right/1\nwait 3\nclick " + D + "SectionPane/Center/TweenTransform/Book/Right/1\nwait 6\n";
	const string Auto = "click " + D + "CombatStancePane/Bottom/TweenTransform/AutoButton\n";

	static string Run(string commands, out string[] requests, string dataDir = null, string infoFrom = null, string infoTo = null)
	{
		GameServer server = Play.NewServer();
		if (infoFrom != null)
			server.SetAnswer("User.InfoGet", File.ReadAllText(Path.Combine(Play.Root, "stubs", "GameServer", "data", "acts", "User.InfoGet.json")).Replace(infoFrom, infoTo));
		string output = Play.Run(server, dataDir ?? Play.NewDataDir(), StartTests.Boot + commands);
		server.Stop();
		lock (server.Requests)
			requests = server.Requests.ToArray();
		File.WriteAllText("/tmp/battle/test-" + System.Guid.NewGuid().ToString("N").Substring(0, 4) + ".txt", string.Join("\n", requests) + "\n=====\n" + output);
		return output;
	}

	const string Drops1 = "wait 25\nclick " + D + "DropItem_Simple\nwait 2\nclick " + D + "DropItem_MatCard\nwait 8\n";

	[Fact]
	public void Experiment()
	{
		string[] req;
		Run(Enter + Auto + Drops1 + "click " + D + "CombatStancePane/Bottom/TweenTransform/BackButton\nwait 1\nscreen\nclick UI Root (2D)/Panel/Center/Temp/MessageBox(Clone)0/Go1/bt2\nwait 3\nscreen\nwait 10\nscreen\n", out req);
	}
}
