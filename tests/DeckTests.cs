using System.IO;
using System.Linq;
using Xunit;

// Deck (main menu Button31: formations, equipment) and card storage (Button34: cards, details, lock, extend), driven as a player does.
public class DeckTests
{
	const string D = StartTests.Dyn, Page3 = "click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page3/Button3",
		Team1 = D + "DeployPane/Center/TweenTransform/Tf/Panel1/Pages/Page1/", Right = "/BottomRight/TweenTransform/Button1\nwait 1\n",
		FirstUnit = "click " + D + "UnitCardLoopPagePane/Center/TweenTransform/LoopPanel/Page1/Card_Unit(Clone)0\nwait 1\n";

	// Slot 3 of the full team 1 is refused; Iron Guard is taken out of slot 1 and Storm Mage put in; the sword list offers
	// Iron Guard swords only; back sends the three formations and the equipment.
	[Fact]
	public void FormationChangeReachesServer()
	{
		string[] req;
		string pick = "click " + D + "CombatSetUnitCardLoopPagePane/Center/TweenTransform/LoopPanel/Page1/Card_Unit(Clone)0\nwait 1\n";
		string output = Play.FromMenu(Page3 + "1\nwait 1\nclick " + Team1 + "Items/Slot3\nwait 0.5\nscreen\nclick " + Team1 + "Items2/card.unit\nwait 1\n" + pick
			+ "click " + D + "UnitDetailPane" + Right + "click " + Team1 + "Items/Slot1\nwait 1\n" + pick + "screen\nclick " + D + "UnitDetailPane" + Right
			+ "screen\nclick " + D + "CombatSetPane/BottomLeft/TweenTransform/Button1\nwait 2\n", out req);
		Assert.Contains("Temp/BubbleText(Clone)0/Label = The team is full.", output);
		Assert.Contains("UnitDetailPane/BottomRight/TweenTransform/Button1/Label = Deploy", output);
		Assert.Contains("Card/Label1 = Storm Mage", output);
		Assert.Contains("DeployPane/BottomLeft/TweenTransform/Label1 = Team 5/5", output);
		Assert.Contains(req, r => r.StartsWith("User.ChangeFormation &formation[0]=10089_1009:1;10005_1005:2;10002_1002:4;10003_1003:5;10004_1004:6&"));
	}
	// Iron Guard's weapon slot offers swords only; the other sword is equipped; auto-equip shows the server's assignment
	// (sword 20002, armor 21002); team 1 is made the default.
	[Fact]
	public void EquipAutoEquipAndDefaultTeam()
	{
		string[] req;
		string row = D + "EquipedUnitListPane/Center/TweenTransform/Panel1/Item_EquipedUnit(Clone)0/", cards = D + "CombatSetEquipCardLoopPagePane/Center/TweenTransform/LoopPanel/Page1/Card_Equip(Clone)0";
		string output = Play.FromMenu(Page3 + "1\nwait 1\nclick " + D + "CombatSetPane/Left/TweenTransform/Panel1/Tab2\nwait 1\nclick " + row + "Weapon\nwait 1\nscreen\nclick " + cards
			+ "#2\nwait 1\nclick " + D + "EquipSelectPane2/BottomRight2/TweenTransform/Button1\nwait 1\nscreen\nclick " + D + "EquipedUnitListPane" + Right.Replace("1\nwait 1", "2\nwait 2")
			+ "screen\nclick " + D + "CombatSetPane/Left/TweenTransform/Panel1/Tab1\nwait 1\nclick " + D + "DeployPane/BottomRight/TweenTransform/Button1\nwait 0.3\nscreen\n", out req);
		Assert.Equal(new[] { "Short Sword", "Short Sword" }, output.Split('\n').Where(l => l.StartsWith("label " + cards + "/Name = ")).Select(l => l.Substring(l.IndexOf(" = ") + 3)));
		Assert.Contains(row + "PowerAdd = (+60)", output);
		Assert.Contains(req, r => r.StartsWith("Cards.ChangeEquip &equips[]=10001_1001:20001_2009,21001_2011&"));
		Assert.Contains(row + "HpAdd = (+316)", output);
		Assert.Contains(row + "PowerAdd = (+108)", output);
		Assert.Contains("Temp/BubbleText(Clone)0/Label = Default team set.", output);
		Assert.Contains("User.FormationSetToDef &formationIdx=1", req);
	}

