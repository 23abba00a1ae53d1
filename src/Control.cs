/*
 * Drives the game's startup and scene loading from one persistent MonoBehaviour, whose static
 * fields let other classes reach the managers and main GUI panels. Awake sets the status to
 * STATUS_INIT, and Update then steps a status machine: LoadStart builds the managers and panels, a
 * device check either halts progress or enters login, and the login step loads the saved record or
 * creates a new one in a coroutine that reads all static data. SetLoadingScene later queues a
 * scene by name. Update waits for static data and starts the asset-bundle load coroutine, and the
 * sceneLoaded callback then finishes camera and instance setup. DeviceCallback_GP handles
 * '#'-separated callback strings for ads, payments and exit.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Control : MonoBehaviour
{
    /// <summary>
    /// The manager references are assigned in LoadStart, so they stay null until the first Update
    /// runs; the save-on-pause and quit handlers test playerManager before using it for this
    /// reason.
    /// </summary>
    public static AssetManager assetManager;
    public static MySceneManager mySceneManager;
    public static ChapterManager chapterManager;
    public static MonsterManager monsterManager;
    public static PlayerManager playerManager;
    public static AudioManager audioManager;
    public static SkillManager skillManager;
    public static PropsManager propsManager;
    public static CameraAnimationManager cameraAnimationManager;
    public static GUIManager guiManager;
    public static InputManager inputManager;
    public static ShowFps fps;
    /// <summary>
    /// Assigned in the inspector and reparented under the UIManager object in LoadStart, so it must
    /// be set before the first Update.
    /// </summary>
    public GameObject eventSystem;
    public static EventTimerManager eventTimerManager;
    public static NetManager netManager;
    public static MyGuideManager myGuideManager;
    /// <summary>主场景</summary>
    public const string SCENE_MAINSCENE = "denglu";
    /// <summary>副本空场景</summary>
    public const string FUBEN_NULL = "fuben";

    public static GameObject guiManagerGameObject;
    public static MainGUI mainGUI;
    public static LoadingGUI loadingGUI;
    private static LoginGUI loginGUI;
    public static GetPropTipsGUI propTipsGUI;

    public static ErrorReporter errorReporter;

    // 游戏状态
    public static int gameStatus;
    /// <summary>
    /// Holds the status that was current when SetLoadingScene switched to STATUS_START_LOAD.
    /// </summary>
    public static int iLastGameStatus;

    public GameObject targetPos;

    /// <summary>
    /// Update has branches only for INIT, CHECK_COA, START_LOAD and an empty LOADING_DATA branch;
    /// STATUS_NOT_COA has no branch, so once it is set Update does no further status work.
    /// </summary>
    public static int STATUS_INIT = 10;
    public static int STATUS_CHECK_COA = 12;
    public static int STATUS_NOT_COA = 9999;
    public static int STATUS_LOGO = 20;
    public static int STATUS_LOGIN = 30;
    public static int STATUS_CREATE_CHAR = 40;
    public static int STATUS_START_LOAD = 50;
    public static int STATUS_LOADING_DATA = 60;
    public static int STATUS_GAMELOOP = 70;

    /// <summary>加载的是场景</summary>
    public static int LOADTYPE_SCENE = 1;
    /// <summary>加载的是主角</summary>
    public static int LOADTYPE_PLAYER = 2;
    /// <summary>加载的是普通角色</summary>
    public static int LOADTYPE_ACTOR = 3;
    public static int LOADTYPE_CREATE_ACTOR = 4;

    public static int iLoadType;

    /// <summary>
    /// Set in IntoLoginStatus from whether the record key exists in PlayerPrefs. It chooses between
    /// loading and creating a record, and it is passed to the player and chapter data loaders.
    /// </summary>
    public static bool isHadRecord = false;
    public static bool isHadExistFuben = false;

    /// <summary>
    /// Becomes true once a record coroutine has loaded the static data. It gates scene loading in
    /// Update, BeginGame and the SKU request after payment init. Only this class can set it and it
    /// is only ever set to true, so LoadAllStaticDataFromDat does its work at most once.
    /// </summary>
    private static bool hadAllStaticData = false;
    /// <summary>
    /// Set by BeginGame when a record exists. It makes SetLoadingScene show the loading panel and
    /// makes CreateRecord open the story panel.
    /// </summary>
    public static bool isHadBeginGame = false;

    /// <summary>
    /// These three flags are set only by DeviceCallback_GP, from the skudetail, init_pay and
    /// init_ad messages.
    /// </summary>
    public static bool hadGetSkuDetials;
    public static bool hadInitIapSDK;
    public static bool existAd;
    /// <summary>
    /// Computed in LoadAllStaticDataFromDat and passed to the guide data loader.
    /// </summary>
    public static bool sameDay;

    /// <summary>
    /// Name of the scene queued by SetLoadingScene. The load coroutine builds its path from it, and
    /// OnSceneWasLoaded ignores scene loads while it is null or empty.
    /// </summary>
    private string strSceneName = null;


    private static AsyncOperation async_operation;

    static bool isPause;
    /// <summary>暂停次数</summary>
    static int iPauseNumber;
    /// <summary>
    /// Progress value for the loading bar; in this class only LoadAllStaticDataFromDat changes it.
    /// </summary>
    float CURR_LOADING_BAR_VALUE;

    private Props showProps;
    private static Dictionary<string, int> cj;

    //------------主场景里初始信息
    public static float[] InitCameraInfo;
    /// <summary>
    /// The scene manager receives InitBornPos as the spawn point before the main scene is entered,
    /// and InitMusic becomes the login music once static data has loaded.
    /// </summary>
    public static Vector3 InitBornPos;
    public static string InitMusic;

    /// <summary>
    /// Derived from the pause counter; only the Pause setter changes it.
    /// </summary>
    public static bool IsPause
    {
        get 
        { 
            return isPause; 
        }
    }

    /// <summary>
    /// Works as a counter: any value above 0 means paused, and negative values are clamped. For
    /// example, with the count at 0, setting Pause = Pause - 1 stores 0 and leaves IsPause false;
    /// two increments followed by one decrement leave 1 and IsPause true.
    /// </summary>
    public static int Pause
    {
        get
        {
            return iPauseNumber;
        }

        set
        {
            iPauseNumber = value;
            if (iPauseNumber < 0)
            {
                iPauseNumber = 0;
            }
            if (iPauseNumber > 0)
            {
                isPause = true;
            }
            else
            {
                isPause = false;
            }
        }
    }

    /// <summary>
    /// Only sets globals. DontDestroyOnLoad keeps this object, and every manager later added to it,
    /// across scene changes. A sleep timeout of -1 keeps the screen awake, and vSyncCount 0 lets
    /// the 30 fps target take effect. OnSceneWasLoaded is registered here, so it fires for every
    /// scene load, including loads this class did not start.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this);
        Application.runInBackground = true;
        Screen.sleepTimeout = -1;
        Application.targetFrameRate = 30;
        Shader.WarmupAllShaders();
        QualitySettings.vSyncCount = 0;
        gameStatus = STATUS_INIT;
        SceneManager.sceneLoaded += OnSceneWasLoaded;
    }

    /// <summary>
    /// Called by Update while the status is STATUS_INIT. The order matters: config and screen
    /// scales are set up before the GUI and before InitComponentEngine, which copies the scale
    /// values and reads audioManager.soundVolume.
    /// </summary>
    private void LoadStart()
    {
        Resource.ReadConfig();
        Resource.CheckDir();

        Statistics.OnStart();
        Statistics.SetAccount(Statistics.GetDeviceID(), "tldg_gp", "quabevel");

        // All three scale setups use a 720 by 1280 reference layout.
        Utils.InitScreenScale(720, 1280);
        Utils.InitImageScale();
        Utils.InitFightGUIScale(720,1280);

        Config.InitSystem();


        if (Config.isDebugLog)
        {
            gameObject.AddComponent<UnityGuiConsole>();
        }

        netManager = new NetManager();

        // UIManager is the root GameObject for the GUI manager, the FPS display and every panel
        // created below.
        guiManagerGameObject = new GameObject("UIManager");
        eventSystem.transform.SetParent(guiManagerGameObject.transform);
        guiManager = guiManagerGameObject.AddComponent<GUIManager>();
        mySceneManager = gameObject.AddComponent<MySceneManager>();
        inputManager = gameObject.AddComponent<InputManager>();
        audioManager = gameObject.AddComponent<AudioManager>();
        assetManager = gameObject.AddComponent<AssetManager>();
        mySceneManager.SetControlObject(this);

        chapterManager = new ChapterManager();
        eventTimerManager = gameObject.AddComponent<EventTimerManager>();
        fps = guiManagerGameObject.AddComponent<ShowFps>();
        fps.IsShowFPS = true;
        cameraAnimationManager = gameObject.AddComponent<CameraAnimationManager>();

        playerManager = new PlayerManager();
        monsterManager = new MonsterManager();
        skillManager = new SkillManager();
        propsManager = new PropsManager();
        errorReporter = new ErrorReporter();
        myGuideManager = new MyGuideManager();

        CommonTexture.Load(true);

        // Moved on partway through this method, so the next frame runs the device check instead of
        // LoadStart. If a later step throws, LoadStart is still not called again.
        gameStatus = STATUS_CHECK_COA;
        //-----------------------------------初始化界面
        mainGUI = new MainGUI();
        GameObject mainView = Resource.LoadLayout("MainGUI");
        mainView.transform.SetParent(guiManagerGameObject.transform);
        mainGUI.GameObject = mainView;
        mainGUI.Canvas.sortingOrder = -2;
        mainGUI.Init();
        loadingGUI = new LoadingGUI();
        GameObject loadingView = Resource.LoadLayout("LoadingGUI");
        loadingView.transform.SetParent(guiManagerGameObject.transform);
        loadingGUI.GameObject = loadingView;
        loadingGUI.Canvas.sortingOrder = 4;
        loadingGUI.Init();
        loadingGUI.Close();
        loginGUI = new LoginGUI(false);
        GameObject loginView = Resource.LoadLayout("LoginGUI");
        loginView.transform.SetParent(guiManagerGameObject.transform);
        loginGUI.GameObject = loginView;
        loginGUI.Canvas.sortingOrder = -1;
        loginGUI.Init();
        loginGUI.Open();

        propTipsGUI = new GetPropTipsGUI();
        GameObject gainView = Resource.LoadLayout("GainGUI");
        gainView.transform.SetParent(guiManagerGameObject.transform);
        propTipsGUI.GameObject = gainView;
        propTipsGUI.Canvas.sortingOrder = 3;
        propTipsGUI.Init();
        propTipsGUI.Open();

        InitComponentEngine();
    }
    /// <summary>
    /// Per-frame driver. It forces a garbage collection every 30th frame, which is about once a
    /// second at the 30 fps target. It then runs at most one status step, because the branches form
    /// an else-if chain, and after that handles the Android back key, any pending interstitial
    /// request and the network manager.
    /// </summary>
    void Update()
    {
        if (Time.frameCount % 30 == 0)
        {
            System.GC.Collect();
        }

        if (gameStatus == STATUS_INIT)
        {
            LoadStart();
        }
        else if (gameStatus == STATUS_CHECK_COA)
        {
            // Only a return value of 1 leads to login. Any other value parks the status at
            // STATUS_NOT_COA.
            int result = DeviceInterface.ReCrack();
            if (result != 1)
            {
                gameStatus = STATUS_NOT_COA;
            }
            else
            {  
                IntoLoginStatus();
            }
        }
        else if (gameStatus == STATUS_START_LOAD)
        {
            // Waits frame after frame until a record coroutine has loaded all static data. It then
            // moves to STATUS_LOADING_DATA, so the load coroutine is started only once per queued
            // scene.
            if (!hadAllStaticData)
            {
                return;
            }

            LoadNullScene(strSceneName);
            gameStatus = STATUS_LOADING_DATA;
        }
        else if (gameStatus == STATUS_LOADING_DATA)
        {
        }

        // On Android the back key saves player data before asking the platform layer to exit.
        if ((Application.platform == RuntimePlatform.Android)
             && Input.GetKeyDown(KeyCode.Escape))
        {
            if (playerManager != null)
            {
                playerManager.SaveAllPlayerData();
            }

            GpDeviceInterface.GoogleExitGame();
        }
        // AdGUI raises this flag to request an interstitial. It is cleared right after the
        // request, so each raise of the flag asks for one ad.
        if(AdGUI.toShowInsterInterstital)
        {
            GpDeviceInterface.PlayInterstital((int)GUIType.AD, 0);
            AdGUI.toShowInsterInterstital = false;
        }
        // On the first frame LoadStart runs earlier in this same Update and creates netManager, so
        // it is set by the time this line runs.
        netManager.Update();
    }

    /// <summary>
    /// 初始化组件引擎必须的字段和符座
    /// </summary>
    private void InitComponentEngine()
    {
        // Hands ComponentEngine the fonts, settings, delegates and directory paths it uses from
        // the game. The values are read from Config, Utils, Resource and audioManager at the
        // moment of the call, so it must run after those are set up, as it does at the end of
        // LoadStart.
        ComponentEngine.ComponentConfig.commonFont = CommonFont.commonFont;
        ComponentEngine.ComponentConfig.MasterNameSize = CommonFont.Size16;
        ComponentEngine.ComponentConfig.OtherPlayerNameSize = CommonFont.Size18;
        ComponentEngine.ComponentConfig.LocalPlayerNameSize = CommonFont.Size20;
        ComponentEngine.ComponentConfig.CampNameSize = CommonFont.Size18;
        ComponentEngine.ComponentConfig.MsgBubbleSize = CommonFont.Size24;
        ComponentEngine.ComponentConfig.MyTextViewSize = CommonFont.Size28;
        // is supportShadow
        ComponentEngine.ComponentConfig.isSupportShadow = Config.isCastShadow;
        ComponentEngine.ComponentConfig.language = Config.language;
        //---------------sound volume ---------------------
        ComponentEngine.ComponentConfig.fSoundVolume = audioManager.soundVolume;
        //----------GUI function DrawScaleTexture-------------------
        ComponentEngine.ComponentGraphics.DrawScaleTexture = new ComponentEngine.DrawScaleTexture(Graphics.DrawScaleTexture);
        //---------------resource manager -------------
        ComponentEngine.ComponentConfig.EXTERNAL_RES = Config.EXTERNAL_RES;
        ComponentEngine.ComponentResource.GetResourceName = new ComponentEngine.ResourceName(Resource.GetResourceName);
        ComponentEngine.ComponentResource.GetIcon = new ComponentEngine.GetIcon(Resource.GetIcon);
        ComponentEngine.ComponentResource.FreeIcon = new ComponentEngine.FreeIcon(Resource.FreeIcon);
        ComponentEngine.ComponentResource.LoadUI = new ComponentEngine.LoadUI(Resource.LoadUI);
        ComponentEngine.ComponentResource.GetPrefab = new ComponentEngine.GetPrefab(Resource.GetPrefab);
        ComponentEngine.ComponentResource.R_DIR = Resource.R_DIR;
        ComponentEngine.ComponentResource.S_DIR = Resource.S_DIR;
        ComponentEngine.ComponentResource.I_DIR = Resource.I_DIR;
        ComponentEngine.ComponentResource.AI_DIR = Resource.AI_DIR;
        ComponentEngine.ComponentResource.SKILL_DIR = Resource.SKILL_DIR;
        ComponentEngine.ComponentResource.IMAGE_DIR = Resource.IMAGE_DIR;
        ComponentEngine.ComponentResource.AUDIO_DIR = Resource.AUDIO_DIR;
        ComponentEngine.ComponentResource.DAT_DIR = Resource.DAT_DIR;
        ComponentEngine.ComponentResource.ACTOR_DIR = Resource.ACTOR_DIR;
        ComponentEngine.ComponentResource.SCENE_DIR = Resource.SCENE_DIR;
        ComponentEngine.ComponentResource.EFFECT_DIR = Resource.EFFECT_DIR;
        ComponentEngine.ComponentResource.GUIDE_DIR = Resource.GUIDE_DIR;
        //-------------其它辅助函数-----------------------
        ComponentEngine.ComponentUtils.LoadAsset = new ComponentEngine.LoadAsset(AssetManager.Instance.LoadAsset);
        ComponentEngine.ComponentUtils.UnLoadAsset = new ComponentEngine.UnLoadAsset(AssetManager.Instance.UnLoadAsset);
        ComponentEngine.ComponentUtils.imageScaleX = Utils.imageScaleX;
        ComponentEngine.ComponentUtils.imageScaleY = Utils.imageScaleY;
        ComponentEngine.ComponentUtils.gui_scale = new Vector2(Utils.scaleX, Utils.scaleY);
        ComponentEngine.ComponentUtils.GetStringRect = new ComponentEngine.GetStringRect(Utils.GetStringRect);
        ComponentEngine.ComponentUtils.GetRect = new ComponentEngine.GetRect(Utils.GetRect);
        ComponentEngine.ComponentUtils.ZoomGameObject = new ComponentEngine.ZoomGameObject(Utils.ZoomGameObject);
        ComponentEngine.ComponentUtils.GetTerrainPos = new ComponentEngine.GetTerrainPos(Utils.GetTerrainPos);
        ComponentEngine.ComponentUtils.GetWorldToScreenPoint = new ComponentEngine.GetWorldToScreenPoint(Utils.GetWorldToScreenPoint);
        ComponentEngine.ComponentUtils.FindGameObjectInChilds = new ComponentEngine.FindGameObjectInChilds(Utils.FindGameObjectInChilds);
        ComponentEngine.ComponentUtils.GetBodyBone = new ComponentEngine.GetBodyBone(Utils.GetBodyBone);
        ComponentEngine.ComponentUtils.EnumNode = new ComponentEngine.EnumNode(Utils.EnumNode);
        ComponentEngine.ComponentUtils.TweenExpoEaseOut = new ComponentEngine.TweenExpoEaseOut(Utils.TweenExpoEaseOut);
        ComponentEngine.ComponentUtils.GetCombatPromptColor = new ComponentEngine.GetCombatPromptColor(Utils.GetCombatPromptColor);
        ComponentEngine.ComponentConfig.MsgBubbleBgTex = FadeInOut.fadeOutTexture;
        //---------------debuger-------------
        ComponentEngine.ComponentDebuger.Log = new ComponentEngine.Log(Debuger.Log);
        ComponentEngine.ComponentDebuger.LogError = new ComponentEngine.LogError(Debuger.LogError);
        ComponentEngine.ComponentDebuger.LogWarning = new ComponentEngine.LogWarning(Debuger.LogWarning);
    }
    void OnGUI()
    {      
    }

    /// <summary>
    /// Entered from Update once the device check passes. STATUS_LOGIN is set first so the check
    /// branch does not run again on the next frame. The presence of the PlayerPrefs record key
    /// picks the path. Without it, a record is created. With it, the banner is shown,
    /// SaveData(false) is sent to the platform layer and the record is loaded. Both paths run as
    /// coroutines on this object.
    /// </summary>
    public void IntoLoginStatus()
    {
        gameStatus = STATUS_LOGIN;
        // 设置资源路径
        assetManager.SetAssetDir();

        isHadRecord = PlayerPrefs.HasKey(RecordId.IS_EXIST_RECORD);

        if (!isHadRecord)
        {
            StartCoroutine(CreateRecord());
        }
        else
        {
            GpDeviceInterface.GoogleShowBanner((int)GUIType.MAIN_UI, (int)GUIManager.GUILevel.MAX);
            GpDeviceInterface.SaveData(false);
            StartCoroutine(LoadRecord());
        }
    }

    /// <summary>
    /// Applies the main scene's camera settings from InitCameraInfo, which must hold at least four
    /// values: index 0 and 1 are the X and Y angles, index 2 is the camera height and index 3 is
    /// the distance. Its only caller runs GetCamera first.
    /// </summary>
    void InitMainSceneData()
    {
        mySceneManager.mainCameraScript.SetAngleX(InitCameraInfo[0]);
        mySceneManager.mainCameraScript.SetAngleY(InitCameraInfo[1]);
        mySceneManager.mainCameraScript.SetDist(InitCameraInfo[3]);
        mySceneManager.mainCameraScript.SetCameraHeight(InitCameraInfo[2]);
    }

    /// <summary>
    /// Path for an existing record. It yields one frame, then loads static data, the saved record,
    /// player data and the ad record. It raises hadAllStaticData before preparing the scene core
    /// and entering the main scene at InitBornPos.
    /// </summary>
    IEnumerator LoadRecord()
    {
        yield return 0;
        LoadAllStaticDataFromDat();

        playerManager.LoadRecordData();
        playerManager.InitPlayersData();
        AdGUI.LoadRecord();
        hadAllStaticData = true;
        mySceneManager.InitSceneCore();
        mySceneManager.BornPos = InitBornPos;
        mySceneManager.LoginScene(SCENE_MAINSCENE);
    }

    /// <summary>
    /// Path for a new player. After one frame it loads static data, creates the record and prepares
    /// the scene core. The story panel opens here only if isHadBeginGame is already set.
    /// hadAllStaticData is raised last, after LoginScene, so until then BeginGame returns early and
    /// Update keeps waiting in STATUS_START_LOAD.
    /// </summary>
    IEnumerator CreateRecord()
    {
        yield return null;
        LoadAllStaticDataFromDat();

        playerManager.CreateRecord();

        mySceneManager.InitSceneCore();
        if (isHadBeginGame)
        {
            EnterStoryShow();
        }
        mySceneManager.BornPos = InitBornPos;
        mySceneManager.LoginScene(SCENE_MAINSCENE);
        hadAllStaticData = true;
    }

    /// <summary>
    /// Used by BeginGame when no record exists, and by CreateRecord.
    /// </summary>
    static void EnterStoryShow()
    {
        StoryGUI storyGUI = new StoryGUI();
        guiManager.OpenGUI(storyGUI);
    }

    /// <summary>
    /// Loads every data table once; on later calls the hadAllStaticData guard returns at once. It
    /// first works out sameDay by comparing the stored last-exit time with the current local date
    /// field by field, so only year, month and day count and the time of day is ignored. Resource
    /// names load before the manager tables that follow.
    /// </summary>
    void LoadAllStaticDataFromDat()
    {
        if (hadAllStaticData)
        {
            return;
        }

        sameDay = false;
        if (isHadRecord && PlayerPrefs.HasKey(RecordId.LAST_EXIT_TIME))
        {
            string lastExitTime = PlayerPrefs.GetString(RecordId.LAST_EXIT_TIME);
            if (lastExitTime != null && lastExitTime != string.Empty)
            {
                // DateTime.Parse throws on text it cannot read as a date; the exception would end
                // the calling coroutine before any table loads.
                System.DateTime lastTime = System.DateTime.Parse(lastExitTime);
                System.DateTime now = System.DateTime.Now;
                sameDay = now.Year == lastTime.Year && now.Month == lastTime.Month && now.Day == lastTime.Day;
            }
        }

        Resource.LoadAllResNameFromDat();

        chapterManager.LoadSetupInfo();
        // Five steps each add 20, taking the bar value from 0 to 100.
        CURR_LOADING_BAR_VALUE += 20;
        propsManager.LoadBasePropsFromDat();
        CURR_LOADING_BAR_VALUE += 20;
        monsterManager.LoadAllMonsterFromDat();
        CURR_LOADING_BAR_VALUE += 20;
        playerManager.LoadPlayerData(isHadRecord);
        CURR_LOADING_BAR_VALUE += 20;
        skillManager.LoadSkillInfosFromDat();
        CURR_LOADING_BAR_VALUE += 20;
        StoreManager.LoadAllStoreDataFromDat();
        myGuideManager.LoadGuideDataFromDat(sameDay);    
        NpcWaresManager.LoadAllStoreDataFromDat();
        chapterManager.LoadAllChapterFromDat(isHadRecord);
        mySceneManager.LoadAllSceneLayoutFromDat();
        CommonSound.UI_LOGIN_MUSIC = InitMusic;
    }

    /// <summary>
    /// Closes statistics before the application quits; the exit callback uses it.
    /// </summary>
    public static void QuitGame()
    {
        Statistics.OnEnd();
        Application.Quit();
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    public static void BeginGame()
    {
        // The login panel is closed and destroyed first, even when static data is not ready yet;
        // in that case nothing more happens. With a record, the game is marked as begun, the scene
        // load is finished and the loading panel may open. Without a record, the story panel
        // opens.
        loginGUI.Close();
        // Destroy takes effect at the end of the frame, so the panel is detached first to remove
        // it from UIManager at once.
        loginGUI.GameObject.transform.SetParent(null);
        Destroy(loginGUI.GameObject);

        if (!hadAllStaticData)
        {
            return;
        }

        if (isHadRecord)
        {
            isHadBeginGame = true;
            if (hadAllStaticData)
            {
                mySceneManager.FinishSceneLoad();
            }
            CheckLoadingGUI();
        }
        else
        {
            EnterStoryShow();
        }
    }

    /// <summary>
    /// 检查是否要显示LoadingGUI
    /// </summary>
    public static void CheckLoadingGUI()
    {
        // Opens the loading panel unless the status is already STATUS_GAMELOOP.
        if (gameStatus != STATUS_GAMELOOP)
        {
            loadingGUI.Open();
        }
    }

    /// <summary>
    /// Queues a scene load by name. It saves the current status in iLastGameStatus and switches to
    /// STATUS_START_LOAD, which Update turns into the actual load once static data is present. The
    /// loading panel and the scene manager's loading flag are set only after the game has begun.
    /// FinishLoadBaseScene stays false until OnExtraSceneWasLoaded sets it.
    /// </summary>
    public void SetLoadingScene(string name)
    {
        iLoadType = LOADTYPE_SCENE;
        iLastGameStatus = gameStatus;
        strSceneName = name;
        gameStatus = STATUS_START_LOAD;
        if (isHadBeginGame)
        {
            loadingGUI.Open();
        }
        if (isHadBeginGame)
        {
            mySceneManager.SetLoadingScene(true);
        }
        mySceneManager.FinishLoadBaseScene = false;
    }

    /// <summary>
    /// Starts the load coroutine, which reads the scene name from strSceneName.
    /// </summary>
    void LoadNullScene(string name)
    {
        StartCoroutine(LoadSceneFromWWW());
    }

    /// <summary>
    /// Runs for every loaded scene and does nothing until SetLoadingScene has set a scene name.
    /// Otherwise the common post-load setup runs. For the empty instance scene FUBEN_NULL, the
    /// level layout is then added: the current chapter's layer, or a saved continuation when
    /// toContinueDetails is set, followed by the common skill visuals.
    /// </summary>
    private void OnSceneWasLoaded(Scene scene, LoadSceneMode mode)
    {
        Debuger.Log("OnSceneWasLoaded  " + scene.name);
        if (strSceneName == null || strSceneName == string.Empty)
        {
            return;
        }
        OnExtraSceneWasLoaded();
        if (strSceneName.Equals(FUBEN_NULL))//副本空场景加载
        {
            if (mySceneManager.toContinueDetails == null)
            {
                mySceneManager.LoadSceneLayout(ChapterManager.currChapter.CurrLayerDetails);
            }
            else
            {
                mySceneManager.LoadContinueScene();
            }
            skillManager.LoadCommonVisual();
            return;
        }
    }

    /// <summary>
    /// Loads the queued scene's asset bundle, then the scene itself by name. With EXTERNAL_RES the
    /// bundle is read from a file URL under SCENE_DIR; otherwise its bytes come from a TextAsset
    /// under Resources and are loaded from memory. The scene loads only if the bundle did.
    /// Afterwards the bundle is unloaded with false, which frees the bundle and keeps the objects
    /// already loaded from it. On failure an error is logged and no scene loads for this request.
    /// </summary>
    IEnumerator LoadSceneFromWWW()
    {
        if (Config.EXTERNAL_RES)
        {
            string url = "file://" + Resource.SCENE_DIR + strSceneName;
            WWW www = new WWW(url);
            yield return www;
            if (www.error == null)
            {
                AssetBundle ab = www.assetBundle;
                if (ab == null)
                {
                    Debug.LogError("场景加载出错 : " + strSceneName);
                }
                else
                {
                    async_operation = SceneManager.LoadSceneAsync(strSceneName);
                    yield return async_operation;

                    if (ab != null)
                    {
                        ab.Unload(false);
                    }
                }
            }
            else
            {
                Debug.LogError(www.error);
            }
            url = null;
            // Releases the download data once the bundle has been used or has failed.
            www.Dispose();
            www = null;
        }
        else
        {
            string url = Resource.SCENE_DIR + strSceneName;
            TextAsset data = Resources.Load(url, typeof(TextAsset)) as TextAsset;
            if (data != null)
            {
                AssetBundleCreateRequest abRequest = AssetBundle.LoadFromMemoryAsync(data.bytes);
                yield return abRequest;

                // The TextAsset is released once its bytes have been turned into a bundle, because
                // only the bundle is needed from here on.
                Resources.UnloadAsset(data);
                data = null;
                AssetBundle ab = abRequest.assetBundle;
                if (ab != null)
                {
                    async_operation = SceneManager.LoadSceneAsync(strSceneName);
                    yield return async_operation;
                    if (ab != null)
                    {
                        ab.Unload(false);
                    }
                }
                else
                {
                    Debug.LogError("场景加载出错 : " + strSceneName);
                }
            }
            data = null;
        }
    }


    /// <summary>
    /// Runs for each named scene load, before the FUBEN_NULL handling. It fetches the new camera,
    /// clears the loading flag and marks the base scene as loaded. The main-scene camera settings
    /// are applied only when the player is not in an instance.
    /// </summary>
    private void OnExtraSceneWasLoaded()
    {
        mySceneManager.GetCamera();
        mySceneManager.SetLoadingScene(false);
        mySceneManager.FinishLoadBaseScene = true;
        if (!PlayerManager.IsInFuben)
        {
            InitMainSceneData();
        }
    }

    /// <summary>
    /// Unity calls this both when the app pauses and when it resumes, so player data is saved on
    /// both changes. The null check covers a pause that happens before LoadStart has created the
    /// manager.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (playerManager != null)
        {
            playerManager.SaveAllPlayerData();
        }

        Debug.LogError(" -------OnApplicationPause----------");     
    }

    /// <summary>
    /// Saves on quit, with the same null check.
    /// </summary>
    void OnApplicationQuit()
    {
        if (playerManager != null)
        {
            playerManager.SaveAllPlayerData();
        }

    }


    /// <summary>
    /// Receives callback strings of the form type#code#detail, for example pay#0# followed by a
    /// product id. Only strings that split into exactly three fields are handled. Several types
    /// read the code with int.Parse, so a code that is not a number throws and the rest of the
    /// message is dropped.
    /// </summary>
    public void DeviceCallback_GP(string info)
    {
        Debuger.Log("DeviceCallback_Google=" + info);
        //         "init_ad#0#成功"
        //         "init_pay#0#"
        //         "init_pay#-1#失败的原因"
        // "pay#0#"+getProductId
        // "pay#-1#失败的原因"
        // "pay#-2#其它错误信息"
        // "pay#-3#其它错误信息"
        // log#value
        // "skudetail#0#"+getProductId +","+getPrice
        string[] val = info.Split('#');
        if (val != null && val.Length == 3)
        {
            switch (val[0])
            {
                // Code 0 marks ads as available; code -1 only logs the reason.
                case "init_ad":
                    switch (int.Parse(val[1]))
                    {
                        case 0:
                            existAd = true;
                            break;
                        case -1:
                            Debuger.Log(
                                string.Format("init_ad : {0}", val[2]));
                            break;
                    }
                    break;
                case "init_pay":
                    // The code is compared as text. On success, if static data is already loaded,
                    // the SKU details are requested right away; any other code shows an error tip.
                    if (val[1] == "0")
                    {
                        Debuger.Log(
                            string.Format("init_pay : {0}", val[2]));
                        hadInitIapSDK = true;
                        if (hadAllStaticData)
                        {
                            GpDeviceInterface.GetSkuDetails();
                        }
                    }
                    else
                    {
                        guiManager.OpenGUI(new TipsInfoGUI(-1, S._("支付系统初始化失败,将无法购买商品!请确保网络正常后重试!")));
                    }
                    break;
                case "pay":
                    // A purchase message with an empty detail field is dropped before any result
                    // is shown.
                    if (val[2] == string.Empty)
                    {
                        break;
                    }
                    switch (int.Parse(val[1]))
                    {
                        case 0:
                            // On success the purchase is credited through StoreManager and the
                            // player data is saved at once.
                            StoreManager.FinishGoogleBuy(val[2]);
                            playerManager.SaveAllPlayerData();
                            guiManager.OpenGUI(new TipsInfoGUI(-1, S._("购买成功！")));
                            break;
                        case -1:
                            guiManager.OpenGUI(new TipsInfoGUI(-1, S._("购买失败！")));
                            break;
                        case -2:
                            guiManager.OpenGUI(new TipsInfoGUI(-1, S._("购买取消了！")));
                            break;
                        case -3:
                            guiManager.OpenGUI(new TipsInfoGUI(-1, S._("其它错误！请稍后重试!")));
                            break;
                        default:
                            break;
                    }
                    // For every code, including unlisted ones, the pending payment query for this
                    // product id is removed.
                    StoreManager.DelQueryPayment(val[2], false);
                    break;
                case "log":
                    Debuger.Log(val[2]);
                    break;
                case "exit":
                    // Code 0 quits at once; any other code asks the player to confirm first.
                    if (val[1] == "0")
                    {
                        QuitGame();
                    }
                    else
                    {
                        guiManager.OpenGUI(new QuestionGUI(S._("确定离开游戏?"), new ExistGameQuestion()));
                    }
                    break;
                case "playVideoAD":
                    switch (int.Parse(val[1]))
                    {
                        // Code 1 gives a reward that depends on which GUI started the video: the
                        // player property panel revives the player, and the flop panel grants the
                        // AdAwardDiamond items. The other codes, 0, 3 for cancel and 4 for skip,
                        // give nothing.
                        case 1:
                            switch (GpDeviceInterface.playVideoAdGUI)
                            {
                                case (int)GUIType.PLAYER_PROPERTY:
                            playerManager.HandleRelivePlayer();
                            break;
                                case (int)GUIType.FLOP_GUI:
                                    // AdAwardDiamond is a '|'-separated list of kind,count pairs,
                                    // where -1 marks an empty slot. For example, "1,50|-1|3,2"
                                    // yields two tips: kind 1 with count 50 and kind 3 with count
                                    // 2.
                                    if (MainGUI.AdAwardDiamond == null || MainGUI.AdAwardDiamond == "-1" || MainGUI.AdAwardDiamond == string.Empty)
                                    {
                                        break;
                                    }
                                    string[] items = MainGUI.AdAwardDiamond.Split('|');
                                    if (items == null || items.Length < 1)
                                    {
                                        break;
                                    }
                                    string[] fields = null;
                                    List<UIPropTipsItem.PropTip> gainTips = new List<UIPropTipsItem.PropTip>();
                                    for (int i = 0; i < items.Length; i++)
                                    {
                                        if (items[i] == "-1")
                                        {
                                            continue;
                                        }
                                        fields = items[i].Split(',');
                                        // A malformed entry, such as one with a missing count or
                                        // text that is not a number, throws inside the try and is
                                        // skipped; the remaining entries are still granted.
                                        try
                                        {
                                            int kind = int.Parse(fields[0]);
                                            int count = int.Parse(fields[1]);
                                            Props props = PropsManager.CreateProps(kind, count, false);
                                            // The diamond kind goes straight to the record's
                                            // diamond total; every other kind is handled as a
                                            // prop.
                                            if (kind == (int)EComsumeType.EDiamond)
                                            {
                                                PlayerManager.currRecord.ModifyDiamond(count, S._("视频广告"));
                                            }
                                            else
                                            {
                                                PropsManager.HandleGetProps(props, true, S._("视频广告"));
                                            }
                                            gainTips.Add(new UIPropTipsItem.PropTip(props));
                                        }
                                        catch (System.Exception)
                                        {
                                            
                                        }
                                    }
                                    // The gain panel is shown only if at least one entry was
                                    // granted.
                                    if (gainTips.Count > 0)
                                    {
                                        guiManager.OpenGUI(new GainPropsGUI(gainTips));
                                        gainTips.Clear();
                                    }
                            break;
                            }
                            break;
                        case 0:
                            break;
                        case 3://取消
                            break;
                        case 4://跳过
                            break;
                    }
                    break;
                case "playInterstitial":
                    switch (int.Parse(val[1]))
                    {
                        case 1:
                            // When an interstitial finishes and it was started from the AD GUI,
                            // the open AdGUI panel sets its award info. If that panel is no longer
                            // open, nothing happens.
                            switch (GpDeviceInterface.playInterstitalGUI)
                            {
                                case (int)GUIType.AD:
                                    AdGUI adGUI = guiManager.FindGUI((int)GUIType.AD) as AdGUI;
                                    if (adGUI != null)
                                    {
                                        adGUI.SetAwardInfo();
                                    }
                                    break;
                            }
                            break;
                        case 0:
                            break;
                        case 3://取消
                            break;
                        case 4://跳过
                            break;
                    }
                    break;
                case "skudetail":
                    // Code 0 carries productId,price in the detail field, and the price is stored
                    // for display. hadGetSkuDetials is set even when the detail field has fewer
                    // than two parts.
                    int detailTag = int.Parse(val[1]);
                    if (detailTag == 0)
                    {
                        hadGetSkuDetials = true;
                        string[] details = val[2].Split(',');
                        if (details == null || details.Length < 2)
                        {
                            break;
                        }
                        StoreManager.SetStoreShowPrice(details[0], details[1]);
                    }
                    else
                    {
                        Debuger.Log(string.Format("getSkudetail : {0}", val[2]));
                    }
                    break;
            }
        }
        else
        {

        }
    }
}
