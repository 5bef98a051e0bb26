/*
 * Drives the game's menus with scripted command text (click, wait, drag, screen) and checks two
 * results: the output text, searched for label values, and the request list, searched for call
 * names and parameters. Each test joins the shared path snippets into one script and hands it to
 * Run. Some tests also name one call and a canned JSON reply for it, such as an empty list or a
 * refusal code, so that call answers differently. Scripts are order-sensitive: each click is
 * followed by a wait before the next step.
 */
using System.Linq;
using Xunit;

// Draw (Button13), magic box (Button35), bag (Button15) and shop (Button12), driven as a player does.
public class ShopTests
{
	/// <summary>
	/// Menu and Slot stop mid-path and are finished by the caller, so Menu + "1/Button13" reaches
	/// Page1/Button13 and Slot + "3" reaches Slot3. The other snippets end in a newline so they can
	/// be joined directly.
	/// </summary>
	const string D = StartTests.Dyn, Menu = "click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page",
		Ok = "click UI Root (2D)/Panel/Center/Temp/MessageBox(Clone)0/Go1/bt2\nwait 3\n",
		Pray = Menu + "1/Button13\nwait 2\nclick " + D + "DrawCardPane/Center/TweenTransform/Panel1/Item2\nwait 2\n",
		Box = Menu + "3/Button35\nwait 2\n", Slot = "click " + D + "MagicBoxPane/Center/TweenTransform/Panel1/Slot",
		Bag = Menu + "1/Button15\nwait 2\nclick " + D + "PropCardLoopPagePane/Center/TweenTransform/LoopPanel/Page1/Card_Prop(Clone)0\n"
			+ "click " + D + "PackagePane/BottomRight2/TweenTransform/Button1\nwait 1\n",
		Use = "click " + D + "GeneralDetailPane/BottomRight/TweenTransform/Button1\nwait 0.5\n";

	/// <summary>
	/// Passes null as the third argument of Play.FromMenu. act and answer stay null unless a test
	/// names one call and the reply to give it.
	/// </summary>
	static string Run(string commands, out string[] requests, string act = null, string answer = null)
	{
		return Play.FromMenu(commands, out requests, null, act, answer);
	}

	/// <summary>
	/// Builds n identical click-then-wait-one-second steps on one path; for example,
	/// Clicks("DropItem_UnitCard", 3) gives three such taps in a row.
	/// </summary>
	static string Clicks(string name, int n)
	{
		return string.Concat(Enumerable.Repeat("click " + D + name + "\nwait 1\n", n));
	}

	[Fact]
	public void TenDrawnCardsNewCardSkillsAndCarousel()
	{
		string[] req;
		// Screens are taken after opening the pray pane, after pressing Button1, after the first
		// card, after eleven more card taps and after six drags of -20,0, so each label checked
		// below appears in at least one dump.
		string output = Run(Pray + "screen\nclick " + D + "PrayPane/Bottom/TweenTransform/Button1\nwait 1\nscreen\n" + Ok
			+ Clicks("DropItem_UnitCard", 1) + "screen\n" + Clicks("DropItem_UnitCard", 8) + Clicks("DropItem_EquipCard", 2) + "screen\n"
			+ string.Concat(Enumerable.Repeat("drag UI.3D/Camera/Canvas/Panel/EllipseLayout(Clone) = -20,0\nwait 1\n", 6)) + "screen\n", out req);
		Assert.Contains("PrayPane/Bottom/TweenTransform/Button1/Price = 300", output);
		Assert.Contains("Go1/Label2 = Draw for 270 crystals?", output);
		// Only the request shows how many cards were asked for; it must both start with the call
		// name and end with drawCardsNum=10.
		Assert.Contains(req, r => r.StartsWith("Mall.DrawCard") && r.EndsWith("drawCardsNum=10"));
		Assert.Contains("DropItem_UnitCard/Card/Hp = 1350", output);
		Assert.Contains("Item_SKillDesc(Clone)/NameLabel = Default:Fireball", output);
		Assert.Contains("EllipseLayout(Clone)/Item_EllipseLayout(Clone)0/Name = Dragon Lord", output);
		// Dragged to the left past its end, the carousel stops with the last card in front.
		int end = output.LastIndexOf("gui Show"), start = output.LastIndexOf("gui Show", end - 1);
		// start and end bracket the text between the last two "gui Show" markers, so the name is
		// checked in the final dump only.
		Assert.Contains("Item_EllipseLayout(Clone)0/Name = Long Bow", output.Substring(start, end - start));
	}

