// Stand-in for the game's server: the endpoints' in-memory state and replies, in the formats the game's client code parses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	class GameState
	{
		const int MembersLimit = 20;
		const string CodeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		class Member { public int ID; public string Device; public int Weekly, Career; }

		class Clan
		{
			public int ID, Icon;
			public string Name, Tag, Motto, InviteCode, Founded;
			public bool Private;
			public List<Member> Members = new List<Member>();
			public List<string> Messages = new List<string>();
			public int Score(bool career) => Members.Sum(m => career ? m.Career : m.Weekly);
		}

		class Track
		{
			public int ID;
			public string Code, Data, Name, Creator, Device;
			public Dictionary<string, (int Time, string Name)> Best = new Dictionary<string, (int, string)>();
		}

		readonly object gate = new object();
		readonly Random random = new Random();
		readonly List<Clan> clans = new List<Clan>();
		readonly List<Track> tracks = new List<Track>();
		readonly Dictionary<string, string> names = new Dictionary<string, string>();
		readonly Dictionary<string, string> secrets = new Dictionary<string, string>();
		readonly Dictionary<(int, string), int> ratings = new Dictionary<(int, string), int>();
		int lastClanID, lastMemberID, lastTrackID;
		DateTime week = WeekStart();

		public string Answer(string endpoint, Dictionary<string, string> form)
		{
			lock (gate)
			{
				if (WeekStart() != week)
				{
					week = WeekStart();
					foreach (Clan c in clans) foreach (Member m in c.Members) m.Weekly = 0;
				}
				string device = F(form, "DeviceID");
				if (form.ContainsKey("PlayerName")) names[device] = form["PlayerName"];
				Member me;
				Clan mine = ClanOf(device, out me);
				switch (endpoint)
				{
					case "CrewCheck":
						return mine == null ? "-1:" + NewSecret(device) : "1:" + Record(mine, device) + ":" + NewSecret(device);
					case "CrewUnfilled":
						return string.Join("~", clans.Where(c => !c.Private && c.Members.Count < MembersLimit).Take(I(form, "Num")).Select(Listing));
					case "CrewSearch":
					{
						Clan c = clans.Find(x => x.InviteCode == F(form, "InviteCode").ToUpperInvariant());
						return c == null ? "0" : Listing(c);
					}
					case "CrewJoin":
					{
						Clan c = clans.Find(x => x.ID == I(form, "CrewID"));
						if (c == null || c.Private && c.InviteCode != F(form, "InviteCode").ToUpperInvariant()) return "-1";
						if (c != mine)
						{
							if (c.Members.Count >= MembersLimit) return "-2";
							Leave(mine, me);
							c.Members.Add(new Member { ID = ++lastMemberID, Device = device });
						}
						return "1:" + Record(c, device);
					}
					case "CrewCreate":
					{
						Leave(mine, me);
						var c = new Clan
						{
							ID = ++lastClanID, Name = F(form, "CrewName"), Tag = F(form, "CrewTag"), Motto = F(form, "CrewMotto"),
							Icon = I(form, "CrewIcon"), Private = F(form, "CrewPrivacy") == "1",
							InviteCode = NewCode(code => clans.Any(x => x.InviteCode == code)), Founded = DateTime.UtcNow.ToString("yyyy-MM-dd")
						};
						c.Members.Add(new Member { ID = ++lastMemberID, Device = device });
						clans.Add(c);
						return "1:" + Record(c, device);
					}
					case "CrewLeave":
						Leave(mine, me);
						return "1";
					case "CrewKick":
					{
						if (mine == null || mine.Members[0] != me) return "-1";
						Member kicked = mine.Members.Find(m => m.ID == I(form, "KickNum"));
						if (kicked == null || kicked == me) return "-2";
						mine.Members.Remove(kicked);
						return Record(mine, device);
					}
					case "GetMessages":
						if (mine == null || mine.ID != I(form, "CrewID")) return "-1:" + NewSecret(device);
						return Messages(mine, I(form, "LastMID")) + ":" + NewSecret(device);
					case "SendMessage":
						if (mine == null || mine.ID != I(form, "CrewID") || !secrets.TryGetValue(device, out string secret) || secret != F(form, "Secret"))
							return "-1:" + NewSecret(device);
						mine.Messages.Add(F(form, "PlayerName") + "," + F(form, "Message"));
						return Messages(mine, I(form, "LastMID")) + ":" + NewSecret(device);
					case "CrewBoards":
					{
						bool career = F(form, "IsCareer") == "1";
						List<Clan> ranked = clans.OrderByDescending(c => c.Score(career)).ThenBy(c => c.ID).ToList();
						int at = ranked.IndexOf(mine);
						string top = string.Join("~", ranked.Take(I(form, "Num")).Select(Listing));
						string near = string.Join("~", new[] { at, at - 1, at + 1 }.Select(i => mine != null && i >= 0 && i < ranked.Count ? Listing(ranked[i]) : "0"));
						return (top == "" ? "0" : top) + "`" + near + "`" + (at + 1) + "`" + SecondsRemaining() + "`0";
					}
					case "CrewMottoP":
						if (mine != null)
						{
							mine.Motto = F(form, "CrewMotto");
							mine.Private = F(form, "CrewPrivacy") == "1";
						}
						return "1";
					case "CrewAdvance":
					{
						if (me != null)
						{
							me.Weekly += I(form, "Progress");
							me.Career += I(form, "Progress2");
						}
						Track t = tracks.Find(x => x.ID == I(form, "TrackID"));
						int time = I(form, "Time");
						if (t != null && time > 0 && (!t.Best.TryGetValue(device, out var best) || time < best.Time))
							t.Best[device] = (time, F(form, "PlayerName"));
						return "1";
					}
					case "TrackReport":
					{
						var t = new Track
						{
							ID = ++lastTrackID, Code = NewCode(code => tracks.Any(x => x.Code == code)), Data = F(form, "TrackData"),
							Name = F(form, "TrackName"), Creator = F(form, "PlayerName"), Device = device
						};
						tracks.Add(t);
						return "1:" + t.Code;
					}
					case "TrackRetrieve":
					{
						string code = F(form, "TrackInviteCode").ToUpperInvariant();
						Track t = code == "0" ? (tracks.Count == 0 ? null : tracks[random.Next(tracks.Count)]) : tracks.Find(x => x.Code == code);
						if (t == null) return "-1";
						var records = t.Best.Values.OrderBy(r => r.Time).Take(3).Select(r => r.Time + "," + r.Name).ToList();
						while (records.Count < 3) records.Add("999999999,");
						return "1:" + t.ID + ":" + t.Data + ":" + t.Name + ":" + t.Creator + ":" + t.Code + ":" + string.Join(":", records);
					}
					case "TrackEvaluate":
						ratings[(I(form, "TrackID"), device)] = I(form, "Rating");
						return "1";
				}
				return null;
			}
		}

		static string F(Dictionary<string, string> form, string key) => form.TryGetValue(key, out string v) ? v : "";

		static int I(Dictionary<string, string> form, string key) => int.TryParse(F(form, key), out int v) ? v : 0;

		static DateTime WeekStart()
		{
			DateTime today = DateTime.UtcNow.Date;
			return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
		}

		static int SecondsRemaining() => (int)(WeekStart().AddDays(7) - DateTime.UtcNow).TotalSeconds;

		Clan ClanOf(string device, out Member member)
		{
			foreach (Clan c in clans)
			{
				member = c.Members.Find(m => m.Device == device);
				if (member != null) return c;
			}
			member = null;
			return null;
		}

		void Leave(Clan clan, Member member)
		{
			if (clan == null) return;
			clan.Members.Remove(member);
			if (clan.Members.Count == 0) clans.Remove(clan);
		}

		string NewSecret(string device)
		{
			string secret = Guid.NewGuid().ToString("N");
			secrets[device] = secret;
			return secret;
		}

		string NewCode(Func<string, bool> taken)
		{
			string code;
			do code = new string(Enumerable.Range(0, 8).Select(_ => CodeChars[random.Next(CodeChars.Length)]).ToArray());
			while (taken(code));
			return code;
		}

		string Name(Member m) => names.TryGetValue(m.Device, out string n) ? n : "";

		string Listing(Clan c) =>
			Name(c.Members[0]) + ";" + c.Name + ";" + c.Members.Count + ";" + c.Icon + ";" + c.Tag + ";" + c.Motto + ";" + c.ID + ";" +
			(c.Private ? "1" : "0") + ";" + c.Score(false) + "," + c.Score(true);

		string Record(Clan c, string device) =>
			c.ID + ";" + c.Name + ";" + c.Members.FindIndex(m => m.Device == device) + ";0;" +
			string.Join("^", c.Members.Select(m => m.ID + "," + Name(m) + "," + m.Weekly + "," + m.Career + ",1")) + ";" +
			c.InviteCode + ";" + c.Members.Count + ";" + c.Icon + ";" + c.Tag + ";" + c.Motto + ";" + (c.Private ? "1" : "0") + ";" +
			c.Founded + ";" + SecondsRemaining() + ";0";

		static string Messages(Clan c, int lastID) =>
			"1:" + c.Messages.Count + ":" + string.Join(";", c.Messages.Skip(Math.Max(0, lastID)));
	}
}
