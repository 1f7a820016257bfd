// Stand-in for Unity Ads (UnityEngine.Advertisements): a shown video reports Finished on the next frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static void Show(string placementId = null, ShowOptions options = null)
		{
			EngineHost.Post(() => options?.resultCallback?.Invoke(ShowResult.Finished));
		}
	}
}
