/*
 * Loads Unity AssetBundles from disk and hands out their assets. Loaded bundles are kept in the
 * static bundleDic, and single assets read through LoadAsset are kept in the static assetDic; both
 * are keyed by bundle name and shared by every caller. The synchronous paths go through LoadBundle
 * and read the asset straight away. The asynchronous paths run as coroutines on the scene's
 * AssetsManager: LoadBundleAsync opens and caches the bundle, then passes it to a second coroutine
 * that reads the assets and invokes the caller's callback. Only LoadAsset writes to assetDic, so
 * all-asset and asynchronous loads re-read the bundle on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// 资源管理
/// AssetsBundle资源加载
/// </summary>
public class AssetsManager : MonoBehaviour
{
    private static AssetsManager instance;

    // 所有加载出来的AssetsBundle
    private static Dictionary<string, AssetBundle> bundleDic = new Dictionary<string, AssetBundle>();

    // 通过AssetsBundle加载出来的资源（目前项目中的资源Bundle只会提供一种资源）
    private static Dictionary<string, Dictionary<string, UnityEngine.Object>> assetDic = new Dictionary<string, Dictionary<string, UnityEngine.Object>>();

    /// <summary>
    /// Finds the component in the scene on first use and caches it. It stays null while no
    /// AssetsManager exists, and the instance methods that start coroutines need one.
    /// </summary>
    public static AssetsManager GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<AssetsManager>();
        }

        return instance;
    }

    public static AssetBundle LoadBundle(string bundleName)
    {
        // A cached bundle is returned without touching disk. Otherwise the copy under
        // FilePath.DataPath is tried before the one under FilePath.bundlePath, and null is
        // returned when neither file exists.
        AssetBundle result;
        //判断对应的bundle是否已经加载
        if (bundleDic.ContainsKey(bundleName) && bundleDic.TryGetValue(bundleName, out result))
        {
            return result;
        }

        //判断资源文件是否存在
        string filePath = FilePath.DataPath + "/" + bundleName;
        if (System.IO.File.Exists(filePath))
        {
            result = AssetBundle.LoadFromFile(filePath);
        }
        else
        {
            // bundlePath is joined to the name with no separator, unlike DataPath above, which
            // gets a "/".
            filePath = FilePath.bundlePath + bundleName;
            if (System.IO.File.Exists(filePath))
            {
                result = AssetBundle.LoadFromFile(filePath);
            }
            else
            {
                return null;
            }
        }

        //将新加载的bundle文件添加
        if (result != null)
        {
            bundleDic.Add(bundleName, result);
        }

        return result;
    }

    /// <summary>
    /// 加载AssetBundle中的资源
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="bundleName">AssetBundle名</param>
    /// <param name="assetName">资源名</param>
    /// <returns>AssetBundle中存储的资源</returns>
    public static T LoadAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
    {
        // Each bundle name maps to its own name-to-asset cache, so a repeat call for the same
        // bundle and asset returns the cached object without loading.
        Dictionary<string, UnityEngine.Object> bundleDict;
        //bundle已加载过
        if (assetDic.ContainsKey(bundleName) && assetDic.TryGetValue(bundleName, out bundleDict))
        {
            UnityEngine.Object asset;
            //资源已加载过
            if (bundleDict != null && bundleDict.TryGetValue(assetName, out asset))
            {
                // Assets are cached as UnityEngine.Object and cast only on return, so a cached
                // asset of another type comes back null for this T but stays in the cache.
                return asset as T;
            }
            else
            {
                //加载资源
                AssetBundle bundle = LoadBundle(bundleName);
                if (bundle != null)
                {
                    asset = bundle.LoadAsset<UnityEngine.Object>(assetName);
                    //缓存资源
                    assetDic[bundleName].Add(assetName, asset);
                    return asset as T;
                }
            }
        }
        else
        {
            //加载bundle
            AssetBundle bundle = LoadBundle(bundleName);
            if (bundle != null)
            {
                // The per-bundle cache is created only once the bundle has loaded, so a failed
                // bundle leaves no entry in assetDic.
                assetDic.Add(bundleName, new Dictionary<string, UnityEngine.Object>());
                //加载资源
                UnityEngine.Object asset = bundle.LoadAsset<UnityEngine.Object>(assetName);
                //缓存资源
                assetDic[bundleName].Add(assetName, asset);
                return asset as T;

            }
        }

        return null;
    }

    /// <summary>
    /// 加载AssetBundle中的所有资产（该方式同步加载Bundle的所有资产 不会缓存bundle中的资源）
    /// </summary>
    /// <typeparam name="T">资产类型</typeparam>
    /// <param name="bundleName">AssetBundle名（包括后缀）</param>
    /// <returns>AssetBundle中存储的所有资源</returns>
    public static T[] LoadAllAsset<T>(string bundleName) where T : UnityEngine.Object
    {
        AssetBundle bundle = LoadBundle(bundleName);
        if (bundle != null)
        {
            // Assets are loaded untyped and then cast, so an asset that is not a T shows up as a
            // null element rather than being dropped. For example, a bundle holding a Texture2D
            // and an AudioClip, asked for Texture2D, gives an array of length two with one null.
            return (from f in bundle.LoadAllAssets<UnityEngine.Object>() select (f as T)).ToArray();
        }

        return null;
    }

    /// <summary>
    /// 加载AssetBundle中的所有资产（该方式异步加载Bundle的所有资产 不会缓存bundle中的资源）
    /// </summary>
    /// <param name="bundleName">AssetBundle名（包括后缀）</param>
    /// <param name="onLoad">回调</param>
    public void LoadAssetsAsync<T>(string bundleName, Action<T[]> onLoad) where T : UnityEngine.Object
    {
        //判断对应的bundle是否已经加载
        AssetBundle bundle;
        if (bundleDic.ContainsKey(bundleName) && bundleDic.TryGetValue(bundleName, out bundle))
        {
            StartCoroutine(LoadAssetAsync<T>(bundle, onLoad));
        }
        else
        {
            // Two requests for the same unloaded bundle before either finishes both start
            // LoadBundleAsync; the one finishing later reuses the bundle already in bundleDic.
            StartCoroutine(LoadBundleAsync(bundleName, f =>
            {
                StartCoroutine(LoadAssetAsync<T>(f, onLoad));
            }));
        }
    }

    public void LoadAssetAsync<T>(string bundleName, string assetName, Action<T> onLoad) where T : UnityEngine.Object
    {
        //判断对应的bundle是否已经加载
        AssetBundle bundle;
        if (bundleDic.ContainsKey(bundleName) && bundleDic.TryGetValue(bundleName, out bundle))
        {
            StartCoroutine(LoadAssetAsync<T>(bundle, assetName, onLoad));
        }
        else
        {
            StartCoroutine(LoadBundleAsync(bundleName, f =>
            {
                StartCoroutine(LoadAssetAsync<T>(f, assetName, onLoad));
            }));
        }
    }

    private IEnumerator LoadBundleAsync(string bundleName, Action<AssetBundle> onLoad)
    {
        // Like LoadBundle the data path copy is tried first, then the bundle path.
        string filePath = FilePath.DataPath + "/" + bundleName;
        if (!System.IO.File.Exists(filePath)) filePath = FilePath.bundlePath + bundleName;
        AssetBundleCreateRequest bundleReqst = AssetBundle.LoadFromFileAsync(filePath);
        yield return bundleReqst;
        if (bundleReqst.isDone)
        {
            // A failed load reaches here with a null assetBundle, which is neither cached nor
            // handed to the callback.
            AssetBundle loaded;
            // Checking the cache before Add stops a second finishing request from adding the same
            // key twice, which Dictionary.Add would reject with an exception.
            if (!bundleDic.TryGetValue(bundleName, out loaded))
            {
                loaded = bundleReqst.assetBundle;
                if (loaded != null) bundleDic.Add(bundleName, loaded);
            }
            if (loaded != null) onLoad(loaded);
        }
    }

    private static IEnumerator LoadAssetAsync<T>(AssetBundle bundle, Action<T[]> onLoad) where T : UnityEngine.Object
    {
        // LoadAllAssetsAsync<T> requests only T-typed assets, so unlike LoadAllAsset this array
        // holds no nulls from other asset types.
        AssetBundleRequest bundleReqst = bundle.LoadAllAssetsAsync<T>();
        yield return bundleReqst;
        if (bundleReqst.isDone)
        {
            T[] result = (from f in bundleReqst.allAssets select (f as T)).ToArray();
            onLoad(result);
        }
    }

    private static IEnumerator LoadAssetAsync<T>(AssetBundle bundle, string assetName, Action<T> onLoad) where T : UnityEngine.Object
    {
        // The result goes only to the callback and is never placed in assetDic.
        AssetBundleRequest bundleReqst = bundle.LoadAssetAsync<T>(assetName);
        yield return bundleReqst;
        if (bundleReqst.isDone)
        {
            T result = bundleReqst.asset as T;
            onLoad(result);
        }
    }

    private void LoadAllAssetsToMemory()
    {


    }
}