	// A swipe to team 2, Footman unloaded and Berserker deployed there, team 2 made the default.
	[Fact]
	public void SecondTeamEditedAndMadeDefault()
	{
		string[] req;
		string team2 = D + "DeployPane/Center/TweenTransform/Tf/Panel1/Pages/Page2/", pick = "click " + D + "CombatSetUnitCardLoopPagePane/Center/TweenTransform/LoopPanel/Page1/Card_Unit(Clone)0\nwait 1\n";
		string output = Play.FromMenu(Page3 + "1\nwait 1\ndrag " + Team1 + "Items/Slot1 = -300,0\nwait 1\nclick " + team2 + "Items2/card.unit\nwait 1\n" + pick + "screen\nclick " + D + "UnitDetailPane" + Right
			+ "click " + team2 + "Items/Slot1\nwait 1\n" + pick + "screen\nclick " + D + "UnitDetailPane" + Right + "click " + D + "DeployPane/BottomRight/TweenTransform/Button1\nwait 0.3\nscreen\n", out req);
		Assert.Contains("Card/Label1 = Footman", output);
		Assert.Contains("Card/Label1 = Berserker", output);
		Assert.Contains("Temp/BubbleText(Clone)0/Label = Default team set.", output);
		Assert.Contains("User.FormationSetToDef &formationIdx=2", req);
		Assert.Contains(req, r => r.StartsWith("User.ChangeFormation ") && r.Contains("&formation[1]=10005_1005:1;10006_1006:2;10027_1008:4;10089_1009:5;10203_1010:6&"));
	}

	// A card's details come from the tables: the unit's stats and skills, an equipment's attribute and description.
	[Fact]
	public void CardDetailsFromTables()
	{
		string[] req;
		string output = Play.FromMenu(Page3 + "4\nwait 1\ndrag " + D + "UnitCardLoopPagePane/Center/TweenTransform/LoopPanel/Page1/Card_Unit(Clone)0#2 = 0,300\nwait 1\nscreen\n"
			+ "drag " + D + "UnitCardLoopPagePane/Center/TweenTransform/LoopPanel/Page2/Card_Unit(Clone)0#2 = 0,-300\nwait 1\n" + FirstUnit + "screen\nclick " + D + "UnitDetailPane/BottomLeft/TweenTransform/Button1\nwait 1\nclick " + D
			+ "CardStorePane2/Left/TweenTransform/Panel1/Tab2\nwait 1\nclick " + D + "EquipCardLoopPagePane/Center/TweenTransform/LoopPanel/Page1/Card_Equip(Clone)0\nwait 1\nscreen\n", out req);
		foreach (string s in new[] { "Card/Label1 = Storm Mage", "Label2 = HP  728\nPower  324", "Label1 = Default:Fireball", "Label2 = Magic hit on a row, 70% power.",
			"Label1 = Passive:Keen Eye", "Tf1/Name = Fire Staff LV.2", "Tf2/Attribute = +132 Power", "Desc = Fire Staff for mages." })
			Assert.Contains(s, output);
		// Drags that start on a card turn the page and back (UILoopPageDragContent) and open no details.
		Assert.DoesNotContain("UnitDetailPane", output.Substring(0, output.IndexOf("gui Show")));
		Assert.DoesNotContain("! not found", output);
	}

	// The lock goes to PlayerPrefs (CardsInfo, UIInfo.OnExit on quit): after a restart the same card offers Unlock; unlocked,
	// it offers Lock after the next. Each run leaves through the game's quit dialog (Escape back to the menu, Escape, OK).
	[Fact]
	public void LockKeptAcrossRestart()
	{
		string[] req;
		string data = Play.NewDataDir(), open = Page3 + "4\nwait 1\n" + FirstUnit + "screen\n", toggle = "click " + D + "UnitDetailPane" + Right,
			quit = "key Escape\nwait 1\nkey Escape\nwait 1\nkey Escape\nwait 1\nclick UI Root (2D)/Panel/Center/Temp/MessageBox(Clone)0/Go1/bt2\nwait 1\n",
			label = "UnitDetailPane/BottomRight/TweenTransform/Button1/Label = ";
		Assert.Contains(label + "Lock", Play.FromMenu(open + toggle + quit, out req, data));
		Assert.Contains(label + "Unlock", Play.FromMenu(open + toggle + quit, out req, data));
		Assert.Contains(label + "Lock", Play.FromMenu(open + quit, out req, data));
	}

	// Over the storage limit (here 30) a section is refused with the code's ExceedMessageBox; its Extend buys 5 slots.
	[Fact]
	public void StorageOverLimitOffersExtend()
	{
		string[] req;
		string info = File.ReadAllText(Path.Combine(Play.Root, "stubs/GameServer/data/acts/User.InfoGet.json")).Replace("\"maxCardNum\":60", "\"maxCardNum\":30");
		string output = Play.FromMenu("click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page2/Button21\nwait 3\nclick " + D + "CataloguePane/Center/TweenTransform/Book/Right/1\nwait 3\nclick "
			+ D + "SectionPane/Center/TweenTransform/Book/Right/1\nwait 1\nscreen\nclick UI Root (2D)/Panel/Center/Temp/ExceedMessageBox(Clone)/Go1/Button3\nwait 1\nscreen\nclick "
			+ "UI Root (2D)/Panel/Center/Temp/MessageBox(Clone)0/Go1/bt2\nwait 1\nscreen\n", out req, null, "User.InfoGet", info);
		Assert.Contains("ExceedMessageBox(Clone)/Go1/Label1 = Cards 37/30", output);
		Assert.Contains("Label2 = Extend the card storage for 10 crystals?", output);
		Assert.Contains(req, r => r.StartsWith("Mall.ConsumeFunction") && r.EndsWith("&functionId=2&number=1"));
		Assert.Contains("Label = Card slots +", output);
	}
}