	// One card goes straight back to the pray pane; a draw the player can't pay is refused before any request.
	[Fact]
	public void DrawRefusedWhenCrystalsRunShort()
	{
		string[] req;
		// b is finished with 1 or 2 to pick a pray button; card confirms the dialog and taps the
		// single card the stubbed reply returns.
		string b = "click " + D + "PrayPane/Bottom/TweenTransform/Button", card = "wait 1\n" + Ok + Clicks("DropItem_UnitCard", 1);
		string output = Run(Pray + b + "1\n" + card + b + "2\n" + card + "click " + D + "PrayPane/Bottom/TweenTransform/Button2\nwait 0.5\nscreen\n", out req,
			"Mall.DrawCard", "{\"ret\":0,\"msg\":\"\",\"data\":[{\"id\":\"10027_2101\",\"level\":1}]}");
		// Three presses are scripted, but only the first two may reach the server.
		Assert.Equal(2, req.Count(r => r.StartsWith("Mall.DrawCard")));
		Assert.Contains("BubbleText(Clone)0/Label(Clone) = Not enough crystals.", output);
		Assert.Contains("Crystal/Label = 20", output);
	}

	// The same new unit twice in one draw: only the first opens the new-card pane, and the second goes with one tap to the carousel.
	[Fact]
	public void NewUnitDrawnTwiceIsNewOnce()
	{
		string[] req;
		// The stubbed reply holds two ids that share 10106 and differ after the underscore; three
		// card taps follow the confirm.
		string output = Run(Pray + "click " + D + "PrayPane/Bottom/TweenTransform/Button1\nwait 1\n" + Ok + Clicks("DropItem_UnitCard", 3) + "screen\n", out req,
			"Mall.DrawCard", "{\"ret\":0,\"msg\":\"\",\"data\":[{\"id\":\"10106_2101\",\"level\":1},{\"id\":\"10106_2102\",\"level\":1}]}");
		// The pane's path must be absent from the whole output, not just the last dump.
		Assert.DoesNotContain(D + "NewCardPane", output);
		Assert.Contains("EllipseLayout(Clone)/Item_EllipseLayout(Clone)0/Name = Dragon Lord", output);
	}

	[Fact]
	public void CultivationStartedPaidAndCollected()
	{
		string[] req;
		// Slot 3 gets a unit, is confirmed, then paid off with Button2 and reopened; slot 1 is
		// then opened and Button1 confirmed.
		string output = Run(Box + Slot + "3\nwait 2\nclick " + D + "MagicUnitPane/Center/TweenTransform/LoopPanel/Page1/Card_Unit(Clone)0\nwait 1\nscreen\n"
			+ "click " + D + "MagicBoxSelectPane/BottomRight2/TweenTransform/Button1\nwait 2\nscreen\n"
			+ "click " + D + "MagicBoxPane/BottomRight2/TweenTransform/Button2\nwait 1\n" + Ok + Slot + "3\nwait 0.5\nscreen\n"
			+ Slot + "1\nwait 1\nclick " + D + "MagicBoxPane/BottomRight2/TweenTransform/Button1\nwait 1\n" + Ok, out req);
		Assert.Contains("MagicBoxSelectPane/BottomLeft/TweenTransform/Label1 = Time 01:30:00, EXP +260", output);
		// Only the prefix 01:29:5 is matched, so any final seconds digit passes.
		Assert.Contains("Slot3/Time/Label = 01:29:5", output);
		Assert.Contains(req, r => r.StartsWith("Cards.startCulCard") && r.Contains("10001_1013"));
		Assert.Contains(req, r => r.StartsWith("Cards.payforCulCD"));
		Assert.Contains("Label(Clone) = EXP +260, now Lv.", output);
		Assert.Contains("Crystal/Label = 346", output);
		// Slot 1 was already training when the pane opened.
		Assert.Contains(req, r => r.StartsWith("Cards.CancelCulCard") && r.Contains("10088_1014"));
	}

