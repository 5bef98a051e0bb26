using System;
using System.IO;
using System.Linq;
using Xunit;

// The developer scenes: the combat simulator, the GUIDebug overlay and FPSCounter, the JsonClassMaker tool.
public class ToolsTests
{
	static string[] Requests(GameServer server)
	{
		lock (server.Requests)
			return server.Requests.ToArray();
	}

	const string Picker = "wait 3\npress Local\npress 3星\npress Iron Guard\npress 新建\nfield Level: = 10\npress Empty\npress 弓\npress Swift Archer\npress 新建\n"
		+ "press Empty\npress 剑\npress Ogre Chief\npress 新建\n";

	// Local mode: two attackers (slots 1, 2) against a defender (slot 3), an auto battle, and back to the picker.
	[Fact]
	public void SimulatorBattleFromPickerToResult()
	{
		GameServer server = Play.NewServer();
		string output = Play.Run(server, Play.NewDataDir(), Picker + "press Iron Guard\nscreen\npress Auto\nwait 5\nscreen\nwait 90\nscreen\n", "simulator");
		server.Stop();
		string[] screens = output.Split("gui FPS");
		Assert.Contains("gui Iron Guard\ngui Swift Archer\ngui Ogre Chief\ngui Empty", screens[0]);
		Assert.Contains("gui Level:\ngui 10\n", screens[0]);
		Assert.Contains("gui LoseBattle\ngui WinBattle", screens[1]);
		Assert.DoesNotContain("gui Local", screens[1]);
		Assert.Contains("gui Local\ngui Iron Guard\ngui Swift Archer\ngui Ogre Chief", screens[2]);
		Assert.DoesNotContain("Exception", output);
	}

	// Login-Dev, OpenURL for Section_MonsterGet, SaveClass, ExportDBContent; the files under Assets/ are removed again.
	[Fact]
	public void JsonClassMakerGeneratesClassAndExportsLoadableDb()
	{
		string assets = Path.Combine(Play.Root, "Assets"), code = Path.Combine(assets, "Code"), ext = Path.Combine(assets, "ExtAsset");
		string cls = Path.Combine(code, "Util", "JsonClasses", "Section_MonsterGet.cs"), db = Path.Combine(ext, "DB", "db.bytes");
		bool hadCode = Directory.Exists(code), hadExt = Directory.Exists(ext);
		byte[] oldDb = File.Exists(db) ? File.ReadAllBytes(db) : null;
		GameServer server = Play.NewServer();
		try {
			string output = Play.Run(server, Play.NewDataDir(), "wait 1\npress Login-Dev\nwait 2\npress Section_MonsterGet\npress OpenURL\nwait 2\n"
				+ "press SaveClass\nwait 1\npress ExportDBContent\nwait 3\nscreen\n", "tools");
			Assert.Contains("gui GenClass Succeed, Name: Section_MonsterGet", output);
			Assert.Contains("gui File serialized: ", output);
			Assert.Contains("public nest_data[] data;", File.ReadAllText(cls));
			Assert.Contains("Index.loginForTest &userName=test1&password=202cb962ac59075b964b07152d234b70", Requests(server));
			DBManager dbm = (DBManager)Activator.CreateInstance(typeof(DBManager), true);
			dbm.Initialize(File.ReadAllBytes(db));
			DB_BaseUnit unit;
			Assert.True(dbm.FindBaseUnitData(10084, out unit));
			Assert.Equal("Ogre Chief", unit.char_name);
		} finally {
			server.Stop();
			File.Delete(cls);
			if (!hadCode)
				Directory.Delete(code, true);
			if (oldDb != null)
				File.WriteAllBytes(db, oldDb);
			else if (!hadExt)
				Directory.Delete(ext, true);
		}
	}

	// The login toolbar's DummyUID goes with each request from Mail_Get on; FPSCounter shows the version.
	[Fact]
	public void GuiDebugDummyUidJoinsRequestsAndFpsCounterShowsVersion()
	{
		GameServer server = Play.NewServer();
		string output = Play.Run(server, Play.NewDataDir(), "wait 1\nfield Server_Dev = 20001\n" + StartTests.Boot + "screen\n");
		server.Stop();
		Assert.Matches(@"gui FPS U-[0-9.]+,R-[0-9.]+\nVer 0\.95\.", output);
		Assert.Contains(Requests(server), r => r.StartsWith("User.NoticeGet ") && r.Contains("&userId=20001"));
		Assert.DoesNotContain(Requests(server), r => r.StartsWith("User.InfoGet ") && r.Contains("userId"));
	}

	// A manual adventure battle waits for the player's cards; GUIDebug's WinBattle ends it as a win: the drops come.
	[Fact]
	public void GuiDebugWinEndsBattleAsWin()
	{
		const string D = StartTests.Dyn;
		GameServer server = Play.NewServer();
		string output = Play.Run(server, Play.NewDataDir(), StartTests.Boot + "click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page2/Button21\nwait 3\n"
			+ "click " + D + "CataloguePane/Center/TweenTransform/Book/Right/1\nwait 3\nclick " + D + "SectionPane/Center/TweenTransform/Book/Right/1\nwait 6\n"
			+ "click " + D + "CombatStancePane/Bottom/TweenTransform/CombatButton\nwait 5\nscreen\npress WinBattle\nwait 8\nscreen\n");
		server.Stop();
		string[] screens = output.Split("gui FPS");
		Assert.Contains("gui LoseBattle\ngui WinBattle", screens[0]);
		Assert.DoesNotContain("DropItem_", screens[0]);
		Assert.Contains("Dynamic/DropItem_Simple/Reward/Name = Gold", screens[1]);
		Assert.DoesNotContain("Defeated", output);
	}

	// Server mode: the UID typed is kept in SimUID and sent; a refused answer comes back to the picker.
	[Fact]
	public void SimulatorServerModeRefusedReturnsToPicker()
	{
		GameServer server = Play.NewServer();
		server.SetAnswer("BackYard.SimulatorInfoGet", "{\"ret\":1,\"msg\":\"no such user\",\"data\":null}");
		string data = Play.NewDataDir();
		string output = Play.Run(server, data, "wait 3\nfield UID: = 007\npress Go\nwait 5\nscreen\n", "simulator");
		server.Stop();
		Assert.Contains("BackYard.SimulatorInfoGet &uid=007", Requests(server));
		Assert.Contains("gui UID:\ngui 007\ngui Go", output);
		Assert.Contains("SimUID\ts\t007", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));
	}
}
