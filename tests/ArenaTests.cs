using System.Linq;
using Xunit;

// Activity events, the arena and the prestige shop (main menu page 2), driven as a player does.
public class ArenaTests
{
	const string D = StartTests.Dyn, Page2 = "click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page2/Button2",
		Ok = "click UI Root (2D)/Panel/Center/Temp/MessageBox(Clone)0/Go1/bt2\nwait 2\n", Arena = Page2 + "2\nwait 2\n",
		Shop = Arena + "click " + D + "ArenaPane/BottomRight/TweenTransform/Button1\nwait 2\n",
		Promotion = Arena + "click " + D + "ArenaPane/Center/TweenTransform/Panel1/_Item\nwait 0.5\n" + Ok + "wait 4\n",
		Item = "click " + D + "PrestigeShopPane/Center/TweenTransform/Panel1/Item_PrestigeShop(Clone)0\nwait 0.5\n",
		Fight = "click " + D + "ArenaStancePane/Bottom/TweenTransform/Button1\nwait 5\npress WinBattle\n", Card = "click " + D + "CombatPane/BottomLeft/TweenTransform/Table/Combat_Card(Clone)0#",
		Turn = "wait 14\n" + Card + "1\n" + Card + "2\n" + Card + "3\n" + Card + "4\n" + Card + "5\nclick " + D + "CombatPane/Bottom/TweenTransform/PlayButton\nwait 2\n",
		Auto = "click " + D + "CombatStancePane/Bottom/TweenTransform/AutoButton\n", Drop = "click " + D + "DropItem_";

	static string Run(string commands, out string[] requests)
	{
		return Play.FromMenu(commands, out requests);
	}

	// Long Bow (150) bought: reputation 450 -> 300 and the card shown; the same slot again is sold out, checked on the client.
	[Fact]
	public void PrestigePurchaseThenSoldOutRefused()
	{
		string[] req;
		string output = Run(Shop + "screen\n" + Item + Ok + "screen\nclick " + D + "DropItem_EquipCard\nwait 2\n" + Item + "screen\n", out req);
		Assert.Contains("Item_PrestigeShop(Clone)0/Title = Long Bow", output);
		Assert.Contains("prestige/Label = 300", output);
		Assert.Contains("DropItem_EquipCard/Card/Name = Long Bow", output);
		Assert.Contains("BubbleText(Clone)0/Label = Sold out.", output);
		Assert.Single(req, r => r.StartsWith("Pvp.BuyFromMall") && r.EndsWith("&pos=1&uid=20001"));
	}

	[Fact]
	public void PrestigeGoodsRefreshed()
	{
		string[] req;
		string output = Run(Shop + "click " + D + "PrestigeShopPane/BottomRight/TweenTransform/Button1\nwait 0.5\n" + Ok + "screen\n", out req);
		Assert.Contains(req, r => r.StartsWith("Pvp.PayForRefreshMall"));
		Assert.Contains("Item_PrestigeShop(Clone)0/Title = Dark Archer", output);
	}

	// Tokens bought to the maximum (Mall.ConsumeFunction); a second try is refused by the client.
	[Fact]
	public void ArenaTokensBoughtThenFull()
	{
		string[] req;
		string output = Run(Arena + "screen\nclick " + D + "ArenaPane/BottomRight/TweenTransform/Button2\nwait 0.5\n" + Ok
			+ "click " + D + "ArenaPane/BottomRight/TweenTransform/Button2\nwait 0.5\nscreen\n", out req);
		Assert.Contains("Flag/WinRateLabel = Win rate 60%", output);
		Assert.Contains("Button3/Label2 = [FFFFFF]30[-]/30", output);
		Assert.Contains("BubbleText(Clone)0/Label = Tokens are full.", output);
		Assert.Contains(req, r => r.StartsWith("Mall.ConsumeFunction") && r.EndsWith("&functionId=11&number=1"));
	}

