/*
 * Downloads, caches, looks up and unloads Unity asset bundles from a singleton that persists
 * across scenes. Init releases loaded bundles and sets the base URL, manifest version and request
 * timeout. DownloadAssetBundleManifest then fetches the platform manifest, IsBundleCached lists
 * bundles whose manifest hash is not cached, and DownloadAssetBundle fetches a bundle into the
 * loaded-bundle dictionary. Callers get the UnityWebRequest back to follow progress, while a
 * coroutine stores the result when it finishes. Every bundle name passes through variant
 * resolution first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class BundleManager : SingletonMonoBehaviour<BundleManager>
{
	public string BaseURL { get; private set; }
	public int BundleVersion { get; private set; }
	public AssetBundleManifest AssetBundleManifest { get; private set; }

	/// <summary>
	/// Loaded bundles keyed by the variant-resolved name; entries are added only by the download
	/// coroutine and removed by Unload.
	/// </summary>
	private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Variant suffix registered for each base bundle name.
	/// </summary>
	private Dictionary<string, string> assetBundleVariants = new Dictionary<string, string>();
	/// <summary>
	/// Copied to each request's timeout in seconds, where 0 means no time limit.
	/// </summary>
	private int timeoutWebRequest;

	#region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
		// Keeps the manager and its loaded bundles alive across scene loads.
		DontDestroyOnLoad( gameObject );
    }

	#endregion

	#region General

	public void Init( string bundleUrl, int bundleVersion = 0, int timeoutWebRequest = 0 )
	{
		// Releases every bundle before switching to a new URL or version.
		UnloadAll( true );

		BaseURL = bundleUrl;
		BundleVersion = bundleVersion;
		this.timeoutWebRequest = timeoutWebRequest;
	}

	/// <summary>
	/// Reads back the hash stored by SetAssetBundleCacheHash under a key built from the bundle
	/// name.
	/// </summary>
	public Hash128 GetAssetBundleCacheHash( string bundleName )
	{
		return Hash128.Parse(PlayerPrefs.GetString("asset_bundle_cash_hash_"+bundleName, ""));
	}
	
	public void SetAssetBundleCacheHash( string bundleName, Hash128 hash )
	{
		PlayerPrefs.SetString( "asset_bundle_cash_hash_"+bundleName, hash.ToString() );
	}

    public void SetAssetBundleVariantName( string assetBundleName, string variantName )
    {
        if ( assetBundleVariants.ContainsKey( assetBundleName ) )
        {
            // Update
            assetBundleVariants[ assetBundleName ] = variantName;
        }
        else
        {
            // New 
            assetBundleVariants.Add( assetBundleName, variantName );
        }
    }

	#endregion

	#region Get / Unload 

	/// <summary>
	/// A name that already contains a dot is taken to carry its variant. Otherwise a registered
	/// variant is appended, so "ui" with variant "hd" becomes "ui.hd".
	/// </summary>
	private string GetAssetBundleVariantName(string assetBundleName)
	{
        if ( assetBundleName.Split( '.' ).Length > 1 )
        {
            return assetBundleName;
        }
        
        if ( assetBundleVariants.ContainsKey( assetBundleName ) )
        {
            return string.Format( "{0}.{1}", assetBundleName, assetBundleVariants[ assetBundleName ] );
        }

		return assetBundleName;
	}

	/// <summary>
	/// Returns null when no bundle is loaded under the resolved name.
	/// </summary>
	public T GetAsset<T>( string assetBundleName, string assetName ) where T : UnityEngine.Object
	{
		AssetBundle assetBundle = GetAssetBundle( assetBundleName );

		if ( assetBundle != null ) return assetBundle.LoadAsset<T>( assetName );

		return null;
	}

	public AssetBundle GetAssetBundle( string assetBundleName )
	{
        assetBundleName = GetAssetBundleVariantName( assetBundleName );

		if ( assetBundles.ContainsKey( assetBundleName ) ) return assetBundles[ assetBundleName ];

		return null;
	}

	#endregion

	#region Download

	public UnityWebRequest DownloadAssetBundleManifest()
	{
		string platformName = GetPlatformName();
		string url = BaseURL + platformName;

		// Drops cached manifest copies other than the current version's, whose hash holds
		// BundleVersion in its last component.
		Caching.ClearOtherCachedVersions( platformName, new Hash128( 0, 0, 0, (uint) BundleVersion ));

        // A version number already in the cache is loaded from the cache instead of the network.
        UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(url, (uint) BundleVersion, 0);
		www.timeout = timeoutWebRequest;

		// The coroutine sends the request; the caller gets it back at once to watch its progress.
		StartCoroutine( DownloadAssetBundleManifest( www, platformName ) );
		
		return www;
	}

	IEnumerator DownloadAssetBundleManifest( UnityWebRequest unityWebRequest, string assetBundleManifestName )
	{
		yield return unityWebRequest.SendWebRequest();

		// On failure the manifest property keeps its earlier value, and the caller sees the error
		// on the returned request.
		if ( unityWebRequest.isNetworkError || unityWebRequest.isHttpError )
		{
			yield break;
		}

		AssetBundle assetBundle = DownloadHandlerAssetBundle.GetContent(unityWebRequest);
		// The manifest asset inside the platform bundle is loaded by this fixed name.
		AssetBundleManifest = assetBundle.LoadAsset<AssetBundleManifest>( "assetbundlemanifest");
	}
	
	/// <summary>
	/// Compares each bundle's manifest hash with its cached versions and returns the names that
	/// would need downloading. The manifest must already be loaded.
	/// </summary>
	public string[] IsBundleCached( UnityWebRequest unityWebRequest )
	{
		List<string> notCachedBundles = new List<string>();
		
		foreach (var assetBundle in new List<string>(SingletonMonoBehaviour<BundleManager>.Instance.AssetBundleManifest.GetAllAssetBundles()))
		{
			List<Hash128> hashCodes = new List<Hash128>();
			Caching.GetCachedVersions(assetBundle, hashCodes);
			if ( ! hashCodes.Contains(AssetBundleManifest.GetAssetBundleHash(assetBundle)))
			{
				notCachedBundles.Add(assetBundle);
			}
		}
		
		return notCachedBundles.ToArray();
	}

	public UnityWebRequest DownloadAssetBundle( string assetBundleName, Hash128 hash )
	{
		// The URL, the cache and the dictionary all use the variant-resolved name.
        assetBundleName = GetAssetBundleVariantName( assetBundleName );
		string url = BaseURL + assetBundleName;
        // Keeps only the requested hash in the cache for this bundle.
        Caching.ClearOtherCachedVersions( assetBundleName, hash);
		
		UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle( url, hash );
		www.timeout = timeoutWebRequest;

        StartCoroutine( DownloadAssetBundle( www, assetBundleName ) );
		
		return www;
	}

    IEnumerator DownloadAssetBundle( UnityWebRequest unityWebRequest, string assetBundleName )
	{
		yield return unityWebRequest.SendWebRequest();	

		if ( unityWebRequest.isNetworkError || unityWebRequest.isHttpError )
		{
			yield break;
		}

		var assetBundle = DownloadHandlerAssetBundle.GetContent(unityWebRequest);
		// Dictionary.Add throws if the name is already loaded, so a bundle must be unloaded before
		// it is downloaded again.
		assetBundles.Add( assetBundleName, assetBundle );
	}

	public void Unload( string assetBundleName, bool unloadAllLoadedObjects )
	{
        assetBundleName = GetAssetBundleVariantName( assetBundleName );
        
        if ( ! assetBundles.ContainsKey( assetBundleName ) )
        {
            return;
        }
        
        assetBundles[ assetBundleName ].Unload( unloadAllLoadedObjects );
        assetBundles.Remove( assetBundleName );
	}

	public void UnloadAll( bool unloadAllLoadedObjects )
	{
		// Keys are copied first because Unload removes entries, and removing entries while
		// enumerating the key collection would throw.
		string[] keys = new string[ assetBundles.Keys.Count ];
		assetBundles.Keys.CopyTo( keys, 0 );

		for ( int i = 0; i < keys.Length; i++ )
		{
			Unload( keys[ i ], unloadAllLoadedObjects );
		}

		// Also unloads bundles not tracked in the dictionary, such as the manifest bundle.
		AssetBundle.UnloadAllAssetBundles(unloadAllLoadedObjects);
	}

	#endregion

	/// <summary>
	/// Maps the running platform to the path segment used in the manifest URL; any platform not
	/// listed returns null.
	/// </summary>
	public string GetPlatformName()
	{
		switch( Application.platform )
		{
			case RuntimePlatform.Android : 
                return "Android";

			case RuntimePlatform.IPhonePlayer : 
                return "iOS";

			case RuntimePlatform.tvOS : 
                return "tvOS";

			case RuntimePlatform.WebGLPlayer : 
                return "WebGL";

			case RuntimePlatform.WindowsPlayer : 
				return "Windows";

            case RuntimePlatform.OSXPlayer : 
				return "OSX";
		}

		return null;
	}

}
