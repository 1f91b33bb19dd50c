using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads the content bundles that hold the scenes not built into the game, each once.
/// </summary>
public class AssetBundlesDownloader : SingletonMonoBehaviour<AssetBundlesDownloader>
{
    private static readonly Dictionary<string, AssetBundleDownloadStatus> downloads = new Dictionary<string, AssetBundleDownloadStatus>();

    public string BundlesUrl = "bundles/";

    /// <summary>
    /// The download of the bundle that holds the scene, started if it was not; null when no bundle holds it.
    /// A bundle's file name is the scene's name in lower case, a hash and the variant.
    /// </summary>
    public AssetBundleDownloadStatus DownloadScene(string sceneName)
    {
        foreach (string bundle in AssetBundlesAndroid.Bundles)
        {
            if (bundle.StartsWith(sceneName.ToLowerInvariant() + "_"))
            {
                if (!downloads.ContainsKey(bundle))
                {
                    WWW request = WWW.LoadFromCacheOrDownload(BundlesUrl + bundle, int.Parse(Build.BundleVersion));
                    downloads[bundle] = new AssetBundleDownloadStatus(bundle, request);
                }
                return downloads[bundle];
            }
        }
        return null;
    }
}

public class AssetBundleDownloadStatus
{
    public readonly string BundleName;
    private readonly WWW request;

    public AssetBundleDownloadStatus(string bundleName, WWW request)
    {
        BundleName = bundleName;
        this.request = request;
    }

    /// <summary>
    /// Null until the download has ended.
    /// </summary>
    public AssetBundle AssetBundle
    {
        get { return request.assetBundle; }
    }
}
