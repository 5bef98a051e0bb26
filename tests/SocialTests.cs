/*
 * Drives the Player through main menu page 4: Page4 plus a digit opens the add-ID (1), spread (3),
 * friends (2) or mail (4) pane. Run goes through Play.FromMenu on a fresh server, optionally
 * replacing one act's answer. Results are read from screen dumps and the recorded requests; gold
 * starts at 52000, as the refused gift code shows, and the mail claim and gift code are checked
 * against that.
 */
using System.Linq;
using Xunit;

// Mail, friends, invitations and gift codes (main menu page 4), driven as a player does.
public class SocialTests
{
	/// <summary>
	/// Page4 ends in Button4 so that each test appends the tab digit.
	/// </summary>
	const string D = StartTests.Dyn, Page4 = "click " + D + "MainPane/Center/TweenTransform/Panel1/Pages/Page4/Button4";

	static string Run(string commands, out string[] requests, string act = null, string answer = null)
	{
		return Play.FromMenu(commands, out requests, null, act, answer);
	}

	[Fact]
	public void MailAttachmentClaimedIntoGold()
	{
		string[] req;
		// Item3 opens the mailbox holding the gift mail; its Button1 claims it, and the three drop
		// clicks dismiss the rewards.
		string output = Run(Page4 + "4\nwait 2\nclick " + D + "MailPane2/Left/TweenTransform/Panel1/Item3\nscreen\nclick " + D + "MailPane2/Center/TweenTransform/Panel1/0/Button1\nwait 2\n"
			+ "click " + D + "DropItem_Simple\nwait 1\nclick " + D + "DropItem_Simple\nwait 1\nclick " + D + "DropItem_MatCard\nwait 2\nscreen\n", out req);
		Assert.Contains("Panel1/0/Content/Sys = Thanks for playing! Here is a gift.", output);
		Assert.Contains("Mail.Receive &mailId=99_1", req);
		// 52000 gold before, 57000 after the attachment.
		Assert.Contains("Gold/Label = 57000", output);
	}

	// Accepting Eve's invitation from the mail; the server then lists her among the friends.
	[Fact]
	public void FriendAddedAndListed()
	{
		string[] req;
		string output = Run(Page4 + "4\nwait 2\nclick " + D + "MailPane2/Left/TweenTransform/Panel1/Item2\nclick " + D + "MailPane2/Center/TweenTransform/Panel1/0/Button2\nwait 2\n"
			+ "click " + D + "MailPane2/BottomLeft/TweenTransform/Button1\nwait 1\n" + Page4 + "2\nwait 2\nscreen\n", out req,
			"Friend.Get", "{\"ret\":0,\"msg\":\"\",\"data\":[{\"friendId\":20005,\"fname\":\"Eve\",\"level\":9,\"iconId\":5,\"lastLoginTime\":1378108800}]}");
		Assert.Contains(req, r => r.StartsWith("Mail.DealWithFrdReq") && r.EndsWith("&mailId=3_3&agree=1"));
		Assert.Contains("Item_Friend(Clone)0/Name/Sys = Eve  Lv.9", output);
		Assert.Contains("Item_Friend(Clone)0/Time = Last login:", output);
	}

	// Two invited friends, rewards 1 and 2 open: row i is the tier of i+1 friends, so the first two rows claim and the third is not reached.
	[Fact]
	public void InviteRewardClaimed()
	{
		string[] req;
		// row ends in # so that the indices 1 to 3 can be appended.
		string row = "click " + D + "FriendRewardPane/Center/TweenTransform/Panel1/Item_FriendReward(Clone)0#";
		string output = Run(Page4 + "3\nwait 2\nclick " + D + "SpreadPane/Left/TweenTransform/Panel1/Item2\nwait 1\nscreen\n"
			+ row + "1/Get/Button1\nwait 2\nscreen\nclick " + D + "DropItem_Simple\nwait 1\n" + row + "2/Get/Button1\nwait 2\nclick " + D + "DropItem_Simple\nwait 1\n"
			+ row + "3/Get/Button1\nwait 2\n", out req);
		Assert.Contains("Item_FriendReward(Clone)0/Title = Invite 1 friends", output);
		Assert.Contains("DropItem_Simple/Reward/Num = 10", output);
		// Equal on the filtered list means exactly these two claims in this order; the third row's
		// click sends nothing.
		Assert.Equal(new[] { "User.GetInviteRwd &rewardIds=1", "User.GetInviteRwd &rewardIds=2" }, req.Where(r => r.StartsWith("User.GetInviteRwd")));
	}

	[Fact]
	public void GiftCodeRedeemed()
	{
		string[] req;
		string output = Run(Page4 + "3\nwait 2\nclick " + D + "SpreadPane/Left/TweenTransform/Panel1/Item3\ntype " + D + "GiftCodePane/Center/TweenTransform/Input = GIFT2013\n"
			+ "click " + D + "GiftCodePane/BottomRight/TweenTransform/Button1\nwait 2\nclick " + D + "DropItem_Simple\nwait 1\nscreen\n", out req);
		Assert.Contains("User.ConsumeGiftCode &giftCode=GIFT2013", req);
		// 52000 + 2000 from the code = 54000.
		Assert.Contains("Gold/Label = 54000", output);
	}

	[Fact]
	public void RefusedGiftCodeShowsErrorText()
	{
		string[] req;
		string output = Run(Page4 + "3\nwait 2\nclick " + D + "SpreadPane/Left/TweenTransform/Panel1/Item3\ntype " + D + "GiftCodePane/Center/TweenTransform/Input = USED2013\n"
			+ "click " + D + "GiftCodePane/BottomRight/TweenTransform/Button1\nwait 1\nscreen\n", out req, "User.ConsumeGiftCode", "{\"ret\":301,\"msg\":\"used\",\"data\":0}");
		Assert.Contains("Label2 = Undefined ErrorCode: 301", output);
		Assert.Contains("Gold/Label = 52000", output);
	}

	// The code checks the id's length itself: nothing goes to the server.
	[Fact]
	public void ShortFriendIdIsRefusedByTheCode()
	{
		string[] req;
		// The typed ID has 5 digits, where 9 are required.
		string output = Run(Page4 + "1\nwait 2\ntype " + D + "AddIDPane/Center/TweenTransform/Input = 20002\nclick " + D + "AddIDPane/BottomRight/TweenTransform/Button1\nwait 0.3\nscreen\n", out req);
		Assert.Contains("BubbleText(Clone)0/Label(Clone) = An ID has 9 digits.", output);
		Assert.DoesNotContain(req, r => r.StartsWith("Mail.SendInvite"));
	}
}
