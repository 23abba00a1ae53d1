/*
 * Loads asset bundles one at a time from a request queue drained in Update. Each loaded Asset is
 * cached by name with a reference count, and failed names are remembered so later requests fail at
 * once. Bundles come from a file URL through WWW when Config.EXTERNAL_RES is set, otherwise from a
 * Resources TextAsset whose bytes become a bundle. Update also builds characters from three
 * BornSync queues in priority order (local player, then first-born once the local player is marked
 * loaded, then other actors), but only after the scene manager reports the base scene loaded.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AssetEngine;

public class AssetManager : MonoBehaviour
{
    public const string url_head = "file://";

    /// <summary>
    /// Set by the constructor, so Instance returns the most recently constructed manager.
    /// </summary>
    private static AssetManager instance = null;

    public static AssetManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Searched in list order by GetAssetPath; the first directory holding a match wins.
    /// </summary>
    public List<string> asset_dirs = new List<string>();

    /// <summary>
    /// Keyed by asset name. FinishLoadAsset and AddAssetToCache fill it; UnLoadAsset and
    /// FreeAssetLoad remove entries.
    /// </summary>
    private Dictionary<string, Asset> asset_cache = new Dictionary<string, Asset>();
    /// <summary>
    /// Names whose load failed. Nothing in this class removes entries, so every later request for
    /// such a name is failed in Update without a new load.
    /// </summary>
    private List<string> failed_asset = new List<string>();

    /// <summary>
    /// The request whose Load coroutine is running. While it is set, Update returns at once, so
    /// neither the request queue nor the character queues advance.
    /// </summary>
    private IAssetEvent doing_event = null;
    private Queue<IAssetEvent> event_list = new Queue<IAssetEvent>();

    private Queue<BornSync> localPlayerBornQueue = new Queue<BornSync>();

    private Queue<BornSync> firstBornQueue = new Queue<BornSync>();

    private Queue<BornSync> actorBornQueue = new Queue<BornSync>();

    /// <summary>
    /// Set by FinishLoadLocalPlayer and cleared by FreeAssetLoad; firstBornQueue is not served
    /// until it is true.
    /// </summary>
    public bool isLocalPlayerLoaded = false;

    public bool isFinishLoadFirstBorn = false;

    public static CharacterDownloader characterDownloader;
    #region ReleaseAssetMemory

    /// <summary>
    /// Filled by StatiusAssetType from each loaded request's file_type: ECommon goes here, ENormal
    /// to sceneVisualKit, EPersonal to personalVisualKit.
    /// </summary>
    private List<string> commonVisualKit = new List<string>();
    private List<string> sceneVisualKit = new List<string>();
    private List<string> personalVisualKit = new List<string>();

    #endregion

    #region 启动部分加载相关接口

    /// <summary>
    /// Replaces any entry of the same name without touching reference counts. A later request for
    /// that name is then served from the cache by Update.
    /// </summary>
    public void AddAssetToCache(Asset asset)
    {
        if (asset_cache.ContainsKey(asset.asset_name))
        {
            asset_cache[asset.asset_name] = asset;
        }
        else
        {
            asset_cache.Add(asset.asset_name, asset);
        }
    }

    #endregion

    /// <summary>
    /// Replaces the static characterDownloader, so its per-instance progress state starts empty
    /// each time a manager is constructed.
    /// </summary>
    public AssetManager()
    {
        instance = this;
        characterDownloader = new CharacterDownloader();
    }

    public void SetAssetDir()
    {
    }

    public void RemoveAssetDir(string dir)
    {
        asset_dirs.Remove(dir);
    }

    /// <summary>
    /// Uses asset_name as the Directory.GetFiles search pattern, recursing into subfolders. It
    /// returns the first file of the first directory with any match, or null when no directory
    /// matches.
    /// </summary>
    public string GetAssetPath(string asset_name)
    {
        for (int i = 0; i < asset_dirs.Count; i++)
        {
            string[] files = Directory.GetFiles(asset_dirs[i], asset_name, SearchOption.AllDirectories);
            if (files.Length > 0)
            {
                return files[0];
            }
        }
        return null;
    }

    private void Update()
    {
        // Nothing is processed until the scene manager exists.
        if (Control.mySceneManager == null)
        {
            return;
        }

        if (doing_event != null)
        {
            return;
        }

        // Cache hits and known failures are answered in the same frame, and the first uncached
        // request starts a coroutine and stops the loop. Example: queue [A cached, B failed, C
        // new, D] answers A and B, starts C, and leaves D until C's coroutine clears doing_event.
        while (event_list.Count > 0)
        {
            IAssetEvent req = event_list.Dequeue();
            if (asset_cache.ContainsKey(req.AssetName))
            {
                Asset asset = asset_cache[req.AssetName];
                // The cached location and path are copied onto the request before its callback
                // runs. The count is raised after the callback.
                req.LoacationDir = asset.location_dir;
                req.FullPath = asset.full_path;
                req.OnAssetLoad(asset);
                asset.reference_count++;
            }
            else if (failed_asset.Contains(req.AssetName))
            {
                req.OnAssetLoadFailed(S._("资源不存在"));
            }
            else
            {
                //异步加载单个资源
                StartCoroutine(Load(req));
                //同时只加载一个，防止异步冲突
                break;
            }
        }
        // Character creation waits until the base scene is loaded.
        if (!Control.mySceneManager.FinishLoadBaseScene)
		{
			return;
		}
		// Each frame advances only one queue by one step, chosen by priority. Actors wait while
		// the local player queue is non-empty, and while first-born entries remain once the local
		// player is loaded.
		if (localPlayerBornQueue.Count > 0) {
			LoadCharacterBornQueue(localPlayerBornQueue);
		} else if (isLocalPlayerLoaded && firstBornQueue.Count > 0) {
			LoadCharacterBornQueue(firstBornQueue);
			// When the step just taken empties firstBornQueue, the scene load is completed here;
			// FinishLoadLocalPlayer does the same if the queue was already empty.
			if (firstBornQueue.Count <= 0)
			{
				isFinishLoadFirstBorn = true;

				Control.mySceneManager.FinishSceneLoad();
			}
		} else if (actorBornQueue.Count > 0) {
			LoadCharacterBornQueue(actorBornQueue);	
		}
    }

    //角色出生队列
    private void LoadCharacterBornQueue(Queue<BornSync> bornQueue)
    {
        // Only the head entry is worked on, in two phases. The first call starts its download and
        // sets isload; later calls poll IsDone, then dequeue it and hand over the built object.
        // One character is in progress at a time because CharacterDownloader holds a single
        // current configuration.
        BornSync born = bornQueue.Peek();

        if (!born.isload)
        {
            //判断一下类型：如果是军内出生类型，并且是救星皮肤数据，那么需要修改原始配置
            if (born is MilitaryBornSync)
            {
                MilitaryBornSync mbs = (MilitaryBornSync)born;
                if( mbs != null )
                {
                    //战报界面上先设置玩家数据，此时还没有raceid
                    if (mbs.isSetLocalPlayerData && mbs.iRealId == MySceneManager.sceneCore.LocalPlayerId)
                    {
                        // The local player's data is applied to the existing player unit and the
                        // entry is dropped without any download.
                        MilitaryBornSync.SetUnitData(ref PlayerManager.currPlayerUnit, mbs);
                        PlayerManager.currPlayerUnit.ModifyComponent();
                        bornQueue.Dequeue();
                        return;
                    }
                    else
                    {
                        // An entry for a real id that already exists in the scene is dropped
                        // without loading.
                        if (ComponentEngine.DomeSceneCore.Instance.HadExistRealId(born.iRealId))
                        {
                            bornQueue.Dequeue();
                            return;
                        }
                    }
                }
            }
            bool bDownloadStarted = false;
            // ModifyElementsSync entries request only their element parts; other entries request
            // base model, animations and parts.
            if (born is ModifyElementsSync)
            {
                bDownloadStarted = characterDownloader.DownloadElements(born.elements);
            }
            else {
                bDownloadStarted = characterDownloader.DownloadCharacter(born.strModelName, born.strAnimations, born.elements, born.bornPos);
            }

            //下载失败直接出列吧,出队列,防止进度条卡住
            if (!bDownloadStarted)
            {
                // A download that could not start is removed now. isload is still set on the
                // removed object, and the next call works on the new head.
                bornQueue.Dequeue();
            }

            born.isload = true;
        }
        else
        {
            // IsDone turns true once every requested name has an entry in the static caches, which
            // failed loads also create.
            if (characterDownloader.IsDone())
            {
                bornQueue.Dequeue();

                //如果是预加载则到这里就行了,不用生成模型
                if (born.isPreLoadAsset)
                {
                    // Preload entries only fill the caches; the configuration is dropped and no
                    // object is built.
                    characterDownloader.FreeCurrLoadConfiguration();
                    return;
                }
                born.OnCharacterLoad(characterDownloader.GetCurrCharacterObject(born.iRealId));
            }
        }
    }

    private IEnumerator Load(IAssetEvent asset_req)
    {
        AssetBundle asset_bundle = null;
        // 读取文件
        doing_event = asset_req;

        if (Config.EXTERNAL_RES)
        {
            WWW www = new WWW(url_head + asset_req.FullPath);
            yield return www;

            if (www.error != null)
            {
                // 文件读取失败或者下载失败，可能是文件不存在，或者没有net权限
                string error = string.Format(S._("无法加载资源文件:{0}"), www.error);
                Debug.LogError(error);
                asset_req.OnAssetLoadFailed(error);
                www.Dispose();
                www = null;

                // Recorded so later requests for this name fail in Update instead of loading
                // again.
                failed_asset.Add(asset_req.AssetName);
            }
            else
            {
                asset_bundle = www.assetBundle;
                FinishLoadAsset(asset_req, asset_bundle);
                www.Dispose();
                www = null;
            }
        }
        else
        {
            TextAsset data = (TextAsset)Resources.Load(asset_req.FullPath, typeof(TextAsset));
            if (data == null)
            {
                Debuger.LogWarning("空资源=" + asset_req.FullPath);
                asset_req.OnAssetLoadFailed(S._("无法找到资源"));
                failed_asset.Add(asset_req.AssetName);
            }
            else
            {
                AssetBundleCreateRequest abRequest = AssetBundle.LoadFromMemoryAsync(data.bytes);
                yield return abRequest;
                asset_bundle = abRequest.assetBundle;
                FinishLoadAsset(asset_req, asset_bundle);
            }

            // The TextAsset is released after the bundle is created from its bytes; on the failure
            // path data is null and there is nothing to release.
            if (data != null)
            {
                Resources.UnloadAsset(data);
            }
            data = null;
        }

        // Cleared only after the result has been delivered, so the next queued request starts on a
        // later frame.
        doing_event = null;
    }

    /// <summary>
    /// Unity's bool conversion on asset_bundle is false for a null bundle. asset_cache.Add throws
    /// if the name is already cached. The catch turns that, or an exception from the request's
    /// callback, into OnAssetLoadFailed without adding the name to failed_asset, so a later request
    /// will try again.
    /// </summary>
    private void FinishLoadAsset(IAssetEvent asset_req, AssetBundle asset_bundle)
    {
        try
        {
            if (asset_bundle)
            {
                Asset asset = new Asset();
                asset.asset_name = asset_req.AssetName;
                asset.location_dir = asset_req.LoacationDir;
                asset.full_path = asset_req.FullPath;
                asset.assset_bundle = asset_bundle;
                asset.main_asset = asset_bundle.mainAsset;
                asset_cache.Add(asset_req.AssetName, asset);

                // The callback runs before Unload(false) so it can still load objects from the
                // bundle, as the animation and element requests do. Unload(false) keeps the
                // objects already loaded, including main_asset.
                asset_req.OnAssetLoad(asset);
                asset.reference_count++;

                asset_bundle.Unload(false);
                StatiusAssetType(asset_req.AssetName, asset_req.file_type);
            }
            else
            {
                string error = string.Format(S._("无法加载资源文件:{0}"), asset_req.AssetName);
                Debug.LogError(error);
                asset_req.OnAssetLoadFailed(error);

                failed_asset.Add(asset_req.AssetName);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("++++++++++++++++++    " + e.Message);
            asset_req.OnAssetLoadFailed(e.Message);
        }
    }

    /// <summary>
    /// Adds the name to the list for its type at most once; other types are not recorded.
    /// </summary>
    private void StatiusAssetType(string assetName, EAssetType file_type)
    {
        switch (file_type)
        {
            case EAssetType.ENormal:
                if (!sceneVisualKit.Contains(assetName))
                {
                    sceneVisualKit.Add(assetName);
                }
                break;
            case EAssetType.ECommon:
                if (!commonVisualKit.Contains(assetName))
                {
                    commonVisualKit.Add(assetName);
                }
                break;
            case EAssetType.EPersonal:
                if (!personalVisualKit.Contains(assetName))
                {
                    personalVisualKit.Add(assetName);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A null target_dir concatenates as empty, so FullPath is just the name. Example: "res/a/" +
    /// "hero" gives "res/a/hero". The request is queued and true is returned.
    /// </summary>
    private bool AddAssetReq(ref IAssetEvent asset_req, Queue<IAssetEvent> target_list, string target_dir = null)
    {
        asset_req.FullPath = target_dir + asset_req.AssetName;
        if (target_list != null)
        {
            target_list.Enqueue(asset_req);
        }
        return true;
    }

    //加载资源文件
    public bool LoadAsset(IAssetEvent asset_req, string target_dir = null)
    {
        // A null or empty name is the only case that returns false; nothing is queued.
        if (asset_req.AssetName == null || asset_req.AssetName.Length == 0)
        {
            return false;
        }
        return AddAssetReq(ref asset_req, event_list, target_dir);
    }
    //释放资源文件
    public void UnLoadAsset(string asset_name, bool need_gc = false)
    {
        // Unknown names are ignored. The asset is destroyed only when it is not resident, its
        // count has reached zero or below, and it has a main asset. need_gc runs
        // UnloadUnusedAssets and a GC only when an asset was actually removed.
        if (asset_cache.ContainsKey(asset_name))
        {
            Asset asset = asset_cache[asset_name];
            asset.reference_count--;
            if (!asset.is_reside && asset.reference_count <= 0 && asset.main_asset)
            {
                GameObject.DestroyImmediate(asset.main_asset, true);
                Resources.UnloadAsset(asset.assset_bundle);
                asset_cache.Remove(asset_name);
                if (need_gc)
                {
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                }
            }
        }
    }
    public void FinishLoadLocalPlayer()
    {
        // Ignored while local player entries are still queued.
        if (localPlayerBornQueue.Count > 0) {
            return;
        }
        isLocalPlayerLoaded = true;
        // With no first-born entries queued, scene loading finishes now; otherwise Update finishes
        // it when that queue drains.
        if (firstBornQueue.Count <= 0)
        {
            isFinishLoadFirstBorn = true;
            Control.mySceneManager.FinishSceneLoad();
        }
    }

    public void SetLocalPlayerAsset(BornSync asset_req)
    {
        localPlayerBornQueue.Enqueue(asset_req);
    }

    public void SetFirstBornAsset(BornSync asset_req)
    {
        firstBornQueue.Enqueue(asset_req);
    }

    public void SetActorBornAsset(BornSync asset_req) {
        actorBornQueue.Enqueue(asset_req);
    }

    /// <summary>
    /// Drops pending actor entries and every cached scene-type asset regardless of reference count.
    /// sceneVisualKit itself is not cleared, so the ContainsKey check skips names already removed.
    /// The local player and first-born queues are kept.
    /// </summary>
    public void FreeAssetLoad()
    {
        actorBornQueue.Clear();

        foreach (string assetName in sceneVisualKit)
        {
            if (asset_cache.ContainsKey(assetName))
            {
                GameObject.DestroyImmediate(asset_cache[assetName].main_asset, true);
                Resources.UnloadAsset(asset_cache[assetName].assset_bundle);
                asset_cache.Remove(assetName);
            }
        }
        isFinishLoadFirstBorn = false;
        isLocalPlayerLoaded = false;
    }

    public void ClearBornQueue()
    {
        localPlayerBornQueue.Clear();
        firstBornQueue.Clear();
        actorBornQueue.Clear();
    }

    /// <summary>
    /// Returns the cached main asset without changing its reference count; returns null for empty
    /// or uncached names.
    /// </summary>
    public UnityEngine.Object GetObjectFromAssetBundle(string prefabName)
    {
        if (prefabName == null || prefabName == string.Empty)
        {
            return null;
        }

        if (asset_cache.ContainsKey(prefabName))
        {
            return asset_cache[prefabName].main_asset;
        }

        return null;
    }
}
