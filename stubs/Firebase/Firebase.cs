// Stand-in for Firebase (Firebase, Firebase.DynamicLinks): dependencies always available; short links built from the long one; received links raised by RaiseReceived or env var GAME_DYNAMIC_LINK.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

	public static class FirebaseApp
	{
		// The app is ready once checked; a link that opened the app (GAME_DYNAMIC_LINK) is delivered then.
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			DynamicLinks.DynamicLinks.RaiseStartLink();
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}

namespace Firebase.DynamicLinks
{
	public enum DynamicLinkPathLength { Default, Short, Unguessable }

	public class IOSParameters
	{
		public string AppStoreId;
		public IOSParameters(string bundleId) { }
	}

	public class AndroidParameters
	{
		public AndroidParameters(string packageName) { }
	}

	public class SocialMetaTagParameters
	{
		public string Title, Description;
		public Uri ImageUrl;
	}

	public class DynamicLinkComponents
	{
		public IOSParameters IOSParameters;
		public AndroidParameters AndroidParameters;
		public SocialMetaTagParameters SocialMetaTagParameters;
		public readonly Uri Link;
		public readonly string DomainUriPrefix;

		public DynamicLinkComponents(Uri link, string domainUriPrefix)
		{
			Link = link;
			DomainUriPrefix = domainUriPrefix.Contains("://") ? domainUriPrefix : "https://" + domainUriPrefix;
		}
	}

	public class DynamicLinkOptions { public DynamicLinkPathLength PathLength; }

	public class ShortDynamicLink { public Uri Url; }

	public class ReceivedDynamicLink { public Uri Url; }

	public class ReceivedDynamicLinkEventArgs : EventArgs { public ReceivedDynamicLink ReceivedDynamicLink; }

	public static class DynamicLinks
	{
		public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

		public static Task<ShortDynamicLink> GetShortLinkAsync(DynamicLinkComponents components, DynamicLinkOptions options)
		{
			var url = new Uri(components.DomainUriPrefix.TrimEnd('/') + "/?link=" + Uri.EscapeDataString(components.Link.ToString()));
			return Task.FromResult(new ShortDynamicLink { Url = url });
		}

		// Hook for tests and for the start link: the app receives this link.
		public static void RaiseReceived(string url)
		{
			Debug.Log("Firebase stand-in: dynamic link " + url);
			DynamicLinkReceived?.Invoke(null, new ReceivedDynamicLinkEventArgs { ReceivedDynamicLink = new ReceivedDynamicLink { Url = new Uri(url) } });
		}

		// The link of GAME_DYNAMIC_LINK is received once (the setting is cleared); a restart given it again receives it again.
		internal static void RaiseStartLink()
		{
			string url = Environment.GetEnvironmentVariable("GAME_DYNAMIC_LINK");
			if (string.IsNullOrEmpty(url)) return;
			Environment.SetEnvironmentVariable("GAME_DYNAMIC_LINK", null);
			RaiseReceived(url);
		}
	}
}
