// Stand-in for the Unity engine (UnityEngine.Networking): asset bundle downloads in the stand-in's JSON bundle format.
namespace UnityEngine.Networking
{
	public static class UnityWebRequestAssetBundle
	{
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => GetAssetBundle(uri, new Hash128(0, 0, 0, version), crc);

		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0) =>
			new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAssetBundle(uri, hash) };
	}

	public class DownloadHandlerAssetBundle : DownloadHandler
	{
		readonly string cacheName;
		readonly Hash128 hash;
		AssetBundle bundle;

		public DownloadHandlerAssetBundle(string uri, Hash128 hash)
		{
			var path = uri.Split('?')[0];
			cacheName = path.Substring(path.LastIndexOf('/') + 1);
			this.hash = hash;
		}

		// The bundle from the downloaded text; a good download is recorded in Caching under the file's name.
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && data.Length > 0)
				{
					bundle = AssetBundle.LoadFromText(text);
					if (hash.isValid) Caching.MarkCached(cacheName, hash);
				}
				return bundle;
			}
		}

		public static AssetBundle GetContent(UnityWebRequest www) =>
			www.isNetworkError || www.isHttpError ? null : (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
	}
}
