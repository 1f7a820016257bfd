/*
 * Drives the clan screens end to end through the game harness while acting as several players.
 * Load switches the game between saved data folders, one per device, and Post stands in for other
 * players by sending form bodies straight to the server's endpoints. The scenario tests chain
 * presses and typed text, then check the game's UI fields, saved values and reported achievements.
 * ParseRecords calls the record parsers directly, and CreateFormRules checks the create form's
 * input filters. Refresh resets the game's throttle, so reopening the screen fetches again and
 * shows changes made on the server.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClanTests : GameTest
{
	// Another player's game posting to the server.
	string Post(string endpoint, string body)
	{
		// A new client is made for each call, and the blocking .Result waits finish the post
		// before the next harness step runs, so the game's next fetch already sees it.
		using var http = new HttpClient();
		// The body is sent as given, so callers pre-encode values. The clan name's space is
		// encoded twice (%2520), the server receives "Open%20Hill", and the game decodes that to
		// "Open Hill", as ParseUnfilled does.
		var content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
		// For example, endpoint CrewJoin posts to Server.Url/System/<SystemName>/CrewJoin.php. The
		// raw reply is returned so callers can check it, such as the "1:" prefix in FullClan or
		// the colon-split secret in ClansInside.
		return http.PostAsync(Server.Url + "/System/" + App.SystemName + "/" + endpoint + ".php", content).Result.Content.ReadAsStringAsync().Result;
	}

	void CreateClan(string name, string tag)
	{
		// With no clan yet, the screen opens with a popup, which Answer closes before the create
		// tab is pressed.
		Run("press MainTeam");
		Answer();
		Run("press CrewOutTab1");
		// The name goes in first because the tag field stays locked until the name is valid.
		Run("type CrewCreateName " + name);
		Run("type CrewCreateTag " + tag);
		Run("press CrewCreateButton");
	}

	// The clan screen again once the game's 60 s throttle has passed.
	void Refresh()
	{
		// An elapsed time of 60 satisfies the throttle, so the next MainTeam press runs a fresh
		// check instead of reusing the last crew data.
		Game.TimeSinceLastCrewButton = 60;
		Run("press CrewBack");
		Run("press MainTeam");
	}

	// Open clans listed; create (name/tag rules, icon, privacy, motto); search by invite code and join; the lord kicks.
	[Fact]
	public void ClansOutside()
	{
		// Both data folders are kept so the test can move between Ann's and Cid's devices with
		// Load.
		string ann = EngineHost.DataPath, cid = NewDevice();
		// Bob exists only on the server, and his open clan (privacy 0, icon 2) is in place before
		// Ann opens the screen, so it is the single listed row.
		Post("CrewCreate", "DeviceID=bob&PlayerName=Bob&CrewName=Open%2520Hill&CrewTag=OPN&CrewIcon=2&CrewMotto=Hi&CrewPrivacy=0");
		Login("Ann");
		Run("press MainTeam");
		Answer();
		Assert.True(Shown("CrewJoinMenu"));
		Assert.Equal("Open Hill", Game.JoinCrewNames[0].text);
		Assert.Equal("1/20", Game.JoinCrewMembers[0].text);
		Assert.Equal("(OPN) Lord Bob - \"Hi\"", Game.JoinCrewTops[0].text);
		Assert.False(Game.JoinCrewRows[1].activeSelf);

		Run("press CrewOutTab1");
		// "Abc" is too short, so the error shows and the tag field stays locked.
		Run("type CrewCreateName Abc");
		Assert.True(Shown("CrewCreateNameError"));
		Assert.Contains("not interactable", Run("type CrewCreateTag XYZ"));
		// Run's output quotes the field's new text. The double space collapses and "!" is dropped,
		// giving "Ann Hill".
		Assert.Contains("\"Ann Hill\"", Run("type CrewCreateName Ann  Hill!"));
		// "ab" is too short a tag, so create stays locked.
		Run("type CrewCreateTag ab");
		Assert.Contains("not interactable", Run("press CrewCreateButton"));
		// The tag is upper-cased and cut to three letters, so "xyzw" becomes "XYZ".
		Assert.Contains("\"XYZ\"", Run("type CrewCreateTag xyzw"));
		Run("press CrewCreateIcon");
		Assert.True(Shown("CrewChooseIconMenu"));
		Run("press CrewChooseIconButton3");
		Assert.False(Shown("CrewChooseIconMenu"));
		// Privacy is toggled on, which keeps this clan out of the open list on Cid's device.
		Run("press CrewCreatePrivacy");
		Run("type CrewCreateMotto Up we go");
		Run("press CrewCreateButton");
		Assert.True(Shown("CrewMineMenu"));
		Assert.Equal("Ann Hill", Text("CrewMineName"));
		Assert.Equal("XYZ", Text("CrewMineTag"));
		Assert.Equal("[Lord] Ann", Game.CrewMineMembersNames[0].text);
		Assert.Equal("[Lord] Ann - \"Up we go\"", Text("CrewMineMessage"));
		Assert.Equal("1/20", Text("CrewMineMembersValue"));
		Assert.Equal("+0.5%", Text("CrewMineProductionValue"));
		Assert.Same(Game.CrewIcons[3], Game.CrewMineIcon.sprite);
		string code = Text("CrewMineInviteCodeValue");
		// Invite codes are eight upper-case letters or digits, and this one is kept to find the
		// private clan later.
		Assert.Matches("^[A-Z0-9]{8}$", code);

		// Another device: the private clan is not listed, the invite code finds it.
		Load(cid);
		Login("Cid");
		Run("press MainTeam");
		Answer();
		// Only Bob's open clan is listed, because Ann's private clan is left out.
		Assert.Equal("Open Hill", Game.JoinCrewNames[0].text);
		Assert.False(Game.JoinCrewRows[1].activeSelf);
		// Cid joins the open clan and chats there; its lord kicks him and the next check puts him out.
		Run("press PurchaseCenter");
		Run("press CrewInTab1");
		Run("type CrewChatInput Hi Bob");
		Run("press CrewChatSend");
		// Bob kicks Cid directly at the server, using the clan ID Cid's game saved and Cid's
		// member ID from the parsed crew. Cid's screen only notices after Refresh triggers a
		// check.
		Post("CrewKick", "DeviceID=bob&CrewID=" + Saver.GetInt("CrewID") + "&KickNum=" + Game.YourCrew.Members.Single(m => m.Name == "Cid").ID);
		Refresh();
		Assert.True(Shown("CrewJoinMenu"));
		// A search by invite code lists the private clan that the open list omits.
		Run("type CrewJoinSearchInput " + code);
		Run("press CrewJoinSearchButton");
		Assert.Equal("Ann Hill", Game.JoinCrewNames[0].text);
		Run("press PurchaseCenter");
		Assert.True(Shown("CrewMineMenu"));
		Assert.Equal("2/20", Text("CrewMineMembersValue"));
		Assert.Contains(Game.CrewMineMembersNames, t => t.text == "[Lord] Ann");
		// The new clan's chat holds none of the old one's.
		Game.LastCrewChatUpdate = 31;
		Run("press CrewInTab1");
		Assert.DoesNotContain(Game.CrewChatMessageObjects, t => t.gameObject.activeInHierarchy && t.text.Contains("Hi Bob"));

		Load(ann);
		Run("press MainTeam");
		Assert.Equal("2/20", Text("CrewMineMembersValue"));
		Run("press CrewMineKick");
		// With two members, only one kick button is active, and its label must name Cid.
		Button kick = Game.CrewKickButtons.Single(b => b.gameObject.activeInHierarchy);
		Assert.Equal("Cid", kick.GetComponentInChildren<Text>().text);
		Run("press " + kick.name);
		Assert.False(Shown("CrewKickMenu"));
		Assert.Equal("1/20", Text("CrewMineMembersValue"));

		Load(cid);
		Run("press MainTeam");
		// Cid's next check finds him outside any clan: he lands on the join screen and his saved
		// clan ID drops to 0.
		Assert.True(Shown("CrewJoinMenu"));
		Assert.False(Shown("CrewInMenu"));
		Assert.Equal(0, Saver.GetInt("CrewID"));
	}

	// Chat sent and read by the other member, weekly and career boards with the countdown, invites, leave (confirmed), motto and privacy.
	[Fact]
	public void ClansInside()
	{
		// Ann's folder is kept so the test can return to her for the motto and privacy edits after
		// Bob leaves.
		string ann = EngineHost.DataPath;
		Login("Ann");
		CreateClan("Ann Hill", "ANN");
		string code = Text("CrewMineInviteCodeValue");
		Run("press CrewInTab1");
		Run("type CrewChatInput Hello clan");
		Run("press CrewChatSend");
		Assert.Contains(Game.CrewChatMessageObjects, t => t.gameObject.activeInHierarchy && t.text.Contains("Ann") && t.text.Contains("Hello clan"));

		Load(NewDevice());
		Login("Bob");
		Run("press MainTeam");
		Answer();
		Assert.Equal("Ann Hill", Game.JoinCrewNames[0].text);
		// Bob joins the listed clan, making two members, and his chat shows Ann's earlier message
		// fetched from the server.
		Run("press PurchaseCenter");
		Assert.Equal("2/20", Text("CrewMineMembersValue"));
		Run("press CrewInTab1");
		Assert.True(Shown("CrewChatMenu"));
		Assert.Contains(Game.CrewChatMessageObjects, t => t.gameObject.activeInHierarchy && t.text.Contains("Ann") && t.text.Contains("Hello clan"));

		Run("press CrewInTab2");
		Assert.True(Shown("CrewBoardsWeeklyBanner"));
		Assert.Equal("Ann Hill", Game.CrewBoardsNames[0].text);
		Assert.Equal("1", Game.CrewBoardsNumbers[0].text);
		string ends = Text("CrewBoardsConquestEnds");
		// The countdown shows days, hours, minutes and seconds, each unit letter wrapped in a size
		// tag, with a trailing space.
		Assert.Matches(@"^\d+<size=\d+>d</size> \d+<size=\d+>h</size> \d+<size=\d+>m</size> \d+<size=\d+>s</size> $", ends);
		int[] n = Regex.Matches(ends, @"(\d+)<size").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		DateTime now = DateTime.UtcNow;
		// The result is the seconds to the next Monday 00:00 UTC. (DayOfWeek+6)%7 counts days
		// since Monday, so on a Wednesday it gives 2 and the target is 5 days after today's
		// midnight. On a Monday it gives 0, which means a full 7 days on.
		double toMonday = (now.Date.AddDays(7 - ((int)now.DayOfWeek + 6) % 7) - now).TotalSeconds;
		// The shown time, for example 1d 2h 3m 4s, is ((1*24+2)*60+3)*60+4 = 93784 s. It may trail
		// the true time by up to 120 s or lead it by 5.
		Assert.InRange(toMonday - (((n[0] * 24 + n[1]) * 60 + n[2]) * 60 + n[3]), -5, 120);
		// A third member posts while Bob is away from the chat.
		Post("CrewJoin", "DeviceID=cy&PlayerName=Cy&CrewID=" + Saver.GetInt("CrewID"));
		// Cy joins and posts directly. The message carries the last colon-separated field of Cy's
		// CrewCheck reply as its secret.
		Post("SendMessage", "DeviceID=cy&PlayerName=Cy&Message=Later&CrewID=" + Saver.GetInt("CrewID") + "&Secret=" + Post("CrewCheck", "DeviceID=cy").Split(':').Last());
		// Each load restarts the one ticker: the countdown keeps to a second a second.
		for (int i = 0; i < 2; i++) Game.Menu.StartCoroutine(Game.Menu.LoadGame(0));
		Run("frames 60");
		int left = Game.ConquestSecondsRemaining;
		// The 1800 frames span 30 s of game time here, so the countdown must drop by 29 to 31.
		Run("frames 1800");
		Assert.InRange(left - Game.ConquestSecondsRemaining, 29, 31);
		// Over 30 s since the last fetch, reopening the chat fetches.
		Run("press MainTeam");
		Run("press CrewInTab1");
		Assert.Contains(Game.CrewChatMessageObjects, t => t.gameObject.activeInHierarchy && t.text.Contains("Cy") && t.text.Contains("Later"));
		Run("press CrewInTab3");
		Assert.True(Shown("CrewBoardsCareerBanner"));
		Assert.False(Shown("CrewBoardsConquestEnds"));
		Assert.Equal("Ann Hill", Game.CrewBoardsNames[0].text);

		Run("press CrewInTab0");
		// Each of the four invite buttons opens one URL. The first three carry the invite code,
		// and the last is a share link.
		foreach (var b in new[] { "Email", "Text", "Tweet", "Share" }) Run("press CrewMineInvite" + b);
		Assert.Equal(4, Application.OpenedURLs.Count);
		Assert.All(Application.OpenedURLs.Take(3), u => Assert.Contains(code, u));
		Assert.StartsWith("https://www.facebook.com/sharer", Application.OpenedURLs[3]);

		Run("press CrewMineLeave");
		// Declining the confirmation keeps Bob in the clan.
		Assert.Equal("Are you sure you want to leave your clan?", Answer(false));
		Assert.True(Shown("CrewMineMenu"));
		Run("press CrewMineLeave");
		Answer(true);
		Assert.True(Shown("CrewJoinMenu"));
		Assert.False(Shown("CrewInMenu"));

		Load(ann);
		Run("press MainTeam");
		Assert.Equal("2/20", Text("CrewMineMembersValue"));
		Run("press CrewMineMotto");
		Run("type CrewMottoSubmitBox Up we go");
		Run("press CrewMottoPrivacy");
		Run("press CrewMottoSubmit");
		Assert.False(Shown("CrewMottoMenu"));
		Assert.Equal("[Lord] Ann - \"Up we go\"", Text("CrewMineMessage"));
		// The motto and the privacy toggle survive a fresh check and a reopened menu, so both were
		// stored, not only shown.
		Refresh();
		Assert.Equal("[Lord] Ann - \"Up we go\"", Text("CrewMineMessage"));
		Run("press CrewMineMotto");
		Assert.True(Find<Toggle>("CrewMottoPrivacy").isOn);
	}

	// The fullClan achievement: 19 other players join; the lord's next check reports the achievement and shows 20/20; a 21st player is told the clan is full.
	[Fact]
	public void FullClan()
	{
		const string id = "YOUR_ACHIEVEMENT_ID_FULL_CLAN";
		Login("Ann");
		CreateClan("Full House", "FUL");
		string code = Text("CrewMineInviteCodeValue");
		Assert.False(Social.ReportedProgress.ContainsKey(id));
		// Nineteen server-side joins bring Ann's clan to 20 members, and each reply must begin
		// with "1:".
		for (int i = 1; i < 20; i++)
			Assert.StartsWith("1:", Post("CrewJoin", "DeviceID=m" + i + "&PlayerName=M" + i + "&CrewID=" + Saver.GetInt("CrewID")));
		// Ann's refreshed check sees the full clan and reports the achievement at 100.
		Refresh();
		Assert.Equal(100, Social.ReportedProgress[id]);
		Assert.Equal("20/20", Text("CrewMineMembersValue"));

		Load(NewDevice());
		Login("Dan");
		Run("press MainTeam");
		Answer();
		Run("type CrewJoinSearchInput " + code);
		Run("press CrewJoinSearchButton");
		// A full clan is still found by invite code and shows 20/20.
		Assert.Equal("20/20", Game.JoinCrewMembers[0].text);
		Run("press PurchaseCenter");
		Assert.Equal("This clan is full", Answer());
		Assert.True(Shown("CrewJoinMenu"));
	}

	// ParseYourCrew on a good record (sorted members, remapped indices, clamps, flags, saved values) and on short ones; ParseUnfilled.
	[Fact]
	public void ParseRecords()
	{
		// Fields are ';'-separated, and members in the fifth field are '^'-separated, each as
		// ID,name,a,b,c. Members come out reordered, and IndexYou and IndexAdmin point into that
		// order. Career 70 is the sum of each member's fourth value (10+50+10) and Weekly 17 the
		// sum of the third (5+3+9). "%20" and "%21" decode to a space and "!".
		Assert.True(Game.ParseYourCrew("7;My%20Clan;0;2;11,Ann,5,10,1^12,Bob,3,50,0^13,Cid,9,10,2;CODE1234;3;99;TAG;Go%21;1;2024-01-02;90061;4"));
		Crew c = Game.YourCrew;
		Assert.Equal(new[] { "Bob", "Cid", "Ann" }, c.Members.Select(m => m.Name));
		Assert.Equal(new[] { 1, 2, 1 }, c.Members.Select(m => m.Level));
		Assert.Equal((2, 1, false), (c.IndexYou, c.IndexAdmin, c.IsAdmin));
		Assert.Equal(("My Clan", "Cid", "CODE1234", 7, "TAG", "Go!", true), (c.Name, c.AdminName, c.InviteCode, c.Icon, c.Tag, c.Motto, c.IsPrivate));
		Assert.Equal((70, 17, 90061), (c.Career, c.Weekly, Game.ConquestSecondsRemaining));
		Assert.Equal(("7", "3", "4", "5"), (Saver.Get("CrewID"), Saver.Get("CrewMembers"), Saver.Get("CrewLeague"), Game.TickerWeekly.text));

		// The icon is clamped: 99 gave 7 above, -3 gives 0 here, and 42 gives 7 below. Privacy
		// "true" reads as not private, while "1" read as private.
		Assert.True(Game.ParseYourCrew("8;Solo;0;0;20,Ann,1,2,1;CODE5678;1;-3;SOL;;true;2024-01-02;5"));
		c = Game.YourCrew;
		Assert.Equal((true, false, 0, 1), (c.IsAdmin, c.IsPrivate, c.Icon, c.Members.Length));
		Assert.Equal("4", Saver.Get("CrewLeague"));

		// Twelve fields are too few, so the parse fails and the previous crew and saved ID are
		// left as they were.
		Assert.False(Game.ParseYourCrew("9;Short;0;0;20,Ann,1,2,1;CODE;1;0;TAG;;0;2024-01-02"));
		Assert.Same(c, Game.YourCrew);
		Assert.Equal(("Solo", "8"), (c.Name, Saver.Get("CrewID")));

		// Crews are '~'-separated, each holding admin, name, member count, icon, tag, motto, ID,
		// privacy and "weekly,career". The trailing "0" entry gives a crew with a null name.
		Assert.True(Game.ParseUnfilled("Bob;Open%20Hill;3;42;OPN;Hi;5;1;10,20~0"));
		Crew u = Game.ParsedUnfilledCrew[0];
		Assert.Equal(("Bob", "Open Hill", 3, 7, "OPN", "Hi", 5, true, 10, 20), (u.AdminName, u.Name, u.Members.Length, u.Icon, u.Tag, u.Motto, u.ID, u.IsPrivate, u.Weekly, u.Career));
		Assert.Null(Game.ParsedUnfilledCrew[1].Name);
		// Three fields are too few for a crew, so the parse fails.
		Assert.False(Game.ParseUnfilled("Bob;Open Hill;3"));
	}

	// The create form's name and tag rules as the player types (filter, spaces, lengths, tag cut and upper-cased, what unlocks).
	[Fact]
	public void CreateFormRules()
	{
		Login("Ann");
		Run("press MainTeam");
		Answer();
		Run("press CrewOutTab1");
		InputField name = Find<InputField>("CrewCreateName"), tag = Find<InputField>("CrewCreateTag");
		// Privacy, icon and motto unlock together, only once both name and tag are valid.
		bool Unlocked() => Game.CrewCreatePrivacy.interactable && Game.CrewCreateIcon.interactable && Game.CrewCreateMotto.interactable;

		// The text is set directly rather than typed, which checks the filter applied on the next
		// frame. A lone space is trimmed to an empty, invalid name.
		name.text = " ";
		Run("frames 1");
		Assert.Equal("", name.text);
		Assert.True(Shown("CrewCreateNameError"));
		// Hyphen, underscore and "!" are stripped, and "Ab1" is still too short, so the tag stays
		// locked.
		Assert.Contains("\"Ab1\"", Run("type CrewCreateName A-b_1!"));
		Assert.False(tag.interactable);
		// The double space collapses, and "Ab 1" is valid, so the tag unlocks. Create still needs
		// a valid tag as well.
		Assert.Contains("\"Ab 1\"", Run("type CrewCreateName Ab  1"));
		Assert.False(Shown("CrewCreateNameError"));
		Assert.True(tag.interactable);
		Assert.False(Game.CrewCreateButton.interactable);

		// "#" is dropped and letters are upper-cased, giving "A B", which is an accepted tag.
		Assert.Contains("\"A B\"", Run("type CrewCreateTag a# b"));
		Assert.False(Shown("CrewCreateTagError"));
		// Two characters is too short, so the error shows and nothing further unlocks.
		Assert.Contains("\"ZZ\"", Run("type CrewCreateTag zz"));
		Assert.True(Shown("CrewCreateTagError"));
		Assert.False(Unlocked() || Game.CrewCreateButton.interactable);
		// "qrst9" is cut to three characters and upper-cased as "QRS". The icon preview shows it,
		// and every control unlocks.
		Assert.Contains("\"QRS\"", Run("type CrewCreateTag qrst9"));
		Assert.Equal("QRS", Text("CrewCreateIconTag"));
		Assert.True(Unlocked() && Game.CrewCreateButton.interactable);

		// Making the name invalid again locks the tag and everything after it, even though the tag
		// itself is valid.
		Run("type CrewCreateName Abc");
		Assert.False(Unlocked() || Game.CrewCreateButton.interactable || tag.interactable);
	}
}
