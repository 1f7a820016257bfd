// Stand-in for Unity's game services (UnityEngine.Social, UnityEngine.SocialPlatforms): a signed-in local user; reports are recorded.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback) => EngineHost.Post(() => callback?.Invoke(true));
		}

		static LocalUser user = new LocalUser();
		public static ILocalUser localUser => user;
		// Not in Unity: what the game reported (last progress per achievement, last score per board) and UI shown.
		public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();
		public static readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();
		public static readonly List<string> ShownUI = new List<string>();
		// Not in Unity: every report in order, "achievement ID progress" or "score ID score".
		public static readonly List<string> Reports = new List<string>();
		internal static void Reset() { user = new LocalUser(); ReportedProgress.Clear(); ReportedScores.Clear(); ShownUI.Clear(); Reports.Clear(); }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			ReportedProgress[achievementID] = progress;
			Reports.Add("achievement " + achievementID + " " + progress);
			EngineHost.Post(() => callback?.Invoke(true));
		}
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			ReportedScores[board] = score;
			Reports.Add("score " + board + " " + score);
			EngineHost.Post(() => callback?.Invoke(true));
		}
		public static void ShowAchievementsUI() => ShownUI.Add("Achievements");
		public static void ShowLeaderboardUI() => ShownUI.Add("Leaderboard");
	}
}
