// Stand-in for Unity Ads (UnityEngine.Monetization): placements are always ready; showing one plays nothing and finishes.
using System;

namespace UnityEngine.Monetization
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class PlacementContent { }

	public class ShowAdPlacementContent : PlacementContent
	{
		public void Show(Action<ShowResult> finished = null)
		{
			Debug.Log("Ads stand-in: placement watched");
			finished?.Invoke(ShowResult.Finished);
		}
	}

	public static class Monetization
	{
		public static void Initialize(string gameId, bool testMode) { }
		public static bool IsReady(string placementId) => true;
		public static PlacementContent GetPlacementContent(string placementId) => new ShowAdPlacementContent();
	}
}
