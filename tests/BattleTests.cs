/*
 * Drives the Player process through the first section's battles with scripted clicks and waits,
 * then checks its printed screen dumps and the requests GameServer recorded; the last three facts
 * instead load the database and call UnitModel and SkillModel in process. The command strings are
 * built from the constants: Enter reaches the formation pane, Auto or Turn fights, and Win1 and
 * Win2 add the waits and drop clicks for the first and second battles. Each test gets a fresh
 * server and temporary data directory, except the restart test, which passes one server and one
 * directory to two runs so that bat.sv and the request list carry over.
 */
using System.IO;
using System.Linq;
using Xunit;

// Adventure to battle to rewards (main menu Button21), driven as a player does; then the combat rules it rests on, in process.
public class BattleTests
{
	const string D = StartTests.Dyn, MessageBoxOk = "UI Root (2D)/Panel/Center/Temp/MessageBox(Clone)0/Go1/bt2";
	/// <summary>
	/// The first entry of each book page is clicked twice in a row, picking the chapter and then
	/// the section; the last wait is the longest, before the formation pane is read.
	/// </summary>
	public const string Enter = "click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page2/Button21\nwait 3\nclick " + D + "CataloguePane/Center/TweenTransform/Book/Right/1\nwait 3\nclick " + D + "SectionPane/Center/TweenTransform/Book/Right/1\nwait 6\n";
	public const string Auto = "click " + D + "CombatStancePane/Bottom/TweenTransform/AutoButton\n";
	const string Drops1 = "click " + D + "DropItem_Simple\nwait 2\nclick " + D + "DropItem_MatCard\nwait 8\n";
	public const string Win1 = Auto + "wait 25\n" + Drops1;
	/// <summary>
	/// Card ends in # so that Turn can append the card numbers 1 to 5 to it.
	/// </summary>
	const string Card = "click " + D + "CombatPane/BottomLeft/TweenTransform/Table/Combat_Card(Clone)0#";
	// Picks the hand's five cards and plays them.
	public const string Turn = Card + "1\n" + Card + "2\n" + Card + "3\n" + Card + "4\n" + Card + "5\nclick " + D + "CombatPane/Bottom/TweenTransform/PlayButton\nwait 10\n";
	/// <summary>
	/// The second battle gets a longer wait than Win1 and three drops: simple, unit card, simple.
	/// </summary>
	public const string Win2 = Auto + "wait 40\nclick " + D + "DropItem_Simple\nwait 2\nclick " + D + "DropItem_UnitCard\nwait 2\nclick " + D + "DropItem_Simple\nwait 5\n";

	/// <summary>
	/// The server is not stopped here, so a caller can run twice against it and must stop it. Boot
	/// is left out when a second run uses other start commands. The requests are copied under a
	/// lock on server.Requests, so the array is a snapshot.
	/// </summary>
	static string Run(GameServer server, string dataDir, string commands, out string[] requests, bool boot = true)
	{
		string output = Play.Run(server, dataDir, (boot ? StartTests.Boot : "") + commands);
		lock (server.Requests)
			requests = server.Requests.ToArray();
		return output;
	}

	// rookie: the stand-in's second player, whose team is the Light Priest alone
	static string Run(string commands, out string[] requests, bool rookie = false)
	{
		GameServer server = Play.NewServer();
		// The replaced User.InfoGet answer must be set before the run, as the boot commands fetch
		// it.
		if (rookie)
			server.SetAnswer("User.InfoGet", File.ReadAllText(Path.Combine(Play.Root, "stubs", "GameServer", "data", "rookie", "acts", "User.InfoGet.json")));
		string output = Run(server, Play.NewDataDir(), commands, out requests);
		server.Stop();
		return output;
	}

	static string DropLog(string[] requests)
	{
		// Single throws unless exactly one Section.DropGet was sent; the result is the text after
		// the first &combatLog=, up to any further occurrence.
		return requests.Single(r => r.StartsWith("Section.DropGet")).Split("&combatLog=")[1];
	}

