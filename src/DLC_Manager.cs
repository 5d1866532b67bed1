/*
 * Loads and unloads DLC bundles from the Android StreamingAssets folder in coroutines, reporting
 * results through callbacks. A load fetches the bundle through the cache, looks for an asset
 * carrying DLC_BundleData, instantiates it and calls Initialize with the request's position. An
 * unload calls Terminate, destroys that holder object and unloads the bundle. bundlesLoaded has
 * one entry per name, and a null value marks a load that is in progress or found no holder. Awake
 * must run first because it creates that dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DLC_Manager : MonoBehaviour
{
	/// <summary>
	/// On a duplicate or failed load, success is false and instancedObjs is null.
	/// </summary>
	public delegate void DLC_LoadComplete(AssetBundleInfo bundleInfo, bool success, List<GameObject> instancedObjs);

	public delegate void DLC_LoadCompleteFull();

	public delegate void DLC_UnloadComplete(AssetBundleInfo bundleInfo, bool success);

	/// <summary>
	/// Passed as the cache version for every bundle; bundleInfo.version is not read here.
	/// </summary>
	[SerializeField]
	private int test_DLC_Version;

	[SerializeField]
	private string[] hotKeyBundleNames;

	[SerializeField]
	private Vector3 startLoc;

	private Dictionary<string, DLC_BundleData> bundlesLoaded;

	private Dictionary<string, int> bundleVersions;

	private int bundleListVersion;

	private string localStreamingAssetsDirectory;

	private string serverAssetBundleVersionLocation;

	private void Awake()
	{
		// Bundle names are appended directly to this path, so it ends with a slash.
		localStreamingAssetsDirectory = Path.Combine(Application.streamingAssetsPath, "Android/");
		bundlesLoaded = new Dictionary<string, DLC_BundleData>();
	}

	/// <summary>
	/// Only waits, one frame at a time, until Caching.ready is true.
	/// </summary>
	public IEnumerator DownloadLatestAssetVersionInfo()
	{
		while (!Caching.ready)
		{
			yield return null;
		}
	}

	public void StartLoadingAssetBundle(AssetBundleInfo bundleInfo, DLC_LoadComplete completionCallback)
	{
		StartCoroutine(LoadAssetBundle(bundleInfo, completionCallback));
	}

	public void StartUnloadingAssetBundle(AssetBundleInfo bundleInfo, DLC_UnloadComplete completionCallback)
	{
		StartCoroutine(UnloadAssetBundle(bundleInfo, completionCallback));
	}

	/// <summary>
	/// Loads run one after another; the last bundle reports to completionFullCallback, the others
	/// to completionCallback. An empty list runs no callback.
	/// </summary>
	public IEnumerator StartLoadingAssetBundles(List<AssetBundleInfo> bundleInfo, DLC_LoadComplete completionCallback, DLC_LoadComplete completionFullCallback)
	{
		int lastBundle = bundleInfo.Count - 1;
		for (int i = 0; i < bundleInfo.Count; i++)
		{
			yield return StartCoroutine(LoadAssetBundle(bundleInfo[i], (i != lastBundle) ? completionCallback : completionFullCallback));
		}
	}

	private IEnumerator LoadAssetBundle(AssetBundleInfo bundleInfo, DLC_LoadComplete completionCallback)
	{
		bool success = false;
		List<GameObject> instancedObjs = null;
		GameObject[] prefabObjs = null;
		AssetBundle newBundle = null;
		DLC_BundleData checkBundle;
		// Any name already present is refused with success false, including one left with a null
		// entry by an earlier load.
		if (bundlesLoaded != null && bundlesLoaded.TryGetValue(bundleInfo.name, out checkBundle))
		{
			Debug.Log("DLC " + bundleInfo.name + " already loaded.");
			if (completionCallback != null)
			{
				completionCallback(bundleInfo, false, null);
			}
			yield break;
		}
		// Reserves the name before the first yield, so a second request for it during the download
		// is refused.
		bundlesLoaded.Add(bundleInfo.name, null);
		WWW www = WWW.LoadFromCacheOrDownload(localStreamingAssetsDirectory + bundleInfo.name, test_DLC_Version);
		yield return www;
		newBundle = www.assetBundle;
		if (newBundle != null)
		{
			string[] assetNames = newBundle.GetAllAssetNames();
			GameObject BundlePrefab = null;
			// Every asset is loaded; if several carry DLC_BundleData, the last one wins.
			foreach (string assetName in assetNames)
			{
				AssetBundleRequest loadAssetReq = newBundle.LoadAssetAsync(assetName);
				yield return loadAssetReq;
				Object loadObj = loadAssetReq.asset;
				if (loadObj is GameObject && (loadObj as GameObject).GetComponent<DLC_BundleData>() != null)
				{
					BundlePrefab = loadObj as GameObject;
				}
			}
			if (BundlePrefab != null)
			{
				GameObject BundleObj = Object.Instantiate(BundlePrefab);
				DLC_BundleData bundleData = BundleObj.GetComponent<DLC_BundleData>();
				bundleData.Initialize(bundleInfo.position, newBundle);
				instancedObjs = bundleData.GetInstancedObjs;
				prefabObjs = bundleData.PrefabObjs;
				success = true;
				bundlesLoaded[bundleInfo.name] = bundleData;
			}
			else
			{
				// A bundle without a holder prefab is unloaded with its assets, and its name entry
				// stays null.
				newBundle.Unload(true);
			}
		}
		if (completionCallback != null)
		{
			completionCallback(bundleInfo, success, instancedObjs);
		}
	}

	/// <summary>
	/// Only names with a non-null holder are unloaded. The bundle reference is read before the
	/// holder is destroyed, and the name is removed a frame after unloading.
	/// </summary>
	private IEnumerator UnloadAssetBundle(AssetBundleInfo DLC_BundleInfo, DLC_UnloadComplete completionCallback)
	{
		bool success = false;
		DLC_BundleData loadedDLC;
		if (bundlesLoaded != null && bundlesLoaded.TryGetValue(DLC_BundleInfo.name, out loadedDLC) && loadedDLC != null)
		{
			AssetBundle loadedBundle = loadedDLC.MyBundle;
			loadedDLC.Terminate();
			Object.Destroy(loadedDLC.gameObject);
			loadedBundle.Unload(true);
			yield return null;
			bundlesLoaded.Remove(DLC_BundleInfo.name);
			success = true;
		}
		if (completionCallback != null)
		{
			completionCallback(DLC_BundleInfo, success);
		}
	}
}
