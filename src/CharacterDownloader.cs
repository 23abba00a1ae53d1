/*
 * Builds character GameObjects from bundles loaded through AssetManager: a base model, animations
 * and per-slot element parts. Results land in three static caches shared by all instances, filled
 * by the nested request classes; failures store placeholder entries so waiting still ends. Callers
 * run DownloadCharacter or DownloadElements, poll IsDone, then call GetCurrCharacterObject. That
 * call instantiates the base, merges skinned parts into its mesh through Generate and attaches
 * rigid parts through GenerateModel. The current* fields carry one character through that
 * sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using AssetEngine;

public class CharacterDownloader
{
    /// <summary>
    /// A null value marks a base model whose load failed; GetCurrCharacterObject then builds a bare
    /// object.
    /// </summary>
    private static Dictionary<string, Object> characterBase = new Dictionary<string, Object>();

    /// <summary>
    /// Holds every object loaded from each animation bundle, or null when that load failed.
    /// </summary>
    private static Dictionary<string, Object[]> characterAnimation = new Dictionary<string, Object[]>();
    /// <summary>
    /// Keyed by bundle name; entries for failed loads have NotFountAsset set.
    /// </summary>
    private static Dictionary<string, ElementAsset> characterElementAssets = new Dictionary<string, ElementAsset>();
    /// <summary>
    /// Names the mesh that Generate builds, so a later Generate can tell its own mesh from the base
    /// model's.
    /// </summary>
    private const string MergedMeshName = "merged";

    private Vector3 bornPos;
    private Vector3 bornDir;

    private GameObject instGameObject;

    /// <summary>
    /// Set by DownloadCharacter and reset to empty by GetCurrCharacterObject and
    /// FreeCurrLoadConfiguration; empty means no base to wait for or build.
    /// </summary>
    private string currentCharacterBase;
    private List<string> currentCharacterAnimation = new List<string>();
    private Dictionary<string, CharacterElement> currentConfiguration = new Dictionary<string, CharacterElement>();

    /// <summary>
    /// Clears the shared caches for every instance; cached objects are not destroyed here.
    /// </summary>
    public void FreeData()
    {
        characterBase.Clear();
        characterAnimation.Clear();
        characterElementAssets.Clear();
    }

    //释放装配信息
    public void FreeCurrLoadConfiguration()
    {
        // The animation list is left as is.
        currentCharacterBase = string.Empty;
        currentConfiguration = null;
    }

    /*
     * 下载角色操作调用如下
     * 1规则装配
     *   设置cb和xy装配信息,类似wow DIY界面
     * 2下载
     * 3生成游戏模型
    */
    public bool DownloadCharacter(string baseModel, List<string> animations, Dictionary<string, CharacterElement> elements, Vector3 pos = new Vector3(), Vector3 dir = new Vector3())
    {
        // Rejects a null, empty or "-1" base. Element requests are queued before the base check,
        // so the sentinel "null" base returns right after caching an empty GameObject, without
        // queuing animations.
        if (baseModel == null || baseModel == string.Empty || baseModel == "-1")
        {
            return false;
        }

        bool bLoadStarted = true;

        currentCharacterBase = baseModel;
        currentCharacterAnimation.Clear();
        bornPos = pos;
        bornDir = dir;
        currentConfiguration = elements;

        //下载部分组件
        if (currentConfiguration != null && currentConfiguration.Count > 0)
        {
            foreach (KeyValuePair<string, CharacterElement> kvp in elements)
            {
                if (!characterElementAssets.ContainsKey(kvp.Value.strAssetBundleName))
                {
                    CharacterElementAssetRequest req = new CharacterElementAssetRequest(kvp.Value.strMaterialName, kvp.Value.strAssetBundleName, kvp.Value.isSkinElement);
                    // The "xy" slot loads from the ef/sk folder; every other slot loads from the a
                    // folder.
                    string strPath = Resource.S_DIR + "a/";

                    if (kvp.Key == "xy")
                    {
                        strPath = Resource.S_DIR + "ef/sk/";
                    }

                    // LoadAsset refuses only an empty bundle name. Flagging the element makes
                    // IsDone stop waiting for it and makes Generate and GenerateModel skip it.
                    bLoadStarted = AssetManager.Instance.LoadAsset(req, strPath);

                    //下载失败,设置标志位
                    if (!bLoadStarted)
                    {
                        kvp.Value.NotFoundAsset = true;
                    }
                }
            }
        }

        //自定义组件
        if (!characterBase.ContainsKey(currentCharacterBase))
        {
            if (currentCharacterBase == "null")
            {
                characterBase.Add("null", new GameObject());
                return true;
            }
            CharacterBaseAssetRequest cArequest = new CharacterBaseAssetRequest(currentCharacterBase, currentCharacterBase);
            // A refused base request makes the whole download report failure, so the caller drops
            // the entry.
            bLoadStarted = AssetManager.Instance.LoadAsset(cArequest, Resource.S_DIR + "a/");

            //任何一个组件不存在则不继续下载
            if (!bLoadStarted)
            {
                return false;
            }
        }

        // Animation names are tracked even when cached, so IsDone waits for each one; a failed
        // animation load caches a null entry, so IsDone still passes.
        if (animations != null)
        {
            foreach (string animation in animations)
            {
                currentCharacterAnimation.Add(animation);
                if (!characterAnimation.ContainsKey(animation))
                {
                    CharacterAnimationAssetRequest cAAR = new CharacterAnimationAssetRequest(animation, animation);
                    bLoadStarted = AssetManager.Instance.LoadAsset(cAAR, Resource.S_DIR + "a/");
                }
            }
        }

        // True here even if some animation request was refused.
        return true;
    }

    /// <summary>
    /// Only parts are requested. The current base and animation list are kept, and true is
    /// returned.
    /// </summary>
    public bool DownloadElements(Dictionary<string, CharacterElement> elements)
    {
        currentConfiguration = elements;
        //下载部分组件
        if (currentConfiguration != null && currentConfiguration.Count > 0)
        {
            foreach (KeyValuePair<string, CharacterElement> kvp in elements)
            {
                if (!characterElementAssets.ContainsKey(kvp.Value.strAssetBundleName))
                {
                    CharacterElementAssetRequest req = new CharacterElementAssetRequest(kvp.Value.strMaterialName, kvp.Value.strAssetBundleName, kvp.Value.isSkinElement);
                    string strPath = Resource.S_DIR + "a/";
                    if (kvp.Key == "xy")
                    {
                        strPath = Resource.S_DIR + "ef/sk/";
                    }
                    if (!AssetManager.Instance.LoadAsset(req, strPath))
                    {
                        kvp.Value.NotFoundAsset = true;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Done when the base name is cached (a null value counts), every listed animation is cached,
    /// and every element not flagged NotFoundAsset has a cache entry.
    /// </summary>
    public bool IsDone()
    {
        if (!CurrentCharacterBaseDone)
        {
            return false;
        }

        if (!CurrentCharacterAnimationDone)
        {
            return false;
        }

        if (currentConfiguration != null && currentConfiguration.Count > 0)
        {
            foreach (CharacterElement ce in currentConfiguration.Values)
            {
                if (!ce.NotFoundAsset)
                {
                    if (!characterElementAssets.ContainsKey(ce.strAssetBundleName))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    //根据资源返回角色游戏model
    public GameObject GetCurrCharacterObject(int realId)
    {
        // Also reached when the preceding request was element-only after a finished character,
        // since the base was reset to empty then.
        if (currentCharacterBase == null || currentCharacterBase == string.Empty)
        {
            currentConfiguration = null;
            //null代表空模型,使用空gameobject,如果config不为空调用该函数,则会产生空指针
            return null;
        }

        GameObject character;
        // A null cached base means its load failed, so a bare object with a CharacterController
        // and Animation stands in.
        if (characterBase[currentCharacterBase] != null)
        {
            character = Object.Instantiate(characterBase[currentCharacterBase], bornPos, Quaternion.Euler(bornDir)) as GameObject;
        }
        else
        {
            character = new GameObject();
            character.AddComponent<CharacterController>();
            character.AddComponent<Animation>();
            character.transform.position = bornPos;
            character.transform.eulerAngles = bornDir;
        }

        // The new "xy" child sits at the character's origin. CollectBones skips children named
        // "cb" and "xy", so it never enters the bone list.
        GameObject body = new GameObject("xy");
        body.transform.parent = character.transform;
        body.transform.localPosition = Vector3.zero;
        body.transform.localRotation = Quaternion.identity;

        SkinnedMeshRenderer smr = character.GetComponent<SkinnedMeshRenderer>();
        if (smr != null)
        {
            //四界遍历 不显示问题解决
            smr.updateWhenOffscreen = true;
        }

        // Skinned parts are merged first; non-skinned parts are then attached with no unit, so a
        // "cb" part only switches the idle animation.
        Generate(character, currentConfiguration);
        Utils.PlayAniamtion(character, "daiji1");

        if (currentConfiguration != null)
        {
            foreach (CharacterElement ce in currentConfiguration.Values)
            {
                if (!ce.isSkinElement)
                {
                    GenerateModel(null, character, ce);
                }
            }
        }

        // The configuration now belongs to the built object; the reset makes a second call return
        // null.
        currentCharacterBase = string.Empty;
        currentConfiguration = null;

        return character;
    }

    /// <summary>
    /// True for an empty base, or once the base name has any cache entry, including the null left
    /// by a failed load.
    /// </summary>
    private bool CurrentCharacterBaseDone
    {
        get
        {
            if (currentCharacterBase == null || currentCharacterBase == string.Empty)
            {
                return true;
            }

            if (characterBase.ContainsKey(currentCharacterBase))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// True when no animations are listed, otherwise only when every listed name has a cache entry.
    /// </summary>
    private bool CurrentCharacterAnimationDone
    {
        get
        {
            if (currentCharacterAnimation == null || currentCharacterAnimation.Count == 0)
            {
                return true;
            }

            foreach (string s in currentCharacterAnimation)
            {
                if (!characterAnimation.ContainsKey(s))
                {
                    return false;
                }
            }

            return true;
        }
    }

    //拷贝额外的装配信息,主要是为了生成人型武器防具时用
    public static void CopyCharacterElement(ref Dictionary<string, CharacterElement> configuration, Dictionary<string, CharacterElement> target)
    {
        // A null target leaves configuration untouched; otherwise it is emptied and refilled with
        // clones, so edits to it do not reach target.
        if (target == null)
        {
            return;
        }

        configuration.Clear();
        foreach (KeyValuePair<string, CharacterElement> kvp in target)
        {
            configuration.Add(kvp.Key, CharacterElement.Clone(kvp.Value));
        }
    }

    public static void ChangeCharacterElement(ComponentEngine.DomeUnitCore unit, GameObject parent, Dictionary<string, CharacterElement> currentConfiguration, string category = "all")
    {
        // Changes are not applied here: a ModifyElementsSync is queued behind other actors and
        // handled later by AssetManager's Update.
        if (parent == null)
        {
            return;
        }
        ModifyElementsSync mes = new ModifyElementsSync();
        mes.elements = currentConfiguration;
        mes.root = parent;
        mes.strCategory = category;
        mes.unit = unit;
        Control.assetManager.SetActorBornAsset(mes);
    }

    //使用类似DIY界面规则传入变换的部分
    public static void ModifyCharacterElement(ref Dictionary<string, CharacterElement> configuration, string material, Color rimColor, string _category = "")
    {
        // Derives slot, bundle name and attach bone from the material name. Without _category,
        // names containing "_cb_" or "_xy_" keep the whole name and bind to that bone. Other names
        // use the first three '_' parts, with the slot being the third part up to '-'. Example:
        // "m_01_wq-2_x" gives bundle "m_01_wq-2" and slot "wq". Names with fewer than three parts
        // leave configuration unchanged.
        string category = string.Empty;
        string assetName = string.Empty;
        string blindName = string.Empty;
        //判断是否特殊处理
        if (_category == string.Empty)
        {
            if (material.Contains("_cb_"))
            {
                category = "cb";
                assetName = material;
                blindName = "cb";
            }
            else if (material.Contains("_xy_"))
            {
                category = "xy";
                assetName = material;
                blindName = "xy";
            }
            else
            {
                if (material == string.Empty)
                {
                    return;
                }

                string[] strResults = material.Split(new char[] { '_' });
                if (strResults.Length < 3)
                {
                    return;
                }

                string head = string.Format("{0}_{1}", strResults[0], strResults[1]);
                string body = strResults[2];

                category = body.Split(new char[] { '-' })[0];
                assetName = head + "_" + body;
            }
        }
        else
        {
            // With an explicit category, "xy" and "cb" keep the full material as bundle name;
            // other categories trim it to three parts and get no attach bone.
            category = _category;
            assetName = material;
            if (category == "xy")
            {
                blindName = "xy";
            }
            else if (category == "cb")
            {
                blindName = "cb";
            }
            else
            {
                if (material == string.Empty)
                {
                    return;
                }

                string[] strResults = material.Split(new char[] { '_' });
                if (strResults.Length < 3)
                {
                    return;
                }

                string head = string.Format("{0}_{1}", strResults[0], strResults[1]);
                string body = strResults[2];

                assetName = head + "_" + body;
            }
        }

        CharacterElement c = new CharacterElement(category, material, assetName);
        c.strBlindName = blindName;
        c.rimColor = rimColor;
        // Alpha is forced to 0.3 whatever rimColor was passed.
        c.rimColor.a = 0.3f;

        // Replacing a slot records the old bundle name, so GenerateModel can remove the old part
        // under its bone.
        if (configuration.ContainsKey(category))
        {
            c.strOldAsset = configuration[category].strAssetBundleName;
            configuration[category] = c;
        }
        else
        {
            configuration.Add(category, c);
        }
    }
    
	/*使用配置信息调整model
	 * 主要是合并相同部位的数据,部分数据不好合并是为了暂保留以后的模型分离
	 * 目前的做法就是把所有的部位数据合并成一个,正常模型都是分部位的
	 * */
	public static void Generate(GameObject root, Dictionary<string, CharacterElement> configuration)
    {
        // A bare root (failed or empty base model) has no skinned mesh to merge the parts into.
        if (configuration == null || configuration.Count < 1 || root.GetComponent<SkinnedMeshRenderer>() == null)
        {
            return;
        }

        // Merges every loaded skinned part into the root's renderer. For each part it collects
        // materials, one CombineInstance per submesh, and bones matched by name from the root's
        // hierarchy. Non-skinned, flagged and failed parts are skipped. Example: parts with 2 and
        // 1 submeshes give 3 combine entries in part order, with materials added in that same
        // order.
        List<CombineInstance> ciList = new List<CombineInstance>();
        List<Material> lstMat = new List<Material>();
        List<Transform> lstBone = new List<Transform>();
        List<Transform> rootBones = new List<Transform>();

        // The candidate bones are the root and its descendants, excluding "cb" and "xy" subtrees.
        CollectBones(root.transform, ref rootBones);

        foreach (CharacterElement ce in configuration.Values)
        {
            if (ce.NotFoundAsset)
            {
                continue;
            }

            if (!ce.isSkinElement)
            {
                continue;
            }

            ElementAsset ea = characterElementAssets[ce.strAssetBundleName];
            if (ea.NotFountAsset)
            {
                continue;
            }

            SkinnedMeshRenderer smr = ea.GetSkinnedMeshRenderer(ce.strMaterialName);
            // Rim color goes only on materials whose shader name contains "rimlight", ignoring
            // case.
            for (int i = 0; i < smr.materials.Length; i++)
            {
                if (!smr.materials[i].shader.name.ToLower().Contains("rimlight"))
                {
                    continue;
                }
                smr.materials[i].SetColor("_RimColor", ce.rimColor);
            }

            lstMat.AddRange(smr.materials);

            for (int i = 0; i < smr.sharedMesh.subMeshCount; i++)
            {
                CombineInstance c = new CombineInstance();
                c.mesh = smr.sharedMesh;
                c.subMeshIndex = i;

                ciList.Add(c);
            }

            //add not enough bone
            List<string> boneNames = ea.GetBoneNames();
            // Each bone name takes the first hierarchy transform with the same name; names with no
            // match add nothing.
            foreach (string str in boneNames)
            {
                foreach (Transform t in rootBones)
                {
                    if (t.name != str)
                    {
                        continue;
                    }
                    lstBone.Add(t);
                    break;
                }
            }

            // The part's own renderer object is removed once its mesh and materials have been
            // gathered.
            GameObject.Destroy(smr.gameObject);
        }

        SkinnedMeshRenderer rootsmr = root.GetComponent<SkinnedMeshRenderer>();
        // A mesh merged by an earlier build is destroyed so each rebuild does not leak a mesh; the
        // first build's mesh is still the cached base model's own and stays.
        if (rootsmr.sharedMesh != null && rootsmr.sharedMesh.name == MergedMeshName)
        {
            GameObject.DestroyImmediate(rootsmr.sharedMesh, true);
        }
        // The merged mesh is a new Mesh, so the cached base model's mesh is not changed.
        rootsmr.sharedMesh = new Mesh();
        rootsmr.sharedMesh.name = MergedMeshName;
        // mergeSubMeshes false keeps one submesh per entry, matching the material order;
        // useMatrices false combines vertices without applying transforms.
        rootsmr.sharedMesh.CombineMeshes(ciList.ToArray(), false, false);
        rootsmr.bones = lstBone.ToArray();
        rootsmr.materials = lstMat.ToArray();
    }

    //合并部分结束后,使用该这个函数取得角色所有骨骼,用于模型变换
    private static void CollectBones(Transform tran, ref List<Transform> bones)
    {
        // Depth-first, adding each transform before its children, so the root comes first.
        // Example: root with children A, then B holding C, gives root, A, B, C.
        if (tran == null)
        {
            return;
        }

        if (bones == null)
        {
            bones = new List<Transform>();
        }

        bones.Add(tran);

        for (int i = 0; i < tran.childCount; i++)
        {
            Transform t = tran.GetChild(i);
            if (t.name.Equals("cb") || t.name.Equals("xy"))
            {
                continue;
            }

            CollectBones(t, ref bones);
        }
    }

    //生成非蒙皮模型,这部分不需要参与合并
    public static void GenerateModel(ComponentEngine.DomeUnitCore unit, GameObject root, CharacterElement element)
    {
        // Attaches a non-skinned part under the bone named by strBlindName. iControllMode records
        // the outcome: 0 nothing changed, -1 an old part was only removed, 1 a new part was
        // attached.
        if (root == null || element == null)
        {
            return;
        }

        if (element.isSkinElement)
        {
            return;
        }

        GameObject body = Utils.GetBodyBone(root, element.strBlindName);

        if (body == null)
        {
            return;
        }

        int iControllMode = 0;
        if (element.strOldAsset != null && element.strOldAsset != string.Empty)
        {
            //检测要删除的旧部件是否有(p_dz)部件
            for (int i = 0; i < body.transform.childCount; i++)
            {
                // The first child whose name contains the old bundle name is removed.
                if (body.transform.GetChild(i).name.Contains(element.strOldAsset))
                {
                    iControllMode = -1;
                    GameObject.Destroy(body.transform.GetChild(i).gameObject);
                    break;
                }
            }
        }

        GameObject go = null;
        // Flagged or uncached parts attach nothing, but an old part may already have been removed
        // above.
        if (!element.NotFoundAsset && characterElementAssets.ContainsKey(element.strAssetBundleName) && characterElementAssets[element.strAssetBundleName] != null)
        {
            ElementAsset ea = characterElementAssets[element.strAssetBundleName];
            if (ea.NotFountAsset)
            {
                return;
            }
            go = ea.GetElementModel();

            Utils.SetLayer(go, LayerMask.NameToLayer("UI"));

            if (go != null)
            {
                go.transform.parent = body.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                iControllMode = 1;
            }
        }

        if (element.strCategory == "cb")
        {
            if (unit != null)
            {
                // With a unit, its wing state gets the new part, which may be null; without one,
                // the root switches to "cbdj" when a part was attached, else "daiji1".
                unit.SetWingStatus(go);
            }
            else
            {
                Utils.PlayAniamtion(root, iControllMode == 1 ? "cbdj" : "daiji1");
            }
        }
    }
    #region ReleaseAssetMemory
    /// <summary>
    /// Stores the bundle's main asset under the base name. A failure stores null, which IsDone
    /// accepts and GetCurrCharacterObject turns into a bare object. EPersonal puts the name in
    /// AssetManager's personal list.
    /// </summary>
    private class CharacterBaseAssetRequest : IAssetEvent
    {
        private string strAssetName;

        public CharacterBaseAssetRequest(string assetName, string dir)
            : base(dir)
        {
            strAssetName = assetName;
            file_type = EAssetType.EPersonal;
        }
        public override bool OnAssetLoad(Asset asset)
        {
            characterBase.Add(strAssetName, asset.main_asset);
            return true;
        }
        public override void OnAssetLoadFailed(string error)
        {
            //失败时置为null，防止下次请求继续下载
            characterBase.Add(strAssetName, null);
        }
    }
    /// <summary>
    /// Loads every object in the bundle during the callback, before AssetManager unloads the
    /// bundle; a failure stores null so IsDone stops waiting.
    /// </summary>
    private class CharacterAnimationAssetRequest : IAssetEvent
    {
        private string strAssetName;

        public CharacterAnimationAssetRequest(string assetName, string dir)
            : base(dir)
        {
            strAssetName = assetName;
        }
        public override bool OnAssetLoad(Asset asset)
        {
            characterAnimation.Add(strAssetName, asset.assset_bundle.LoadAllAssets());
            return true;
        }

        public override void OnAssetLoadFailed(string error)
        {
            //失败时置为null，防止角色一直等待
            characterAnimation.Add(strAssetName, null);
        }
    }

    /// <summary>
    /// For skinned parts it reads the "rendererobject" GameObject, the "bonenames" list and every
    /// material in the bundle. Other parts keep the bundle's main asset. A failure caches an entry
    /// flagged NotFountAsset, so IsDone stops waiting and the generators skip it.
    /// </summary>
    private class CharacterElementAssetRequest : IAssetEvent
    {
        public bool isSkinElement;
        public string strAssetName;
        private Dictionary<string, CharacterElement> currConfiguration;
        public CharacterElementAssetRequest(string material, string bundleName, bool skinElement = true)
            : base(bundleName)
        {
            strAssetName = bundleName;
            isSkinElement = skinElement;
            file_type = EAssetType.EPersonal;
        }
        public override bool OnAssetLoad(Asset asset)
        {
            ElementAsset cea = new ElementAsset(isSkinElement);
            if (isSkinElement)
            {
                cea.rendererObject = asset.assset_bundle.LoadAsset("rendererobject", typeof(GameObject));

                StringHolder bones = asset.assset_bundle.LoadAsset("bonenames", typeof(StringHolder)) as StringHolder;
                cea.bonenames = bones.content;

                cea.materials = new Dictionary<string, Material>();
                Object[] os = asset.assset_bundle.LoadAllAssets();
                foreach (Object o in os)
                {
                    // Materials are keyed by name; the first one with a given name is kept.
                    if (o is Material && !cea.materials.ContainsKey(o.name))
                    {
                        cea.materials.Add(o.name, (Material)o);
                    }
                }
            }
            else
            {
                cea.rendererObject = asset.main_asset;
            }

            characterElementAssets.Add(strAssetName, cea);
            return true;
        }

        public override void OnAssetLoadFailed(string error)
        {
            ElementAsset cea = new ElementAsset(isSkinElement);
            cea.NotFountAsset = true;
            characterElementAssets.Add(strAssetName, cea);
        }
    }
    #endregion
}