	[Fact]
	public void ChooseChapterAndSectionThenEnter()
	{
		string[] req;
		// Replace hits both wait 3 steps in Enter, so the chapter book and the section book each
		// print a screen before the final formation pane dump.
		string output = Run(Enter.Replace("wait 3\n", "wait 3\nscreen\n") + "screen\n", out req);
		Assert.Contains("Book/Right/1/Name = Dragon Peak", output);
		Assert.Contains("Book/Right/1/Name = Dragon Trail", output);
		Assert.Contains("CombatStancePane/Left/TweenTransform/Title/Label = [FFFF3F]1[-]/2", output);
		Assert.Contains(req, r => r.StartsWith("Section.MonsterGet") && r.EndsWith("&sectionId=502"));
	}

	// On the formation before the fight, the unit of slot 1 dragged onto the empty slot 3; Retreat saves the formation.
	[Fact]
	public void UnitMovedOnFormationPane()
	{
		string[] req;
		Run(Enter + "drag " + D + "CombatStancePane/Center/TweenTransform/Items/CardIcon_Stance(Clone)0#1 = 223,-155\nwait 1\nclick " + D
			+ "CombatStancePane/Bottom/TweenTransform/BackButton\nwait 3\n", out req);
		// The asserted prefix fixes the whole formation[0] field, so any other slot order fails.
		Assert.Contains(req, r => r.StartsWith("User.ChangeFormation &formation[0]=10005_1005:2;10001_1001:3;10002_1002:4;10003_1003:5;10004_1004:6&"));
	}

	[Fact]
	public void SameSeedsPlayTheSameBattleTwice()
	{
		string[] a, b;
		// CombatButton starts the first fight by hand, played by two Turns; the second battle is
		// left to Auto inside Win2.
		string hand = "click " + D + "CombatStancePane/Bottom/TweenTransform/CombatButton\nwait 8\n" + Turn + Turn + Drops1;
		Run(Enter + hand + Win2, out a);
		Run(Enter + hand + Win2, out b);
		Assert.Contains("&winBatNum=2&", a.Single(r => r.StartsWith("Section.DropGet")));
		// The length check keeps two empty or near-empty logs from passing the equality below.
		Assert.True(DropLog(a).Length > 100);
		// Two separate servers and data directories give equal combat logs, so the battle depends
		// only on what the runs share.
		Assert.Equal(DropLog(a), DropLog(b));
	}

	[Fact]
	public void WinGivesDropsLevelUpAndLottoThenEnergyIsFull()
	{
		string[] req;
		string output = Run(Enter + Win1 + Win2 + "screen\nclick " + D + "SummaryPane/Center/TweenTransform\nwait 2\nscreen\nwait 8\nclick " + D + "LottoPane/Bottom/TweenTransform/Button1\nwait 4\nclick " + D + "Cards(Clone)/Item2/Go1\nwait 3\nclick " + D + "Cards(Clone)/Item2/Go1\nwait 3\nclick " + D + "AdventurePane/BottomRight/TweenTransform/Button1\nwait 0.5\nscreen\n", out req);
		Assert.Contains("SummaryPane/Right/TweenTransform/Label2 = Cards +3", output);
		Assert.Contains("LevUpPane/Center/TweenTransform/LevUp/LevNum = Level 11", output);
		Assert.Contains(req, r => r.StartsWith("Section.DrawCardEnd"));
		Assert.Contains("BubbleText(Clone)0/Label = Energy is full.", output);
		Assert.Contains("AdventurePane/BottomRight/TweenTransform/Button2/Label2 = [FFFFFF]35[-]/35", output);
	}

	[Fact]
	public void DefeatThenRevive()
	{
		string[] req;
		// With rookie set, Auto is expected to lose within 40 seconds, bringing up DefeatPane.
		string output = Run(Enter + Auto + "wait 40\nscreen\nclick " + D + "DefeatPane/Center/TweenTransform/ReviveButton\nwait 1\nclick " + MessageBoxOk + "\nwait 3\nscreen\n", out req, true);
		Assert.Contains("DefeatPane/Center/TweenTransform/ReviveButton/Label = Revive", output);
		Assert.Contains(req, r => r.StartsWith("Mall.ConsumeFunction") && r.EndsWith("&functionId=5&number=1"));
		// Searching only after the Revive label requires the 1/2 formation title to appear again
		// after the revive.
		Assert.Contains("CombatStancePane/Left/TweenTransform/Title/Label = [FFFF3F]1[-]/2", output.Substring(output.IndexOf("ReviveButton/Label")));
	}

