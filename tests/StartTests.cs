using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

// The start: SDK login, region list, Enter, the asset list and the built-in database, the login reward and notice, the main menu.
public class StartTests
{
	public const string Dyn = "UI Root (2D)/Panel/Center/Dynamic/";
	public const string Enter = "wait 2\nclick " + Dyn + "SelectServerPane/Center/TweenTransform/Button1\nwait 5\n";
	public const string RewardBack = "click " + Dyn + "LoginRewardPane/BottomLeft/TweenTransform/Button1\nwait 1\n";
	public const string NoticeBack = "click " + Dyn + "LoginNoticePane/BottomLeft/TweenTransform/Button1\nwait 1\n";
	public const string Boot = Enter + RewardBack + NoticeBack;
	const string Ok = "click UI Root (2D)/Panel/Center/Temp/MessageBox(Clone)0/Go1/bt2\n";

	[Fact]
	public void StartReachesMainMenuWithServerHeaderAndEscapeQuits()
	{
		GameServer server = Play.NewServer();
		string output = Play.Run(server, Play.NewDataDir(), Enter + RewardBack + "screen\n" + NoticeBack + "screen\nkey Escape\nscreen\n" + Ok + "screen\n");
		server.Stop();
		Assert.Contains("Welcome to the test server.", output);
		Assert.Contains("MainPane/Center/TweenTransform/Panel1/Pages/Page2/Button21/Text = Adventure", output);
		Assert.Contains("Page4/Button44/CornerMark/Label = 1", output);
		Assert.Contains("Label2 = Quit the game?", output);
		// the header from User.InfoGet (cash 300 + giftCash 50), printed by the three screens before OK quits
		foreach (string h in new[] { "TopLeft/TweenTransform/Level = 10", "Gold/Label = 52000", "Crystal/Label = 350" })
			Assert.Equal(3, output.Split(h).Length - 1);
		string[] acts;
		lock (server.Requests)
			acts = server.Requests.Select(r => r.Split(' ')[0] + (r.StartsWith("GET") ? " " + Path.GetFileName(r) : "")).ToArray();
		Assert.Equal(new[] { "Index.getKey", "User.GetGuideStep", "User.InfoGet", "GET AssetInfoList.txt" }, acts.Take(4));
		Assert.Contains("User.NoticeGet", acts);
		Assert.Contains("User.GetUpdateMsg", acts);
	}

	// A pane made with new (the deck, from the menu) shows; its back button hides it and its return callback shows the menu again:
	// of the two screens, the first holds the deck and not the menu, the second the menu and not the deck.
	[Fact]
	public void PaneBackButtonReturnsToTheMenu()
	{
		string[] req;
		string deck = Dyn + "CombatSetPane/Left/TweenTransform/Panel1/Tab1/Label = Formation", menu = "Page2/Button21/Text = Adventure";
		string output = Play.FromMenu("click " + Dyn + "MainPane/Center/TweenTransform/Panel1/Pages/Page3/Button31\nwait 1\nscreen\n"
			+ "click " + Dyn + "CombatSetPane/BottomLeft/TweenTransform/Button1\nwait 2\nscreen\n", out req);
		Assert.Contains(deck, output);
		Assert.True(output.LastIndexOf(deck) < output.IndexOf(menu));
	}

	[Fact]
	public void DatabaseFromTheShippedBundle()
	{
		Play.LoadDatabase();
		DB_BaseUnit unit;
		Assert.True(DBManager.Instance().FindBaseUnitData(10001, out unit));
		Assert.Equal("Iron Guard", unit.char_name);
		System.Collections.Generic.List<DB_UnitSkillInfo> skills;
		Assert.True(DBManager.Instance().FindUnitSkillData(10001, out skills));
		DB_Skill skill;
		Assert.True(DBManager.Instance().FindSkillData(skills[0].skill_id, out skill));
		Assert.Equal("Slash", skill.name);
	}

	// The server has no asset list at first: the warning dialog stays until OK is pressed with the list back in place.
	[Fact]
	public async Task AssetListUnreachableShowsRetryDialog()
	{
		string src = Path.Combine(Play.Root, "stubs", "GameServer", "data"), data = Play.NewDataDir();
		Directory.CreateDirectory(Path.Combine(data, "bundle"));
		Directory.CreateSymbolicLink(Path.Combine(data, "acts"), Path.Combine(src, "acts"));
		File.Copy(Path.Combine(src, "encrypted-acts.txt"), Path.Combine(data, "encrypted-acts.txt"));
		GameServer server = new GameServer(data, 0, Path.Combine(Play.Root, "Assets"));
		server.Start();
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Play.Root };
		foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--server", server.Url, "--data", Play.NewDataDir() })
			info.ArgumentList.Add(a);
		using (Process p = Process.Start(info)) {
			_ = p.StandardError.ReadToEndAsync();
			p.StandardInput.Write(Enter + "screen\n");
			p.StandardInput.Flush();
			string line;
			do
				line = await p.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(60));
			while (line != null && !line.EndsWith("Label2 = Could not download the update list."));
			Assert.NotNull(line);
			File.Copy(Path.Combine(src, "bundle", "AssetInfoList.txt"), Path.Combine(data, "bundle", "AssetInfoList.txt"));
			p.StandardInput.Write(Ok + "wait 5\nscreen\nquit\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			server.Stop();
			Assert.Contains("LoginRewardPane/", output);
			Assert.DoesNotContain("Label2 = Could", output);
			lock (server.Requests)
				Assert.Equal(2, server.Requests.Count(r => r.EndsWith("/AssetInfoList.txt")));
		}
	}
}
