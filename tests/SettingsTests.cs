using System.IO;
using System.Linq;
using Xunit;

// SNS sharing (main menu Button45) and the settings behind the header's config button, driven as a player does.
public class SettingsTests
{
	const string D = StartTests.Dyn, Config = "click " + D + "UserInfoPane/TopRight/TweenTransform/Button1\nwait 2\n", Tab = "click " + D + "ConfigPane/Left/TweenTransform/Panel1/Tab",
		Bgm = "drag " + D + "SetPane/Center/TweenTransform/Button1/SlideButton/Thumb = ";

	// The SDK stand-in answers the bind with its account and the share with success; the server pays 100 gold. Unbinding offers Bind again.
	[Fact]
	public void SnsBindAndReward()
	{
		string[] req;
		string output = Play.FromMenu("click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page4/Button45\nwait 2\nclick " + D + "SocialNetworkPane/Left/TweenTransform/Panel1/Item2\nwait 1\n"
			+ "click " + D + "BindPane/Center/TweenTransform/Panel1/Item_Bind(Clone)0/Button1\nwait 2\nscreen\nclick " + D + "SocialNetworkPane/Left/TweenTransform/Panel1/Item1\nwait 1\n"
			+ "click " + D + "WeiboPane/Center/TweenTransform/Panel1/Item_Weibo(Clone)0\nwait 2\nscreen\nclick " + D + "SocialNetworkPane/Left/TweenTransform/Panel1/Item2\nwait 1\n"
			+ "click " + D + "BindPane/Center/TweenTransform/Panel1/Item_Bind(Clone)0/Button1\nwait 2\nscreen\n", out req);
		Assert.Single(output.Split('\n'), l => l.EndsWith("Item_Bind(Clone)0/Button1/Label = Unbind"));
		Assert.Contains("User.saveSNSInfo &snsUserName=player1&snsToken=sns-token-1&snsTokenSecret=sns-secret-1", req);
		Assert.Contains("User.GetSNSAward", req);
		Assert.Contains("Gold/Label = 52100", output);
	}

	// The second run starts with the music off: dragging the switch on stores 1 again.
	[Fact]
	public void SoundSettingKeptAcrossRestart()
	{
		string[] req;
		string data = Play.NewDataDir(), prefs = Path.Combine(data, "PlayerPrefs.txt");
		Play.FromMenu(Config + Tab + "2\nwait 1\n" + Bgm + "-100,0\n", out req, data);
		Assert.Contains("SoundOnBGM\ti\t0", File.ReadAllText(prefs));
		Play.FromMenu(Config + Tab + "2\nwait 1\n" + Bgm + "100,0\n", out req, data);
		Assert.Contains("SoundOnBGM\ti\t1", File.ReadAllText(prefs));
	}

	[Fact]
	public void RenameSentAndShown()
	{
		string[] req;
		string output = Play.FromMenu(Config + "type " + D + "PersonalInfoPane/Center/TweenTransform/Button2/SysFont = Hero\nclick " + D + "ConfigPane/BottomLeft/TweenTransform/Button1\nwait 2\n" + Config + "screen\n",
			out req, null, "User.InfoUpdate", "{\"ret\":0,\"msg\":\"\",\"data\":{\"name\":\"Hero\",\"icon\":1,\"gender\":0}}");
		Assert.Contains("User.InfoUpdate &name=Hero&icon=1&gender=0", req);
		Assert.Contains("Button2/SysFont/Sys = Hero", output);
	}

	// The portraits are the player's units; the one picked is sent on return.
	[Fact]
	public void PortraitListOfPlayerOwningUnitsIsNotEmpty()
	{
		string[] req;
		string output = Play.FromMenu(Config + "click " + D + "PersonalInfoPane/Center/TweenTransform/Button1/Button\nwait 1\nscreen\nclick " + D + "ChangeUserPortraitPane/Center/TweenTransform/Panel1/HavedPortrait(Clone)0\nwait 1\n"
			+ "click " + D + "ConfigPane/BottomLeft/TweenTransform/Button1\nwait 2\n", out req);
		Assert.Contains("ChangeUserPortraitPane/Center/TweenTransform/Panel1/HavedPortrait(Clone)0/", output);
		Assert.Contains(req, r => System.Text.RegularExpressions.Regex.IsMatch(r, @"^User\.InfoUpdate &name=Tester&icon=1\d{4}&gender=0$"));
	}

	// Sending the untouched prompt is refused by the pane itself; the typed report goes to the server.
	[Fact]
	public void BugReportSent()
	{
		string[] req;
		string send = "click " + D + "BugReportPane/BottomRight/TweenTransform/Button1\nwait 0.3\nscreen\n";
		string output = Play.FromMenu(Config + Tab + "4\nwait 1\n" + send + "type " + D + "BugReportPane/Center/TweenTransform/Input = Gold does not add up.\n" + send, out req);
		Assert.Contains("BubbleText(Clone)0/Label = Describe the problem first.", output);
		Assert.Contains("BubbleText(Clone)0/Label = Report sent, thank you.", output);
		Assert.Contains(req, r => r.StartsWith("User.BugReport content=Gold does not add up.&gameId=20001"));
	}

	[Fact]
	public void LogoutAndLogInAgain()
	{
		string[] req;
		string output = Play.FromMenu(Config + "click " + D + "PersonalInfoPane/Center/TweenTransform/Button3\nwait 3\nscreen\n" + StartTests.Enter + "screen\n", out req);
		Assert.Contains("SelectServerPane/Center/TweenTransform/CurrentServerButton/Label = Test Server", output);
		Assert.Equal(2, req.Count(r => r == "User.InfoGet"));
		Assert.Contains("LoginRewardPane/Center/TweenTransform/Content/Panel1/Pages/Page1/1/D = ", output);
	}
}