	// Dragon Nest costs 15 action points, the player has 12: the entry is refused before any battle request.
	[Fact]
	public void ActivityEntryRefusedForActionPoints()
	{
		string[] req;
		string output = Run(Page2 + "3\nwait 3\nscreen\nclick " + D + "ActivityCataloguePane/Center/TweenTransform/Book/Left/1\nwait 3\n"
			+ "click " + D + "ActivityContentPane/Center/TweenTransform/Book/Right/0\nwait 0.5\nscreen\n", out req);
		Assert.Contains("Book/Left/2/Name = Frost Siege", output);
		Assert.Contains("Book/Left/2/Desc = Starts in ", output);
		Assert.Contains("Book/Right/0/Name = Dragon Nest", output);
		Assert.Contains("Go1/Label2 = Not enough action points. Buy more?", output);
		Assert.DoesNotContain(req, r => r.StartsWith("Section.MonsterGet"));
	}

	// Bounty match: three opponents, the first one fought by hand (four turns of five cards), the summary with the server's result.
	[Fact]
	public void ArenaGoldMatchToSummary()
	{
		string[] req;
		string output = Run(Arena + "click " + D + "ArenaPane/Center/TweenTransform/Panel1/Item1\nwait 0.5\n" + Ok + "wait 4\nscreen\nclick " + D + "ArenaStancePane/Bottom/TweenTransform/Button1\n"
			+ string.Concat(Enumerable.Repeat(Turn, 4)) + "wait 14\nscreen\n", out req);
		Assert.Contains("Pages/Page3/SysFont/Sys = Dave", output);
		Assert.Contains("ArenaSummaryPane/Left/TweenTransform/Label5 = Reputation +30", output);
		Assert.Contains("ArenaSummaryPane/Right/Panel/Label1 = Win rate 62%", output);
		Assert.Contains(req, r => r.StartsWith("Pvp.GameEnter") && r.EndsWith("&gameType=1"));
		Assert.Contains(req, r => r.StartsWith("Pvp.GameResult") && r.EndsWith("&gameType=1&oppIds=20003"));
	}

	// level_race 1 adds the promotion match: all three opponents in a row (ended by the overlay's WinBattle), then the new rank (level 4 = C).
	[Fact]
	public void ArenaPromotionShowsNewRank()
	{
		string[] req;
		string output = Run(Promotion + Fight + "wait 6\n" + Fight + "wait 6\n" + Fight + string.Concat(Enumerable.Repeat("wait 0.5\nscreen\n", 16)), out req);
		Assert.Contains("BubbleText(Clone)0/Label = Promoted to rank C!", output);
		Assert.Contains(req, r => r.StartsWith("Pvp.GameResult") && r.EndsWith("&gameType=3&oppIds=20003,20004,20006"));
	}

	// A promotion match left after its first fight is resumed at the next start, at its formation.
	[Fact]
	public void ArenaPromotionResumedAfterRestart()
	{
		GameServer server = Play.NewServer();
		string data = Play.NewDataDir();
		Play.Run(server, data, StartTests.Boot + Promotion + Fight + "wait 6\n");
		string output = Play.Run(server, data, StartTests.Enter + StartTests.RewardBack + "wait 10\nscreen\n");
		server.Stop();
		Assert.Contains(D + "ArenaStancePane/", output);
	}

	// Gold Mine (chapter Gold Rush) fought on Auto: two battles, their drops, the summary.
	[Fact]
	public void ActivityBattleEnteredAndRewarded()
	{
		string[] req;
		string output = Run(Page2 + "3\nwait 3\nclick " + D + "ActivityCataloguePane/Center/TweenTransform/Book/Left/0\nwait 3\n"
			+ "click " + D + "ActivityContentPane/Center/TweenTransform/Book/Right/0\nwait 5\n" + Auto + "wait 25\n" + Drop + "Simple\nwait 3\n"
			+ Drop + "MatCard\nwait 5\n" + Auto + "wait 45\n" + Drop + "Simple\nwait 3\n" + Drop + "UnitCard\nwait 3\n" + Drop + "Simple\nwait 5\nscreen\n", out req);
		Assert.Contains("SummaryPane/Right/TweenTransform/Label1 = Gold +400", output);
		Assert.Contains(req, r => r.StartsWith("Section.MonsterGet") && r.EndsWith("&sectionId=9001"));
		Assert.Contains(req, r => r.StartsWith("Section.DropGet") && r.Contains("&sectionId=9001&winBatNum=2"));
	}
}