	[Fact]
	public void RetreatAfterTheFirstWinPaysItsDrops()
	{
		string[] req;
		string output = Run(Enter + Win1 + "click " + D + "CombatStancePane/Bottom/TweenTransform/BackButton\nwait 1\nclick " + MessageBoxOk + "\nwait 8\nscreen\n", out req);
		Assert.Contains("&winBatNum=1&", req.Single(r => r.StartsWith("Section.DropGet")));
		Assert.True(DropLog(req).Length > 100);
		Assert.Contains("SummaryPane/Right/TweenTransform/Label2 = Cards +1", output);
	}

	[Fact]
	public void RestartedPlayerResumesTheSavedBattle()
	{
		GameServer server = Play.NewServer();
		string data = Play.NewDataDir();
		string[] req;
		// This run ends eight seconds into the first fight, leaving CurSavePoint 2 in bat.sv.
		Run(server, data, Enter + Auto + "wait 8\n", out req);
		Assert.Contains("\"CurSavePoint\":2", File.ReadAllText(Path.Combine(data, "bat.sv")));
		// The second run skips Boot and enters through StartTests.Enter and RewardBack on the same
		// data directory.
		string output = Run(server, data, StartTests.Enter + StartTests.RewardBack + "wait 25\nscreen\n", out req, false);
		server.Stop();
		Assert.Contains("DropItem_Simple/Reward/Num = 150", output);
		// req is cumulative because the server is shared, so a single StartBattle means the
		// resumed battle did not start a new one.
		Assert.Single(req, r => r.StartsWith("Section.StartBattle"));
	}

	static UnitModel Unit()
	{
		// LoadDatabase runs on every call, before each unit is built.
		Play.LoadDatabase();
		return new UnitModel(1004, 10004, 10, new Position(0, 0), true);
	}

	[Fact]
	public void ShieldSlotAbsorbsDamageAndIsReadBack()
	{
		UnitModel unit = Unit();
		int hp = unit.Hp;
		unit.GetUnitBuff().SetValBuff(BUFF_MEMBERS.shield, 100);
		UnitModel.HPLossInfo loss;
		UnitModel.LogInfo log;
		// A 30-point physical hit against a 100 shield: Hp stays unchanged and the shield keeps
		// 70.
		unit.calHpLoss(30, SkillModel.ATTACK_TYPE_PHYSICAL, new UnitModel.DefenceIngnore(), false, false, out loss, out log);
		Assert.Equal(hp, unit.Hp);
		Assert.Equal(70, unit.GetUnitBuff().GetValBuff(BUFF_MEMBERS.shield));
		// A mixed attack's spell half meets only what its physical half left of the shield.
		unit.calHpLoss(100, SkillModel.ATTACK_TYPE_MIX, new UnitModel.DefenceIngnore(), false, false, out loss, out log);
		// With 70 left, a 100-point mixed hit empties it.
		Assert.Equal(0, unit.GetUnitBuff().GetValBuff(BUFF_MEMBERS.shield));
	}

	[Fact]
	public void ReviveSlotBringsADyingUnitBack()
	{
		UnitModel unit = Unit();
		unit.GetUnitBuff().SetValBuff(BUFF_MEMBERS.reviveOneself, 50);
		UnitModel.HPLossInfo loss;
		// Taking exactly the current Hp brings the unit to 0 without the revive firing yet.
		unit.reduceHP(unit.Hp, 0, false, out loss);
		Assert.Equal(0, unit.Hp);
		// The death trigger runs with PreBattle as the current combat log phase.
		CombatLogManager.Instance().BeginLogPhase(LogPhaseName.PreBattle);
		unit.trgDeathPasSkillAndRevive();
		// With the revive slot at 50, half of MaxHp (integer division) comes back.
		Assert.Equal(unit.MaxHp / 2, unit.Hp);
		Assert.False(unit.Dead);
	}

	[Fact]
	public void PassiveSkillIsFoundAsPassive()
	{
		Assert.Equal((int)SKILL_TYPE.PASSIVE, new SkillModel(302, Unit()).SkillType);
	}
}
