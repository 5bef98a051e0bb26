using System.IO;
using System.Linq;
using Xunit;

// Card upgrade, compose and sale (main menu page 3), driven as a player does.
public class CardsTests
{
	const string D = StartTests.Dyn, Page3 = "click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page3/Button3",
		Staff = Page3 + "2\nwait 1\nclick " + D + "UpgradePane2/Left/TweenTransform/Panel1/Tab2\nwait 1\nclick " + D + "EquipCardLoopPagePane/Center/TweenTransform/LoopPanel/Page1/Card_Equip(Clone)0\nwait 1\n"
			+ "click " + D + "UpgradeCardPane2/Center/TweenTransform/Panel1/Table/UpgradeCardGroup/Button\nwait 1\nscreen\nclick " + D + "UpgradeCardPane2/BottomRight2/TweenTransform/Button1\n",
		Paladin = Page3 + "3\nwait 1\nclick " + D + "compose.unit/Center/TweenTransform/Panel1/Table/ComposeCardGroup/Grid/CardIcon_Compose(Clone)0\nwait 1\n",
		Compose = "click " + D + "ComposeCardPane2/BottomRight2/TweenTransform/Button1\n",
		Box = "click UI Root (2D)/Panel/Center/Temp/MessageBox(Clone)0/Go1/bt", Sell = "click " + D + "SellCardPane/BottomRight2/TweenTransform/Button1\nwait 1\n";

	static string Run(string commands, out string[] requests, string act = null, string answer = null)
	{
		string output = Play.FromMenu(commands, out requests, null, act, answer);
		requests = requests.Where(r => r.StartsWith("Cards.")).ToArray();
		return output;
	}

	// Three whetstones on the Fire Staff: the tables predict EXP +300 for 113 gold and a level up; the answer's bonus power is added.
	[Fact]
	public void UpgradeRequestBuiltFromChosenCards()
	{
		string[] req;
		string output = Run(Staff + "wait 2\nscreen\n", out req);
		Assert.Contains("Label1 = 3 cards, 113 gold, EXP +300", output);
		Assert.Contains("ExpRate = 300/165", output);
		Assert.Contains("MaxLevel = Max Lv.35", output);
		Assert.Equal(new[] { "Cards.Upgrade &mainCardId=20022_2006&useCardIds=40003_4005,40003_4006,40003_4007&level=3" }, req);
		Assert.Contains("Gold/Label = 51887", output);
		Assert.Contains("Card/Power = 149", output);
	}

	// The code checks the gold itself: nothing goes to the server.
	[Fact]
	public void UpgradeBeyondTheGoldIsRefusedByTheCode()
	{
		string[] req;
		string info = File.ReadAllText(Path.Combine(Play.Root, "stubs", "GameServer", "data", "acts", "User.InfoGet.json")).Replace("\"gold\":52000", "\"gold\":100");
		string output = Run(Staff + "wait 0.5\nscreen\n", out req, "User.InfoGet", info);
		Assert.Contains("Label(Clone) = Needs 113 gold.", output);
		Assert.Empty(req);
	}

	// Paladin from 5 fragments and a soul crystal; a second try finds the materials gone.
	[Fact]
	public void ComposedCardShown()
	{
		string[] req;
		string output = Run(Paladin + "screen\n" + Compose + "wait 5\nscreen\nclick UI Root (2D)/Panel/Center/Temp/ComposeDropCard(Clone)\nwait 1\n" + Compose + "wait 0.5\nscreen\n", out req);
		Assert.Contains("CoreIcon/Num = 5/5", output);
		Assert.Contains("Cost/Label = 2000 gold", output);
		Assert.Equal(new[] { "Cards.Compose &formulaId=1&useCardIds=41001_4008" }, req);
		Assert.Contains("ComposeDropCard(Clone)/Container/Card/Name = Paladin", output);
		Assert.Contains("CoreIcon/Num = 0/5", output);
		Assert.Contains("Gold/Label = 50000", output);
		Assert.Contains("Label = Not enough materials.", output);
	}

	// The two goblins fetch 6 gold; the first sale is cancelled at the question.
	[Fact]
	public void SaleChangesGold()
	{
		string[] req;
		string output = Run(Page3 + "4\nwait 1\nclick " + D + "CardStorePane2/BottomRight/TweenTransform/Button1\nwait 1\nclick " + D
			+ "SellCardPane/Center/TweenTransform/Panel1/Table/SellCardGroup(Clone)/Button\nwait 1\n" + Sell + "screen\n" + Box + "1\nwait 1\n" + Sell + Box + "2\nwait 1\nscreen\n", out req);
		Assert.Contains("SellMoney = 6", output);
		Assert.Contains("Label2 = Sell the chosen cards?", output);
		Assert.Equal(new[] { "Cards.Sell &cardIds=10080_1011,10080_1012" }, req);
		Assert.Contains("Gold/Label = 52006", output);
		Assert.Contains("CardNum = Cards 35/60", output);
	}
}
