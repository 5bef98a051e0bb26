/*
 * Keeps a registry of asset bundles: one database bundle, plus avatars and scenes keyed by integer
 * ID. It merges a build-in list read from Resources with a list downloaded from the network, and
 * keeps the highest VersionNum seen for each ID. Initialize parses the build-in list and marks its
 * entries BuildIn. UpdateInfoList then fetches the remote list, downloads force-update bundles
 * that neither build-in files nor the cache satisfy, and only then sets Initialized. Each
 * AssetInfo moves between the BuildIn, Cached and NeedDownload states as the load and download
 * routines run, and it holds an open bundle and a loaded object that the unload methods release.
 * AssetUpdateInfo reads and writes the list text: '#tag=value' header lines followed by
 * comma-separated entry lines.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;

public class ResourceManager
{
	private const float ORIGIN_SIZE = 1f;
	/// <summary>
	/// Uniform scale factors that CreateAvatar applies per UnitType; the Origin case uses
	/// Vector3.one directly.
	/// </summary>
	private const float NORMAL_SIZE = 1.35f;
	private const float CHIEFTAIN_SIZE = 1.55f;
	private const float BOSS_SIZE = 3f;
	/// <summary>
	/// With UnloadPolicy.AutoUnload, at most this many avatar IDs stay in mLoadedAvatarIdList;
	/// loading a seventh distinct ID fully unloads the oldest one.
	/// </summary>
	private const int AUTO_UNLOAD_NUM = 6;


	// feature resource
	private Dictionary<int, AssetInfo> mForupdateAssets = new Dictionary<int, AssetInfo>();
	/// <summary>
	/// The highest-version database entry across every parsed list; an equal version does not
	/// replace the one already held.
	/// </summary>
	private AssetInfo mDatabaseAsset;
	/// <summary>
	/// One entry per ID in each library; a later entry replaces an existing one only when its
	/// VersionNum is strictly greater.
	/// </summary>
	private Dictionary<int, AssetInfo> mAvatarAssetLib = new Dictionary<int, AssetInfo>();
	private Dictionary<int, AssetInfo> mSceneAssetLib = new Dictionary<int, AssetInfo>();
	/// <summary>
	/// Avatar IDs in order of last use, oldest at index 0; only the AutoUnload policy reads or
	/// changes it.
	/// </summary>
	private List<int> mLoadedAvatarIdList = new List<int>();
	public const string AssetInfoListFileName = "AssetInfoList";
	/// <summary>
	/// Set to streamingAssetsPath by the constructor and read by AssetInfo.GetBuildinURL, so it is
	/// empty until Instance is first used.
	/// </summary>
	public static string BuildinAssetURLBase;

	private static ResourceManager sInstance = null;

	public delegate void CreateAvatarCallback (int baseId, AvatarController ac);

	private ResourceManager ()
	{
		BuildinAssetURLBase = string.Format ("{0}", Application.streamingAssetsPath);
	}
	

	public static readonly int [] UnitIDBuildIn = new int[]
	{10001,10002,10003,10004,10005, 10006,10007,10008,10009,10010, 10011,10012,10013,10014,10015, 10016,10017,10018,10019,10020, 
		10021,10022,10023,10024,10025, 10026,10027,10028,10029,10030, 10031,10032,10033,10036,10038, 10039,10040,10041,10043,10044, 
		10045,10050,10058,10200,10201, 10202,10203,10204,10205,10206, 10207,10208,10084,10080,10093, 10088,10089,10099,10106
	};
	public static readonly int [] SceneIDBuildIn = new int[]
	{0,1,2,3,4,6,10,12};



	/// <summary>
	/// Only a build-in list (markAsBuildin true) sets this, so a downloaded list never changes it.
	/// </summary>
	public static string AssetVersion { get; private set; }

	/// <summary>
	/// Overwritten by every list that parses, so after UpdateInfoList it holds the remote list's
	/// asset_url, and every GetExtURL call uses that value.
	/// </summary>
	public static string ExtAssetURLBase { get; private set; }

	public bool Initialized { get; private set; }

	public static ResourceManager Instance {
		get {
			if (sInstance == null)
				sInstance = new ResourceManager ();
			return sInstance;
		}
	}
	

	/// <summary>
	/// If the Resources text asset is missing, all libraries stay empty. Initialized is reset here
	/// and only UpdateInfoList sets it back to true.
	/// </summary>
	public void Initialize ()
	{
		Initialized = false;
		TextAsset ta = Resources.Load ("DATA/" + AssetInfoListFileName) as TextAsset;
		if (ta != null)
		{
			ParseUpdateInfoStr (ta.text, true);
		}
	}

	/// <summary>
	/// Coroutine with three phases: fetch and parse the remote list, download force-update bundles
	/// until none remain outstanding, then promote cached entries and set Initialized.
	/// </summary>
	public IEnumerator UpdateInfoList ()
	{	
		string infoListStr = null;

		bool dlgWait = true;
		// Retries with no limit: each failed fetch shows a warning and waits for the button
		// callback before trying again.
		while (true)
		{
			yield return NetworkManager.Instance ().DownloadAsset (NetDef.AssetInfoListURL);
			infoListStr = NetworkManager.Instance ().WWWText;
			
			if (infoListStr == null)
			{
				dlgWait = true;
				MessageBox.ShowWarningDialog (
					(Application.internetReachability == NetworkReachability.NotReachable)? 
						Localization.instance.Get("_NetNotReachable"):
						Localization.instance.Get("_DownloadUpdateListFail"),
				delegate(GameObject btn) {
					dlgWait = false;
				});
				while (dlgWait)
				{
					yield return null;
				}
			}
			else
			{
				break;
			}
		}
		
		// Merges the remote list without marking anything BuildIn, and collects its force-update
		// entries into mForupdateAssets.
		ParseUpdateInfoStr (infoListStr, false);



		// Each pass first removes the force entries already satisfied. For example, with 3 pending
		// entries where one matches a build-in version and one is cached, 1 remains and the dialog
		// reports 1 bundle. Failed downloads stay pending, so the loop repeats until all succeed.
		while (true)
		{

			List <AssetInfo> infoList = new List<AssetInfo> ();
			foreach (AssetInfo ai in mForupdateAssets.Values)
			{
				// check all cached
				// buildin database check
				if (mDatabaseAsset != null && mDatabaseAsset.AssetState == AssetAvailability.BuildIn 
				    && ai.ID == mDatabaseAsset.ID && ai.AssetName == mDatabaseAsset.AssetName
				    && mDatabaseAsset.VersionNum >= ai.VersionNum)
				{
					infoList.Add (ai);
				}
				
				// buildin avatar check
				if (mAvatarAssetLib.ContainsKey (ai.ID))
				{
					AssetInfo avatarInfo = mAvatarAssetLib [ai.ID];
					if (avatarInfo.AssetState == AssetAvailability.BuildIn && avatarInfo.VersionNum == ai.VersionNum)
					{
						infoList.Add (ai);
					}
				}
				
				//buildin scene check
				if (mSceneAssetLib.ContainsKey (ai.ID))
				{	
					AssetInfo sceneInfo = mSceneAssetLib [ai.ID];
					if (sceneInfo.AssetState == AssetAvailability.BuildIn && sceneInfo.VersionNum == ai.VersionNum)
					{
						infoList.Add (ai);
					}
				}

				// cached asset check
				if (Caching.IsVersionCached (ai.GetExtURL (), ai.VersionNum))
				{
					infoList.Add (ai);
				}
			}

			// move found bundle in cache
			foreach (AssetInfo ai in infoList)
			{
				mForupdateAssets.Remove (ai.ID);
			}
			
			if (mForupdateAssets.Count == 0)
				break;
			
			
			
			// download confirm
			int size = 0;
			infoList.Clear ();
			foreach (AssetInfo ai in mForupdateAssets.Values)
			{
				size += ai.BundleSize;
				infoList.Add (ai);
			}
			
			dlgWait = true;
			MessageBox.ShowWarningDialog (
				string.Format (
			Localization.instance.Get ("_DownloadConfirm"), 
			infoList.Count, NetworkManager.FormatBytes (size),
			NetworkManager.Instance ().NetTypeNameString
			),
			delegate(GameObject btn) {
				dlgWait = false;
			});
			while (dlgWait)
			{
				yield return null;
			}
			
			// Not cancellable, and each bundle is unloaded right after download, so the only
			// effect is a filled cache plus the Cached state.
			yield return CardGame.RunCoroutine (DownloadAssetsRoutine (infoList, false, true, null));

		} // while (true)


		// summary for buildin asset
		int cachedNum = 0;
		int needDownloadNum = 0;
		int buildinNum = 0;
		foreach (AssetInfo ai in mAvatarAssetLib.Values)
		{
			if (ai.AssetState == AssetAvailability.BuildIn)
			{
				buildinNum++;
			}
			else if (ai.AssetState == AssetAvailability.NeedDownload)
			{
				if (Caching.IsVersionCached (ai.GetExtURL (), ai.VersionNum))
				{
					cachedNum++;
					ai.AssetState = AssetAvailability.Cached;
				}
				else
				{
					needDownloadNum++;
				}
			}
		}
		
		foreach (AssetInfo ai in mSceneAssetLib.Values)
		{
			if (ai.AssetState == AssetAvailability.BuildIn)
			{
				buildinNum++;
			}
			else if (ai.AssetState == AssetAvailability.NeedDownload)
			{
				if (Caching.IsVersionCached (ai.GetExtURL (), ai.VersionNum))
				{
					cachedNum++;
					ai.AssetState = AssetAvailability.Cached;
				}
				else
				{
					needDownloadNum++;
				}
			}
		}


		GUIDebug.FormatLog ("Avatar Bundle Summary, BuildIn:{0} Cached:{1} NeedDownload:{2}", buildinNum, cachedNum, needDownloadNum);

		Initialized = true;
	}



	/// <summary>
	/// An empty or null string yields no AssetUpdateInfo, and then nothing changes, including
	/// ExtAssetURLBase.
	/// </summary>
	private void ParseUpdateInfoStr (string infoStr, bool markAsBuildin)
	{	
		AssetUpdateInfo aui = AssetUpdateInfo.LoadFrom (infoStr);
		if (aui == null)
		{
			return;
		}

		ExtAssetURLBase = aui.AssetURL;

		if (markAsBuildin)
		{
			AssetVersion = aui.Version;
		}
		
		// parse info list
		Action<Dictionary<string, List<AssetInfo>>> parseSection = delegate(Dictionary<string, List<AssetInfo>> updatelist) {
			foreach (KeyValuePair<string, List<AssetInfo>> kvp in updatelist)
			{
				if (kvp.Key == AssetType.database.ToString ())
				{
					foreach (AssetInfo ai in kvp.Value)
					{
						if (markAsBuildin) ai.AssetState = AssetAvailability.BuildIn;
						
						if (mDatabaseAsset == null || ai.VersionNum > mDatabaseAsset.VersionNum)
						{
							mDatabaseAsset = ai;
						}
					}
				}
				else
				{
					Dictionary<int, AssetInfo> assetLib = null;
					if (kvp.Key == AssetType.avatar.ToString ())
					{
						assetLib = mAvatarAssetLib;
					}
					else if (kvp.Key == AssetType.scene.ToString ())
					{
						assetLib = mSceneAssetLib;
					}
					
					if (assetLib == null)
						continue;
					
					foreach (AssetInfo ai in kvp.Value)
					{
						if (markAsBuildin) ai.AssetState = AssetAvailability.BuildIn;
						
						if (!assetLib.ContainsKey (ai.ID))
							assetLib.Add (ai.ID, ai);
						else if (ai.VersionNum > assetLib [ai.ID].VersionNum)
						{
							assetLib.Remove (ai.ID);
							assetLib.Add (ai.ID, ai);
						}
					}
				}
			}
		};		
		// The force list is merged before the normal list; both merge the same way, so the version
		// rule alone decides which entry wins.
		parseSection (aui.ForceUpdateList);
		parseSection (aui.UpdateList);


		//make a list of bundle to be downloaded
		if (!markAsBuildin)
		{	
			foreach (KeyValuePair<string, List<AssetInfo>> kvp in aui.ForceUpdateList)
			{
				foreach (AssetInfo ai in kvp.Value)
				{
					if (!mForupdateAssets.ContainsKey (ai.ID))
						mForupdateAssets.Add (ai.ID, ai);
					else if (ai.VersionNum > mForupdateAssets [ai.ID].VersionNum)
					{
						mForupdateAssets.Remove (ai.ID);
						mForupdateAssets.Add (ai.ID, ai);
					}
				}
			}
		}
	}


	public IEnumerator InitDatatbase ()
	{
		// This expects mDatabaseAsset to be set, so a list with a database entry must have been
		// parsed first. In any state other than BuildIn, the bundle is loaded from the cache or
		// downloaded into it.
		if (mDatabaseAsset.AssetState == AssetAvailability.BuildIn)
		{
			yield return NetworkManager.Instance ().DownloadAsset (mDatabaseAsset.GetBuildinURL ());
		}
		else
		{
			yield return NetworkManager.Instance ().DownloadCachedAsset (mDatabaseAsset.GetExtURL (), mDatabaseAsset.VersionNum);
		}

		
		// The bundle comes from NetworkManager's last download. Its "db" TextAsset bytes go to
		// DBManager, then the bundle is unloaded with true and the reference is cleared.
		mDatabaseAsset.CachedBundle = NetworkManager.Instance ().WWWAssetBundle;
		TextAsset ta = mDatabaseAsset.CachedBundle.Load ("db") as TextAsset;
		if (ta != null && ta.bytes != null)
			DBManager.Instance ().Initialize (ta.bytes);
		mDatabaseAsset.CachedBundle.Unload (true);
		mDatabaseAsset.CachedBundle = null;
	}
	
	
	
	/// <summary>
	/// The callback runs exactly once, with a null controller when the ID is unknown, the load
	/// fails or the instance has no AvatarController. The unload policy runs after the callback.
	/// </summary>
	public IEnumerator CreateAvatar (int baseId, UnitType uType, UnloadPolicy unloadPolicy, CreateAvatarCallback callback)
	{		
		AvatarController ac = null;
		if (mAvatarAssetLib.ContainsKey (baseId))
		{
			yield return CardGame.RunCoroutine (LoadAssetFromBundle (AssetType.avatar, baseId, false));

			UnityEngine.Object o = mAvatarAssetLib [baseId].LoadedObject;
			if (o != null)
			{
				GameObject go = GameObject.Instantiate (o) as GameObject;
				if (go != null)
				{
					// Only GameObjects that carry a Renderer are moved to the Avatar layer; other
					// children keep their layer.
					LayerMask avatarLayer = LayerMask.NameToLayer ("Avatar");
					foreach (Renderer mr in go.GetComponentsInChildren<Renderer>())	
					{
						mr.gameObject.layer = avatarLayer;
					}

					// A UnitType not listed here leaves the prefab's own scale.
					switch (uType)
					{
					case UnitType.Origin:
						go.transform.localScale = Vector3.one;
						break;
					case UnitType.Normal:
						go.transform.localScale = Vector3.one * NORMAL_SIZE;
						break;
					case UnitType.Chieftain:
						go.transform.localScale = Vector3.one * CHIEFTAIN_SIZE;
						break;
					case UnitType.Boss:
						go.transform.localScale = Vector3.one * BOSS_SIZE;
						break;
					}

					ac = go.GetComponent<AvatarController> ();
				}
			}
			else
			{
				Debug.LogWarning (string.Format ("LoadAssetBundle fail for BaseID:{0}", baseId));
			}
			o = null;
		}
		else
		{
			GUIDebug.FormatLog ("Can't Find AssetInfo for BaseID {0}.", baseId);
		}
		
		callback (baseId, ac);		
		
		switch (unloadPolicy)
		{
		// Remove then Add moves baseId to the end without duplicating it. For example, with six
		// IDs A to F loaded, adding G makes the count 7, so A is unloaded with its objects and
		// removed.
		case UnloadPolicy.AutoUnload:
			mLoadedAvatarIdList.Remove (baseId);
			mLoadedAvatarIdList.Add (baseId);
			
			if (mLoadedAvatarIdList.Count > AUTO_UNLOAD_NUM)
			{
				yield return CardGame.RunCoroutine (UnloadAvatarAsset (mLoadedAvatarIdList [0], true));
				mLoadedAvatarIdList.RemoveAt (0);
			}
			break;
		case UnloadPolicy.NoUnload:
			break;
		case UnloadPolicy.UnloadBunldeOnly:
			yield return CardGame.RunCoroutine (UnloadAvatarAsset (baseId, false));		
			break;
		case UnloadPolicy.UnloadBundleAndLoadedObject:
			yield return CardGame.RunCoroutine (UnloadAvatarAsset (baseId, true));		
			break;
		}
	}


	/// <summary>
	/// Does nothing for an unknown ID or when LoadedObject is already set. Scene bundles are only
	/// opened into CachedBundle and never produce a LoadedObject, so a reopened bundle is reused
	/// rather than downloaded again.
	/// </summary>
	private IEnumerator LoadAssetFromBundle (AssetType assetType, int id, bool quietDownloading)
	{	
		Dictionary<int, AssetInfo> assetLib = null;
		if(assetType == AssetType.avatar){
			assetLib = mAvatarAssetLib;
		}else if(assetType == AssetType.scene){
			assetLib = mSceneAssetLib;
		}
		if (assetLib != null && assetLib.ContainsKey (id))
		{	
			AssetInfo ai = assetLib [id];

			if (ai.LoadedObject == null)
			{
				switch (ai.AssetState)
				{
				// Downloads into the cache. Success marks the entry Cached; failure leaves it
				// NeedDownload, which drives the fail or success message unless the load is quiet.
				case AssetAvailability.NeedDownload:
					if (!quietDownloading)
						LoadProgressBar.Instance ().Show (string.Format (Localization.instance.Get ("_DownloadingMsg"), 0, 1));
					
					if (ai.CachedBundle == null)
					{
						yield return NetworkManager.Instance ().DownloadCachedAsset (ai.GetExtURL (), ai.VersionNum);
						ai.CachedBundle = NetworkManager.Instance ().WWWAssetBundle;
					}
		
					if (ai.CachedBundle != null)
					{
						ai.AssetState = AssetAvailability.Cached;
						if(assetType == AssetType.avatar){
							ai.LoadedObject = ai.CachedBundle.Load (ai.AssetName);
						}
					}
					
					if (!quietDownloading)
					{
						LoadProgressBar.Instance ().Process (
							string.Format (Localization.instance.Get ("_DownloadingMsg"), 1, 1), 1f);
						yield return new WaitForSeconds (0.5f);
						LoadProgressBar.Instance ().Hide ();
						MessageBox.ShowMessage (
							(ai.AssetState != AssetAvailability.Cached) ?
						Localization.instance.Get ("m_DownloadFail") : Localization.instance.Get ("m_DownloadSuccess"));
					}
					break;
				// Opens the bundle from streaming assets; if that fails, the entry is demoted to
				// NeedDownload so later calls fetch it from the network.
				case AssetAvailability.BuildIn:
					if (ai.CachedBundle == null)
					{
						yield return NetworkManager.Instance ().DownloadAsset (ai.GetBuildinURL ());
						ai.CachedBundle = NetworkManager.Instance ().WWWAssetBundle;
					}
					
					if (ai.CachedBundle == null)
					{
						ai.AssetState = AssetAvailability.NeedDownload;
					}
					else if(assetType == AssetType.avatar){
						ai.LoadedObject = ai.CachedBundle.Load (ai.AssetName);
					}
					break;
				// Opens the exact cached version; failure demotes the entry to NeedDownload, in
				// the same way as the build-in case.
				case AssetAvailability.Cached:
					if (ai.CachedBundle == null)
					{
						yield return NetworkManager.Instance ().DownloadCachedAsset (ai.GetExtURL (), ai.VersionNum);
						ai.CachedBundle = NetworkManager.Instance ().WWWAssetBundle;
					}

					if (ai.CachedBundle == null)
					{
						ai.AssetState = AssetAvailability.NeedDownload;
					}
					else if(assetType == AssetType.avatar){
						ai.LoadedObject = ai.CachedBundle.Load (ai.AssetName);
					}
					break;
				}
			}	
		}
	}

	/// <summary>
	/// Every ID in unitIds, and sceneId when it is non-negative, must exist in its library, or the
	/// Dictionary indexer throws KeyNotFoundException. A negative sceneId means no scene.
	/// </summary>
	public IEnumerator LoadAssets (HashSet<int> unitIds, int sceneId, bool quietDownloading)
	{
		List<AssetInfo> infoList = new List<AssetInfo> ();
		AssetInfo info = null;

		if (unitIds != null)
		{
			foreach (int id in unitIds)
			{
				info = mAvatarAssetLib [id];
				if (info.AssetState == AssetAvailability.NeedDownload)
				{
					infoList.Add (info);
				}
			}
		}

		if (sceneId >= 0)
		{
			info = mSceneAssetLib[sceneId];
			if (info.AssetState == AssetAvailability.NeedDownload)
			{
				infoList.Add (mSceneAssetLib[sceneId]);
			}
		}

		if (infoList.Count > 0)
		{
			// Cancellable, and bundles are kept open in CachedBundle, so the loads below reuse
			// them instead of downloading a second time.
			yield return CardGame.RunCoroutine (DownloadAssetsRoutine (infoList, true, false, null));
		}

		if (unitIds != null)
		{
			foreach (int id in unitIds)
			{
				// IDs still marked NeedDownload after a failed or cancelled batch are skipped, so
				// their LoadedObject stays null.
				if (mAvatarAssetLib [id].AssetState == AssetAvailability.Cached
					|| mAvatarAssetLib [id].AssetState == AssetAvailability.BuildIn)
				{
					yield return CardGame.RunCoroutine (LoadAssetFromBundle (AssetType.avatar, id, quietDownloading));
				}
			}
		}

		if (sceneId >= 0)
		{
			if (mSceneAssetLib [sceneId].AssetState == AssetAvailability.Cached
				    || mSceneAssetLib[sceneId].AssetState == AssetAvailability.BuildIn)
			{
				yield return CardGame.RunCoroutine (LoadAssetFromBundle (AssetType.scene, sceneId, quietDownloading));
			}
		}
	}


	/// <summary>
	/// The ID must exist in the avatar library. For build-in assets, an open bundle is unloaded,
	/// and with the flag set LoadedObject is dropped and unused assets are freed. For cached assets, the flag is
	/// passed to AssetBundle.Unload, which also destroys objects loaded from the bundle.
	/// </summary>
	public IEnumerator UnloadAvatarAsset (int baseId, bool unloadLoadedObj)
	{
		AssetInfo info = mAvatarAssetLib [baseId];

		// Entries still marked NeedDownload are left untouched.
		if (info.AssetState == AssetAvailability.BuildIn)
		{
			if (info.CachedBundle != null)
			{
				info.CachedBundle.Unload (unloadLoadedObj);
				info.CachedBundle = null;
			}
			if (unloadLoadedObj)
			{
				info.LoadedObject = null;
				yield return Resources.UnloadUnusedAssets ();
			}
		}
		else if (info.AssetState == AssetAvailability.Cached)
		{
			if (unloadLoadedObj)
			{
				info.LoadedObject = null;
			}
			if (info.CachedBundle != null)
			{
				info.CachedBundle.Unload (unloadLoadedObj);
				info.CachedBundle = null;
			}
		}
	}

	/// <summary>
	/// Drops every LoadedObject reference whatever the flag, and unloads every open bundle. States
	/// are kept, so a later load reopens from build-in or cache. It then frees unused assets and
	/// forces a garbage collection.
	/// </summary>
	public IEnumerator UnloadAllAssets (bool unloadLoadedObj)
	{
		foreach (AssetInfo ai in mAvatarAssetLib.Values)
		{
			ai.LoadedObject = null;
			if (ai.CachedBundle != null)
			{
				ai.CachedBundle.Unload (unloadLoadedObj);
			}
			ai.CachedBundle = null;
		}

		foreach (AssetInfo ai in mSceneAssetLib.Values)
		{
			ai.LoadedObject = null;
			if (ai.CachedBundle != null)
			{
				ai.CachedBundle.Unload (unloadLoadedObj);
			}
			ai.CachedBundle = null;
		}

		yield return Resources.UnloadUnusedAssets ();

		System.GC.Collect ();
	}
	
	
	/// <summary>
	/// BuildIn and Cached both count as available, and the database entry is not checked. Empty
	/// libraries return true.
	/// </summary>
	public bool IsAllAssetsCached ()
	{
		foreach (AssetInfo ai in mAvatarAssetLib.Values)
		{
			if (ai.AssetState == AssetAvailability.NeedDownload)
				return false;
		}
		foreach (AssetInfo ai in mSceneAssetLib.Values)
		{
			if (ai.AssetState == AssetAvailability.NeedDownload)
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Collects every avatar and scene entry marked NeedDownload. The download starts only from the
	/// confirm button's callback; with nothing to fetch, it reports success and calls back with
	/// true at once.
	/// </summary>
	public void DownloadAllAssets (Action<bool> onDownloadFinished)
	{
		List<AssetInfo> infoList = new List<AssetInfo> ();
		
		int totalWWWSize = 0;
		
		foreach (AssetInfo ai in mAvatarAssetLib.Values)
		{
			if (ai.AssetState == AssetAvailability.NeedDownload)
			{
				totalWWWSize += ai.BundleSize;
				infoList.Add (ai);
			}
		}
		
		foreach (AssetInfo ai in mSceneAssetLib.Values)
		{
			if (ai.AssetState == AssetAvailability.NeedDownload)
			{
				totalWWWSize += ai.BundleSize;
				infoList.Add (ai);
			}
		}
		
		if (infoList.Count > 0)
		{
			MessageBox.ShowMessage (
				string.Empty, 
				string.Format (Localization.instance.Get ("_DownloadConfirm"), 
				infoList.Count, NetworkManager.FormatBytes (totalWWWSize),
				NetworkManager.Instance ().NetTypeNameString),
			delegate(GameObject btn) {
				// Cancellable and unloaded after download, so bundles only fill the cache.
				CardGame.RunCoroutine (DownloadAssetsRoutine (infoList, true, true, onDownloadFinished));			
			});
		}
		else
		{
			MessageBox.ShowMessage (Localization.instance.Get ("m_DownloadSuccess"));
			if (onDownloadFinished != null) 
				onDownloadFinished (true); 
		}
		
	}
	
	/// <summary>
	/// The counters are floats so that sucNum / Count gives a progress fraction. Cancellation is
	/// checked only before each download, so a download already in flight finishes. A failed
	/// download leaves its entry unchanged and does not count.
	/// </summary>
	private IEnumerator DownloadAssetsRoutine (List<AssetInfo> infoList, bool canCancel, bool unloadAfterDownload, Action<bool> onDownloadFinished)
	{			
		float sucNum = 0;
		float totalNum = infoList.Count;
		bool breakDownloading = false;
		
		if (canCancel)
			LoadProgressBar.Instance ().Show (string.Format (Localization.instance.Get ("_DownloadingMsg"), 0, infoList.Count), 
		                                  delegate() {
			breakDownloading = true;
		});
		else
			LoadProgressBar.Instance ().Show (string.Format (Localization.instance.Get ("_DownloadingMsg"), 0, infoList.Count));
		
		foreach (AssetInfo ai in infoList)
		{
			if (breakDownloading)
			{
				break;
			}
			
			yield return NetworkManager.Instance ().DownloadCachedAsset (ai.GetExtURL (), ai.VersionNum);

			AssetBundle ab = NetworkManager.Instance ().WWWAssetBundle;
			if (ab != null)
			{
				if (unloadAfterDownload)
				{
					ab.Unload (true);
				}
				else
				{
					ai.CachedBundle = ab;
				}
				
				ai.AssetState = AssetAvailability.Cached;
				
				sucNum++;
			
				LoadProgressBar.Instance ().Process (
				string.Format (Localization.instance.Get ("_DownloadingMsg"), sucNum, infoList.Count), sucNum / infoList.Count);
			}
		}
		
		// The half-second pause lets the full progress bar show; a cancel hides it at once.
		if (!breakDownloading)
		{
			yield return new WaitForSeconds (0.5f);
		}
		LoadProgressBar.Instance ().Hide ();
		
		// For example, with 4 entries and 3 successes, progress ends at 0.75 and the result is the
		// warning plus false. A cancel with fewer successes shows nothing and skips the callback.
		// A cancel after every entry succeeded still counts as success.
		if (Mathf.Approximately (sucNum, totalNum))
		{
			MessageBox.ShowMessage (Localization.instance.Get ("m_DownloadSuccess"));
			if (onDownloadFinished != null) 
				onDownloadFinished (true); 
		}
		else if (!breakDownloading)
		{
			MessageBox.ShowWarningMessage (Localization.instance.Get ("m_DownloadFail"));
			if (onDownloadFinished != null) 
				onDownloadFinished (false); 
		}
	}

	/// <summary>
	/// Returns null for an unknown ID, or for any AssetType other than avatar and scene; the
	/// database entry is not reachable here.
	/// </summary>
	public AssetInfo GetAssetInfo (AssetType assetType, int baseId)
	{		
		switch (assetType)
		{
		case AssetType.avatar:
			return mAvatarAssetLib.ContainsKey(baseId)? mAvatarAssetLib[baseId]:null;
			case AssetType.scene:
			return mSceneAssetLib.ContainsKey(baseId)? mSceneAssetLib[baseId]:null;
		}
		
		return null;
	}
	
	/// <summary>
	/// Null for an unknown ID or type; otherwise BundleSize formatted by
	/// NetworkManager.FormatBytes.
	/// </summary>
	public string GetAssetSizeStr (AssetType assetType, int baseId)
	{		
		switch (assetType)
		{
		case AssetType.avatar:
			return mAvatarAssetLib.ContainsKey(baseId)?NetworkManager.FormatBytes(mAvatarAssetLib[baseId].BundleSize):null;
		case AssetType.scene:
			return mSceneAssetLib.ContainsKey(baseId)?NetworkManager.FormatBytes(mSceneAssetLib[baseId].BundleSize):null;
		}
		
		return null;
	}
	
	public string GetAssetName (AssetType assetType, int baseId)
	{		
		switch (assetType)
		{
		case AssetType.avatar:
			return mAvatarAssetLib.ContainsKey(baseId)? mAvatarAssetLib[baseId].AssetName:null;
		case AssetType.scene:
			return mSceneAssetLib.ContainsKey(baseId)? mSceneAssetLib[baseId].AssetName:null;
		}
		
		return null;
	}
	
	/// <summary>
	/// An unknown ID or type gives false, the same answer as an asset that is present.
	/// </summary>
	public bool IsAssetNeedDownload(AssetType assetType ,int baseId)
	{
		if (assetType == AssetType.avatar)
		{
			return mAvatarAssetLib.ContainsKey(baseId)? 
				mAvatarAssetLib[baseId].AssetState == AssetAvailability.NeedDownload:false;
		}
		else if (assetType == AssetType.scene)
		{
			return mSceneAssetLib.ContainsKey(baseId)? 
				mSceneAssetLib[baseId].AssetState == AssetAvailability.NeedDownload:false;
		}

		return false;
	}
}


/// <summary>
/// One bundle entry. ID, AssetName, VersionNum and BundleSize come from a list line; AssetState,
/// CachedBundle and LoadedObject are runtime state that ResourceManager changes.
/// </summary>
public class AssetInfo
{
	public AssetAvailability AssetState;
	public AssetBundle CachedBundle;
	public UnityEngine.Object LoadedObject;
	
	public int ID;
	public string AssetName;
	public int VersionNum;
	public int BundleSize;
	
	/// <summary>
	/// Instances are created only through FromString.
	/// </summary>
	private AssetInfo () {}
	
	/// <summary>
	/// For AssetName "knight" this gives ExtAssetURLBase + "/knight.unity3d". The base is read at
	/// call time, so the URL follows the last parsed list.
	/// </summary>
	public string GetExtURL ()
	{
		return string.Format ("{0}/{1}.unity3d", ResourceManager.ExtAssetURLBase, AssetName);
	}
	public string GetBuildinURL ()
	{
		return string.Format ("{0}/{1}.unity3d", ResourceManager.BuildinAssetURLBase, AssetName);
	}
		
	/// <summary>
	/// Writes the same four-field order that FromString reads, so an entry round-trips through
	/// text.
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("{0},{1},{2},{3}", ID, AssetName, VersionNum, BundleSize);
	}
	
	/// <summary>
	/// For example, "7,knight,3,20480" gives ID 7, name knight, version 3 and size 20480. Fields
	/// beyond the fourth are ignored. A malformed line is logged and returns null; null or empty
	/// input returns null with no log.
	/// </summary>
	public static AssetInfo FromString (string str)
	{
		if (str != null && str.Length > 0)
		{
			string [] items = str.Split (new char [] { ',' });
			AssetInfo ai = new AssetInfo ();
			if (items.Length >= 4 &&
			    int.TryParse (items [0], out ai.ID) &&
				    !string.IsNullOrEmpty (items [1]) &&
				    int.TryParse (items [2], out ai.VersionNum) &&
				    int.TryParse (items [3], out ai.BundleSize))
			{
				ai.AssetName = items [1];
				return ai;
			}
			else
			{
				Debug.LogWarning ("Parse AvatarBundleInfo Error: " + str);
			}
		}
		
		return null;
	}
}


/// <summary>
/// Parsed form of a list file. Each dictionary maps an asset_list name to its entries, and
/// ResourceManager matches that name against AssetType names.
/// </summary>
public class AssetUpdateInfo
{
	public string Package { get; set; }
	public string Version { get; set; }
	public string AssetURL { get; set; }

	public Dictionary<string, List<AssetInfo>> ForceUpdateList = new Dictionary<string, List<AssetInfo>> ();
	public Dictionary<string, List<AssetInfo>> UpdateList = new Dictionary<string, List<AssetInfo>> ();

	private AssetUpdateInfo ()
	{
		Clear ();
	}
	private void Clear ()
	{
		AssetURL = Version = Package = string.Empty;
		ForceUpdateList.Clear ();
		UpdateList.Clear ();
	}
	
	/// <summary>
	/// Reads line by line. '#' lines set a header value, or switch the current force flag or list
	/// name, and every following entry line goes to the section that is current at that point.
	/// Entry lines must come after an asset_list tag, because a null key makes the Dictionary calls
	/// throw ArgumentNullException.
	/// </summary>
	public static AssetUpdateInfo LoadFrom (string infoStr)
	{
		if (string.IsNullOrEmpty (infoStr))
		{
			return null;
		}
		
		AssetUpdateInfo aui = new AssetUpdateInfo ();
		using (StringReader stream = new StringReader (infoStr))
		{
			bool isForceUpdate = false;
			string assetList = null;
			
			int firstCh = stream.Peek ();
			while (firstCh >= 0)
			{
				if (firstCh == '#')
				{
					// Consumes the '#' so the line holds only "tag=value". Splitting is at the
					// first '=', so "#asset_list=avatar" gives the tag asset_list and the value
					// avatar. Unknown tags, and lines without '=', are ignored.
					stream.Read ();
					string line = stream.ReadLine ();
					int sepIndex = line.IndexOf ('=');
					if (sepIndex >= 0)
					{
						string tag = line.Substring (0, sepIndex);
						string value = line.Substring (sepIndex + 1);
						if (tag == UpdateInfoTag.package.ToString ())
						{
							aui.Package = value;
						}
						else if (tag == UpdateInfoTag.version.ToString ())
						{
							aui.Version = value;
						}
						else if (tag == UpdateInfoTag.asset_url.ToString ())
						{
							aui.AssetURL = value;
						}
						else if (tag == UpdateInfoTag.force_update.ToString ())
						{
							// bool.Parse accepts only true or false, ignoring case; any other
							// value throws FormatException.
							isForceUpdate = bool.Parse (value);
						}
						else if (tag == UpdateInfoTag.asset_list.ToString ())
						{
							assetList = value;
						}
					}
				}
				else
				{
					// A blank line reads as "", which FromString turns into null, so it is
					// skipped.
					AssetInfo ai = AssetInfo.FromString (stream.ReadLine ());
					if (ai != null)
					{
						Dictionary<string, List<AssetInfo>> updateList = isForceUpdate? aui.ForceUpdateList:aui.UpdateList;
						if (!updateList.ContainsKey (assetList))
						{
							updateList.Add (assetList, new List<AssetInfo> ());
						}
						updateList [assetList].Add (ai);
					}
				}
				
				// Peek returns -1 at the end of the text, which ends the loop.
				firstCh = stream.Peek ();
			}
		}
		
		return aui;
	}
	
	/// <summary>
	/// Writes the header, then the force sections under force_update=true, then the normal sections
	/// under force_update=false. That is the shape LoadFrom expects, so its lists survive a round
	/// trip.
	/// </summary>
	public override string ToString ()
	{	
		using (StringWriter strWriter = new StringWriter ())
		{
			strWriter.WriteLine (string.Format ("#{0}={1}", UpdateInfoTag.package, Package));
			strWriter.WriteLine (string.Format ("#{0}={1}", UpdateInfoTag.version, Version));
			strWriter.WriteLine (string.Format ("#{0}={1}", UpdateInfoTag.asset_url, AssetURL));
			
			if (ForceUpdateList.Count > 0)
			{
				strWriter.WriteLine (string.Format ("#{0}=true", UpdateInfoTag.force_update));
				foreach (KeyValuePair<string, List<AssetInfo>> kvp in ForceUpdateList)
				{
					strWriter.WriteLine (string.Format ("#{0}={1}", UpdateInfoTag.asset_list, kvp.Key));
					foreach (AssetInfo ai in kvp.Value)
					{
						strWriter.WriteLine (ai.ToString ());
					}
				}
			}
			
			if (UpdateList.Count > 0)
			{
				strWriter.WriteLine (string.Format ("#{0}=false", UpdateInfoTag.force_update));
				foreach (KeyValuePair<string, List<AssetInfo>> kvp in UpdateList)
				{
					strWriter.WriteLine (string.Format ("#{0}={1}", UpdateInfoTag.asset_list, kvp.Key));
					foreach (AssetInfo ai in kvp.Value)
					{
						strWriter.WriteLine (ai.ToString ());
					}
				}
			}

			return strWriter.ToString ();
		}
	}
}