	// The countdown runs on game time; slots are bought while the crystals last (slot 6 costs 400).
	[Fact]
	public void TrainingEndsInGameTimeAndSlotsCostCrystals()
	{
		string[] req;
		// Slots 4 and 5 are confirmed through the dialog; slot 6 gets no confirm because only its
		// message is expected.
		string output = Run(Box + "wait 3600\nscreen\n" + Slot + "4\nwait 1\n" + Ok + Slot + "5\nwait 1\n" + Ok + Slot + "6\nwait 0.5\nscreen\n", out req);
		Assert.Contains("Slot1/Title = Tap to collect", output);
		// Three slots are tapped, but slot 6 must not produce a request.
		Assert.Equal(2, req.Count(r => r.StartsWith("Cards.addCulSlot")));
		Assert.Contains("Label(Clone) = Needs 400 crystals.", output);
		Assert.Contains("Slot5/Exp = Tap to add a card", output);
	}

	[Fact]
	public void PropUsedThenNoneLeft()
	{
		string[] req;
		// Use is pressed twice, once before and once after the dropped card is tapped; the second
		// press gives the none-left message.
		string output = Run(Bag + Use + Ok + "screen\n" + Clicks("DropItem_UnitCard", 1) + Use + "screen\n", out req);
		Assert.Contains(req, r => r.StartsWith("Mall.ConsumeProperty") && r.Contains("70004"));
		Assert.Contains("DropItem_UnitCard/Card/Name = Ranger", output);
		Assert.Contains("Label(Clone) = You have none left.", output);
	}

	[Fact]
	public void ShopPurchase()
	{
		string[] req;
		string output = Run(Menu + "1/Button12\nwait 2\nscreen\nclick " + D + "ShopPane/Center/TweenTransform/Panel1/Item_Shop(Clone)0/Buy\nwait 3\nscreen\n", out req);
		Assert.Contains("Item_Shop(Clone)0/Title = Vigor Potion", output);
		Assert.Contains("Item_Shop(Clone)0/Buy/Price = 5000", output);
		Assert.Contains(req, r => r.StartsWith("Mall.BuyPropertyCard") && r.Contains("70001"));
		Assert.Contains("DropItem_PropCard/Card/Name = Spring Water", output);
		Assert.Contains("Crystal/Label = 330", output);
		Assert.Contains("Item_Shop(Clone)0/Title = Starter Pack", output);
	}

	/// <summary>
	/// The script that opens the shop and taps the first row's Buy, shared by the two tests that
	/// stub a reply.
	/// </summary>
	const string Shop = Menu + "1/Button12\nwait 2\nclick " + D + "ShopPane/Center/TweenTransform/Panel1/Item_Shop(Clone)0/Buy\nwait 3\nscreen\n";

	// With no props on sale the first row is a card package (Mall_InfoGet), bought with Mall_ConsumePackage.
	[Fact]
	public void PackageBought()
	{
		string[] req;
		// The empty data list for ReleasedPropertyGet is what puts the package in the first row.
		string output = Run(Shop, out req, "Mall.ReleasedPropertyGet", "{\"ret\":0,\"msg\":\"\",\"data\":[]}");
		Assert.Contains(req, r => r.StartsWith("Mall.ConsumePackage") && r.EndsWith("packageId=1"));
		Assert.Contains("DropItem_UnitCard/Card/Name = Ranger", output);
		Assert.Contains("Crystal/Label = 290", output);
	}

	// The shop checks nothing itself: the server's refusal comes back as the code's error dialog.
	[Fact]
	public void PurchaseRefusedByTheServer()
	{
		string[] req;
		string output = Run(Shop, out req, "Mall.BuyPropertyCard", "{\"ret\":12,\"msg\":\"\",\"data\":null}");
		Assert.Contains("Go1/Label2 = Undefined ErrorCode: 12", output);
		// 350 here, against 330 after the successful buy in ShopPurchase.
		Assert.Contains("Crystal/Label = 350", output);
	}
}
