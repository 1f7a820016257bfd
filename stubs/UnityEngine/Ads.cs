// Stand-in for Unity Ads (UnityEngine.Advertisements): always ready; a shown video reports Finished on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
		public string gamerSid { get; set; }
	}

	public static class Advertisement
	{
		// Not in Unity: the placements shown so far.
		public static readonly List<string> ShownPlacements = new List<string>();
		public static bool isSupported => true;
		public static bool isInitialized { get; private set; } = true;
		public static void Initialize(string gameId, bool testMode = false) => isInitialized = true;
		public static bool IsReady(string placementId = null) => true;
		public static void Show(string placementId = null, ShowOptions options = null)
		{
			ShownPlacements.Add(placementId ?? "");
			EngineHost.Post(() => options?.resultCallback?.Invoke(ShowResult.Finished));
		}
	}
}
