/*
 * Runs one playable scene, either a fuben level or the town reached through BackToTown. A layout
 * is chosen in one of three ways: resumed from saved data, fetched by id from the special layouts,
 * or drawn at random from a pool read out of ti_scene_layout.dat. The chosen layout is built under
 * a fresh parent object and the camera is set up for it. FinishSceneLoad then switches the game
 * into its main loop, but only once assets, layout and game start are all ready. While the scene
 * is loaded, the Unity callbacks pass input and ticks to the static DomeSceneCore, and FixedUpdate
 * advances it in fixed 0.1 second steps. Unit deaths, special-element actions and the resume save
 * all share unit_list, while LoginScene and FreeScene tear a scene down before the next one loads.
 */
using UnityEngine;
using System.Collections.Generic;
using ComponentEngine;
using System;

public class MySceneManager : MonoBehaviour
{
    public const float VIEW_DIS = 20f;
    /// <summary>
    /// Text handed to Resource.curLoadingTips by LoginScene each time a scene starts loading.
    /// </summary>
    public static string DEFAULT_TIPS = S._("当你感觉吃力的时候强化装备是一个不错的选择。");
    /// <summary>
    /// 怪物显示距离
    /// </summary>
    public static float MonsterHideDistance = 25f;
    
    /// <summary>
    /// boss显示距离
    /// </summary>
    public static float BOSSHideDistance = 20f;
    private const int SUMMON_MONSTER_DELAY = 0;
    /// <summary>
    /// Static, so other classes reach the running core without a manager reference; InitSceneCore
    /// replaces it on every LoginScene.
    /// </summary>
    public static DomeSceneCore sceneCore;
    
    private SceneData currSceneData;
    /// <summary>
    /// Accumulates frame time in FixedUpdate until it exceeds one 0.1 second core tick.
    /// </summary>
    private float fix_duratin = 0;
   
    private int iCurrReliveTime;
    public GameObject cameraGameObject;

    public Camera mainCamera;

    public CameraFollow mainCameraScript;



    public static bool isTouchGUIButton = false;

    /// <summary>
    /// Exposed through FinishLoadBaseScene; it is only read and written through that property.
    /// </summary>
    private bool hadFinishLoadBaseScene = false;

    /// <summary>
    /// Set only in FinishSceneLoad and cleared by FreeScene and LoginScene; Update does nothing
    /// while it is false.
    /// </summary>
    private bool hadFinishLoadScene = false;

    private Control myControl;

    FadeInOut fadeInout;

    /// <summary>
    /// One of the gates in FinishSceneLoad; the layout loaders set it after building, and FreeScene
    /// clears it.
    /// </summary>
    public bool hadFinisnLayout = true;

    /// <summary>
    /// Makes DisplayCompleteFuben run once per scene; FreeScene resets it for the next one.
    /// </summary>
    public static bool hadFinishFuben = false;//是否已经完成副本

    Dictionary<int, SceneEvent> allSceneEvent = new Dictionary<int, SceneEvent>();

    /// <summary>
    /// Pool of layouts with mode 0 from the dat file; a layout is removed once used, so draws do
    /// not repeat until the pool is reloaded.
    /// </summary>
    private List<SceneLayout> allLayout;

    /// <summary>
    /// Layouts with a nonzero mode, keyed by id; they are looked up by id and never removed, so
    /// they can be reused.
    /// </summary>
    private Dictionary<int, SceneLayout> specialLayout;

    /// <summary>
    /// 当前的场景作业数据
    /// </summary>
    public static SceneLayout currSceneLayout;


    /// <summary>
    /// Root of every built scene object, placed at y = 100; it is destroyed and recreated on each
    /// layout load.
    /// </summary>
    GameObject scene_parent;

    /// <summary>
    /// Layer mask used by both touch raycasts in Update; Awake assigns its value.
    /// </summary>
    private int touch_hit_layer;

    /// <summary>
    /// Mirrors sceneCore.isInBattle through EnterBattle and ExitBattle; while it is true, Update
    /// ignores touch input on the map.
    /// </summary>
    private bool isInBattle = false;//是否在战斗


    public bool gotoNextLayer = false;//跳到下一层

    public string strBgMusic;//背景音乐

    /// <summary>
    /// Millisecond timestamp used for load timing logs and, in FixedUpdate, for the time spent on a
    /// layer.
    /// </summary>
    private long startLoadTime;

    public Vector3 BornPos;//出生点

    public Vector3 BornDir;//出生朝向

    Dictionary<DomeUnitCore, NavNode> unit_list = new Dictionary<DomeUnitCore, NavNode>();//关卡unit以及trigger列表
    /// <summary>
    /// Chest units not yet triggered; SHOW_CHEST takes them from the front after sorting.
    /// </summary>
    List<DomeUnitCore> un_trigger_chests = new List<DomeUnitCore>();//未触发的宝箱
    bool hadSortUntriggerChests = false;


    /// <summary>
    /// Filled by LoadContinueLayerDetails; FinishSceneLoad applies it once and then sets it to
    /// null.
    /// </summary>
    public ContinueLayerDetails toContinueDetails;//需要继承的关卡数据

    private RaycastHit hit;

    private Ray ray;

    /// <summary>
    /// No shown method reads or writes this field.
    /// </summary>
    private int up_state;

    private float touchTime;

    /// <summary>
    /// The ids for the OnSpecialElem switch; RANDOM_TRANSFER and ASSIGN_TRANSFER do not follow
    /// declaration order.
    /// </summary>
    public const int RELIEVE_TRAP = 1;

	public const int SHOW_CHEST = 2;

	public const int OPEN_CHEST = 3;

	public const int ASSIGN_TRANSFER = 5;

	public const int RANDOM_TRANSFER = 4;


	/// <summary>
	/// Rebuilds a saved, unfinished layer from toContinueDetails; it must run after
	/// LoadContinueLayerDetails and after the layout tables are loaded.
	/// </summary>
	public void LoadContinueScene()
	{
        // A special layout is reused as it is; a pool layout is found by id and removed from the
        // pool, so a later random draw cannot pick it again.
        if (specialLayout.ContainsKey(toContinueDetails.iLayoutId))
        {
            currSceneLayout = specialLayout[toContinueDetails.iLayoutId];
        }
        else
        {
            for (int i = 0; i < allLayout.Count; i++)
            {
                if (allLayout[i].iId == toContinueDetails.iLayoutId)
                {
                    if (scene_parent != null)
                    {
                        GameObject.Destroy(scene_parent);
                    }
                    currSceneLayout = allLayout[i];
                    allLayout.RemoveAt(i);
                    break;
                }
            }
        }
		// A new parent is always created, so the objects built below hang under a fresh root.
		scene_parent = new GameObject("scene_parent");
	
		scene_parent.transform.position = new Vector3 (0, 100, 0);

		startLoadTime = Utils.GetSystemMillisecond();

		// Restores the saved relive count before anything is built.
		ChapterManager.iCurrReliveTime=toContinueDetails.iReliveTime;

        currSceneLayout.BuildScene(scene_parent.transform,ChapterManager.currChapter.CurrLayerDetails.iLayerIndex);//创建路标        
        //在不是进入boss层 添加怪物
        if (toContinueDetails.iLayerIndex == 11 && !toContinueDetails.isBossDeath)
        {
            currSceneLayout.BuildUnits(ChapterManager.currChapter.CurrLayerDetails);
        }
        else
        {
            // For every other layer the saved units and player position are restored, so the
            // player reappears where the save was taken.
            currSceneLayout.BuildUnits(toContinueDetails);
            currSceneLayout.bornPos=toContinueDetails.bornPos;
        }

        BornPos = currSceneLayout.bornPos;

        strBgMusic = ChapterManager.currChapter.CurrLayerDetails.strMusic;

        // The camera is set from the current chapter layer, not from the saved details, so the
        // camera values themselves are never restored from the save.
        Control.mySceneManager.mainCameraScript.SetFieldView(60);
        Control.mySceneManager.mainCameraScript.SetAngleX(ChapterManager.currChapter.CurrLayerDetails.fCameraAngleX);
        Control.mySceneManager.mainCameraScript.SetAngleY(ChapterManager.currChapter.CurrLayerDetails.fCameraAngleY);
        Control.mySceneManager.mainCameraScript.SetDist(ChapterManager.currChapter.CurrLayerDetails.fCameraDis);
        Control.mySceneManager.mainCameraScript.SetCameraHeight(ChapterManager.currChapter.CurrLayerDetails.fCameraHeight);

		Debuger.Log("finish LoadRandomScener  time=  " + (Utils.GetSystemMillisecond () - startLoadTime));

		// Marks the layout as ready so that FinishSceneLoad can pass its layout gate.
		hadFinisnLayout = true;

		FinishSceneLoad();		
	}

    /// <summary>
    /// 加载场景
    /// 线程调用
    /// </summary>
    /// <param name="layerDetails"></param>
    public void LoadSceneLayout(LayerDetails layerDetails)
    {
        // A layout id of -1 asks for a random pool layout; any other id is looked up among the
        // special layouts.
        if (layerDetails.iLayoutId != -1)
        {
            if (currSceneLayout != null)
            {
                // The previous layout's scene is freed before the reference is replaced.
                currSceneLayout.FreeScene();
            }
            if (specialLayout.ContainsKey(layerDetails.iLayoutId))
            {
                currSceneLayout = specialLayout[layerDetails.iLayoutId];
            }
        }
        else
        {
            // When the pool is empty, it is refilled from the dat file once; if it is still empty
            // afterwards, loading stops with an error log.
            if (allLayout.Count < 1)
            {
                LoadAllSceneLayoutFromDat();
            }
            if (allLayout.Count < 1)
            {
                Debuger.LogError("Not Exist SceneLayout!!");
                return;
            }
            if (currSceneLayout != null)
            {
                currSceneLayout.FreeScene();
            }
            // Random.Range with int arguments excludes the maximum, so with 3 pooled layouts r is
            // 0, 1 or 2.
            int r = UnityEngine.Random.Range(0, allLayout.Count);
            currSceneLayout = allLayout[r];
            // Drawing without replacement: with 3 layouts, three loads in a row give three
            // different ones before the pool has to be refilled.
            allLayout.RemoveAt(r);
        }
        if (scene_parent != null)
        {
            // Destroying the old root removes the previous scene's built objects along with it.
            GameObject.Destroy(scene_parent);
        }
        scene_parent = new GameObject("scene_parent");
        scene_parent.transform.position = new Vector3(0, 100, 0);
        startLoadTime = Utils.GetSystemMillisecond();

        // Building the scene before the units gives BuildUnits a scene and a bornPos to work with.
        currSceneLayout.BuildScene(scene_parent.transform, layerDetails.iLayerIndex);//创建路标
        currSceneLayout.BuildUnits(layerDetails); //创造出隐藏的障碍物和其他对象
        BornPos = currSceneLayout.bornPos;
        // Music always comes from the chapter's current layer, even when layerDetails is another
        // object.
        strBgMusic = ChapterManager.currChapter.CurrLayerDetails.strMusic;
        Control.mySceneManager.mainCameraScript.SetFieldView(60);
        Control.mySceneManager.mainCameraScript.SetAngleX(layerDetails.fCameraAngleX);
        Control.mySceneManager.mainCameraScript.SetAngleY(layerDetails.fCameraAngleY);
        Control.mySceneManager.mainCameraScript.SetDist(layerDetails.fCameraDis);
        Control.mySceneManager.mainCameraScript.SetCameraHeight(layerDetails.fCameraHeight);

        Debuger.Log("finish LoadRandomScener  time=  " + (Utils.GetSystemMillisecond() - startLoadTime));

        hadFinisnLayout = true;
        // When the asset or game-start gates are not met yet, FinishSceneLoad returns without
        // effect here.
        FinishSceneLoad();
    }

    #region 读取dat
    /// <summary>
    /// Rebuilds both layout tables from the dat file; the pool is cleared first, while special
    /// layouts already present are kept.
    /// </summary>
    public void LoadAllSceneLayoutFromDat()
    {
        allLayout.Clear();
        FileIO fi = new FileIO("ti_scene_layout.dat", true);
        if (fi.CheckFile())
        {
            try
            {
                // The record count is read as a short, and each record follows it in a fixed field
                // order.
                int count = fi.GetShort();

                Debug.Log("ti_scene_layout = " + count);

                for (int a = 0; a < count; a++)
                {
                    SceneLayout sceneLayout = new SceneLayout();
                    // C# evaluates arguments left to right, so the int, byte and two strings are
                    // read in file order; reordering these calls would shift every later field.
                    sceneLayout.Init(fi.GetInt(), fi.GetByte(), fi.GetString(), fi.GetString());
                    sceneLayout.fTravelScale = fi.GetFloat();
                    // Records whose Init produced no modules are dropped.
                    if (sceneLayout.modules != null && sceneLayout.modules.Length > 0)
                    {
                        // Mode 0 goes to the random pool; any other mode is stored by id, and for
                        // a duplicate id the first record read is kept.
                        if (sceneLayout.bMode == 0)
                        {
                            allLayout.Add(sceneLayout);
                        }
                        else if (!specialLayout.ContainsKey(sceneLayout.iId))
                        {
                            specialLayout.Add(sceneLayout.iId, sceneLayout);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }

            // Close runs after the try/catch, so the file is closed whether or not parsing failed.
            fi.Close();

        }

    }
    #endregion


    public bool FinishLoadBaseScene
    {
        get
        {
            return hadFinishLoadBaseScene;
        }
        set
        {
            hadFinishLoadBaseScene = value;
        }
    }

    /// <summary>
    /// Read-only view; only this class changes hadFinishLoadScene.
    /// </summary>
    public bool FinishLoadScene
    {
        get
        {
            return hadFinishLoadScene;
        }

    }

    /// <summary>
    /// 完成副本场景
    /// </summary>
    public void FinishSceneLoad()
    {
        // Three gates must all hold: game started, first born assets finished and layout built.
        // When one fails the call returns with no effect, so it has to be called again once the
        // gates hold.
        if (!Control.isHadBeginGame)
        {
            return;
        }
        if (Control.assetManager.isFinishLoadFirstBorn)
        {
            if (!hadFinisnLayout)
            {
                return;
            }
            //进入游戏主界面
            Control.loadingGUI.Close();
            Control.gameStatus = Control.STATUS_GAMELOOP;
            // Moves the player to the layout's born position before the fade-in shows the scene.
            PlayerManager.currPlayerPos.CurrPosition = BornPos;
            this.FadeInOut(true);

            // Setting this flag starts Update's per-frame processing.
            hadFinishLoadScene = true;

            Debuger.Log("FinishLoadScene  time=  " + (Utils.GetSystemMillisecond() - startLoadTime));

            // The layer music string may list several tracks separated by '|', and all of them are
            // handed to the audio manager.
            Control.audioManager.SetSceneMusics(strBgMusic.Split('|'), null, (EMUSIC_PLAY_MODE)sceneCore.bMusicMode, sceneCore.fMusicInterval);
            Control.audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_SCENE);


            // Without a chapter, as in the town, base id 10000 is used, and light and fog keep
            // their values.
            if (ChapterManager.currChapter != null)
            {
                //find current light
                Light light = FindObjectOfType(typeof(Light)) as Light;
                if (light != null)
                {
                    light.color = ChapterManager.currChapter.lightColor;
                }
                RenderSettings.fogColor = ChapterManager.currChapter.fogColor;
                // The layer id becomes the core's base id, which also names the mission event and
                // the guide trigger below.
                sceneCore.iBaseId = ChapterManager.currChapter.CurrLayerDetails.iLayerId;
                Statistics.OnMission(1, string.Format("关卡:{0}",  sceneCore.iBaseId), string.Empty);               
                // Restarts the timer, so the time FixedUpdate reports for the layer is measured
                // from this point.
                startLoadTime = Utils.GetSystemMillisecond();
            }
            else
            {
                sceneCore.iBaseId = 10000;
            }

            Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EEnterScene, sceneCore.iBaseId.ToString(), null);
            Control.mainGUI.Open();
            // Records whether a death was replayed; a dead player must not be set to stand by at
            // the end.
            bool isDie = false;
            //副本 新手引导之后回调处理
            if (PlayerManager.IsInFuben)
            {
                PlayerManager.currPlayerPos.Transform.eulerAngles = currSceneLayout.bornDir;

                Control.mainGUI.ModifyLayerInfo(ChapterManager.currChapter.CurrLayerDetails.strName);


                if (AdGUI.toGetAward)
                {
                    //获取广告道具奖励
                    AdGUI.GetAward();
                }

                // Resume data is applied once and then cleared, so a later load does not apply it
                // again.
                if (toContinueDetails != null)
                {
                    if (toContinueDetails.isDeath)
                    {
                        // Death is replayed through a death sync scheduled three frames after the
                        // core's current self frame.
                        FrameDeathSync deathSync = new FrameDeathSync(PlayerManager.currPlayerUnit.iRealId, (uint)(DomeSceneCore.Instance.iCurrSelfFrameNumber + 3));
                        deathSync.iBigType = 1;//被攻击死亡
                        isDie = true;
                        PlayerManager.currPlayerUnit.DoAction(deathSync, DomeSceneCore.Instance);
                        // Keeps the saved direction flattened onto the ground plane.
                        SceneLayout.curr_enter_battle_pos = new Vector3(toContinueDetails.curr_target_dir.x, 0, toContinueDetails.curr_target_dir.z);
                    }
                    else
                    {
                        // A live resume only restores HP; other attributes keep their loaded
                        // values.
                        PlayerManager.currPlayerFightAttr.SetAttribute(EnumAttrType.iCurrHp, toContinueDetails.iHp);
                    }
                    SceneLayout.LoadMarkTex();
                    toContinueDetails = null;

                }
            }
            else
            {
                Control.mainGUI.SetSceneCameraAngleY(MainGUI.ARCHIVE_ANGLE_Y);
                // Outside a fuben a BuildTrigger object is created and the town camera angle is
                // set.
                new GameObject("BuildTrigger").AddComponent<BuildTrigger>();
                
                // The resume prompt appears once; the flag is cleared right away so later loads do
                // not show it again.
                if (Control.isHadExistFuben)
                {
                    Control.guiManager.OpenGUI(new QuestionGUI(S._("检测到有中断存档,是否继续?"), new ContinueLastChapterQuestion(), false));
                    Control.isHadExistFuben = false;
                }
            }
            if (!isDie)
            {
                PlayerManager.currPlayerUnit.StandBy();
            }
        }
    }




    /// <summary>
    /// Adds the FadeInOut component that FadeInOut's SendMessage calls need as a receiver, and
    /// creates the layout and unit containers before any load uses them.
    /// </summary>
    void Awake()
    {
        fadeInout = this.gameObject.AddComponent<FadeInOut>();


        allLayout = new List<SceneLayout>();
        specialLayout = new Dictionary<int, SceneLayout>();
        unit_list= new Dictionary<DomeUnitCore, NavNode>();
        un_trigger_chests = new List<DomeUnitCore>();


        touch_hit_layer = 279552;

    }


    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // Nothing runs until a scene has finished loading and the game has begun.
        if (!hadFinishLoadScene||!Control.isHadBeginGame)
        {
            return;
        }

        if (sceneCore != null)
        {
            // The core is paused whenever the game is paused or out of its main loop, while its
            // Update is still called.
            sceneCore.GamePause = Control.IsPause || Control.gameStatus != Control.STATUS_GAMELOOP;

            if (InputManager.moveJoystick != null)
            {
                // Joystick position is sent to the core every frame, while the movement input
                // itself is issued in FixedUpdate.
                sceneCore.JoystickInput(InputManager.moveJoystick.position.x,
                    InputManager.moveJoystick.position.y); 
            }

            sceneCore.Update();
        }

        if (currSceneLayout != null)
        {
            currSceneLayout.UpdatePlayerPos();
        }


        // Touch handling on the map runs only outside battle and when no GUI or fuben info panel
        // is open.
        if (mainCamera != null && !isInBattle)
        {
            if (Control.guiManager.IsHaveOpenGUI())
            {
                return;
            }
            if (Control.mainGUI.HadOpenFubenInfo())
            {
                return;
            }
            if (Control.inputManager.GetMouseButtonDown(0))//鼠标点击
            {
                // A press inside the skill area is ignored and does not set touchTime.
                if (CheckTouchZone())
                {
                    return;
                }
                touchTime = Time.time;
            }
            else if (Control.inputManager.GetMouseButton(0))
            {
                // Holding for more than 0.5 seconds over a monster's node opens its info instead
                // of moving.
                if (Time.time - touchTime > 0.5f)
                {
                    ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                    if (currSceneLayout != null && Physics.Raycast(ray, out hit, float.PositiveInfinity, touch_hit_layer))
                    {
                        NavNode node = currSceneLayout.GetNavNodeInPos(hit.point);
                        if (node != null && node.unitCore != null && node.unitCore.uType == EUnitType.EMonster)
                        {
                            Control.mainGUI.OpenMonsterInfo(node.unitCore);
                            return;
                        }
                    }
                }
            }
            else if (Control.inputManager.GetMouseButtonUp(0))//鼠标点击
            {
                // A release that ended on a GUI button is consumed here and the flag cleared, so
                // the tap does not also move the player.
                if (isTouchGUIButton)
                {
                    isTouchGUIButton = false;
                    return;
                }
                ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                if (currSceneLayout != null && Physics.Raycast(ray, out  hit, float.PositiveInfinity, touch_hit_layer))
                {
                    // A plain tap asks the layout for a path from the player to the hit point.
                    currSceneLayout.WayToPoint(PlayerManager.currPlayerPos.CurrPosition, hit.point, Vector3.zero);
                }
            }
        }
    }

    void LateUpdate()
    {
        if (sceneCore != null)
        {
            sceneCore.LateUpdate();
        }
    }

    /// <summary>
    /// Runs the core at a fixed 0.1 second step, independent of the physics step: with a 0.02
    /// second fixed delta, about every fifth call runs one tick. A long frame runs several ticks in
    /// one loop.
    /// </summary>
    void FixedUpdate()
    {
        switch (Control.gameStatus)
        {
            case int status when status == Control.STATUS_GAMELOOP:
                break;
            default:
                return;
        }
        
        fix_duratin += Time.deltaTime;
        while (fix_duratin > 0.1f)
        {
            fix_duratin -= 0.1f;
            sceneCore.FixedUpdate();
            // The self frame number counts core ticks, and FinishSceneLoad schedules the resume
            // death sync from it.
            sceneCore.iCurrSelfFrameNumber++;
            if (InputManager.moveJoystick != null)
            {
                //摇杆向前移动移动的距离
                float x = InputManager.moveJoystick.position.x;
                float z = InputManager.moveJoystick.position.y;
                //操作视角，向前移动
                if (x != 0f || z != 0f)
                {
                    // Joystick input is turned into a camera-relative direction, flattened,
                    // normalized and scaled by move speed times 0.001; for example, a move speed
                    // of 3000 asks for a 3 unit step per tick.
                    Vector3 dir = Control.mySceneManager.mainCameraScript.transform.TransformDirection(new Vector3(x, 0, z));
                    dir.y = 0;
                    dir.Normalize();
                    dir *= PlayerManager.currPlayerFightAttr.fMoveSpeed * 0.001f;
                    if (sceneCore != null)
                    {
                        sceneCore.ReceiveMoveInput(PlayerManager.currPlayerPos.CurrPosition, PlayerManager.currPlayerPos.CurrPosition + dir, EMoveType.EWalk, false);
                    }
                }
            }
        }// end while

        // The layer change is handled here, outside the tick loop, and the flag is cleared so it
        // happens once.
        if (gotoNextLayer)
        {
            
            // Reports the whole seconds spent on the layer: 95400 ms since startLoadTime gives 95.
            Statistics.UseItem(ChapterManager.currChapter.CurrLayerDetails.iLayerId.ToString(), (int)((Utils.GetSystemMillisecond() - startLoadTime) * 0.001f));

            if (Config.isShowQuestionWhenGoToNext)
            {
                Control.guiManager.OpenGUI(new QuestionGUI(S._("是否进入下一层?"), new GotoNextLayerQuestion(), false));
            }
            else
            {
                Control.chapterManager.GotoNextLayer();

            }
            gotoNextLayer = false;

        }
        
    }


    /// <summary>
    /// 显示
    /// </summary>
    void OnGUI()
    {
        // Drawing happens only in the Repaint pass, so layout and input events do not draw a
        // second time.
        if (Event.current.type != EventType.Repaint)
        {
            return;
        }


        if (sceneCore != null)
        {
            // The core draws its UI even outside the main loop, while the map draws only in the
            // loop when no full-screen GUI is open.
            sceneCore.DrawUI();
        }
        if (currSceneLayout != null)
        {
            if (Control.gameStatus != Control.STATUS_GAMELOOP)
            {
                return;
            }

            if (Control.guiManager.IsHaveFullScreenOpenGUI())
            {
                return;
            }

            currSceneLayout.DrawMap();

        }


    }


    /// <summary>
    /// 检测是否能触发触摸
    /// </summary>
    bool CheckTouchZone()
    {

        if (InputManager.rectSkillShow.Contains(Control.inputManager.ScaledScreenMousePosition))
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// 设置控制器/
    /// </summary>
    /// <param name="cont"></param>
    public void SetControlObject(Control cont)
    {
        myControl = cont;
    }




    /// <summary>
    /// Always returns 1; no camera state is read.
    /// </summary>
    public float GetCameraDist()
    {
        return 1;
    }


    /// <summary>
    /// 设置摄像机的属性
    /// </summary>
    public void SetCamera(Vector3 pos, Vector3 dir)
    {
        if (cameraGameObject != null)
        {
            cameraGameObject.transform.position = pos;
            cameraGameObject.transform.eulerAngles = dir;
        }
    }

    /// <summary>
    /// Sets the camera.设置摄像机属性
    /// </summary>
    /// <returns>The camera.</returns>
    /// <param name="target">Transform.</param>
    /// <param name="dist">Dist.</param>
    /// <param name="dir">Vector3.</param>
    public void SetCamera(Transform target, float dist, Vector3 dir)
    {
        mainCameraScript.SetTarget(target);
        mainCameraScript.SetDist(dist);
        mainCameraScript.SetDir(dir);
    }


    public void SetCameraTarget(Transform tr)
    {
        mainCameraScript.SetTarget(tr);
    }




    public void SetLoadingScene(bool ok)
    {
        if (ok)
        {
            
        }

    }

    #region dat
    /// <summary>
    /// Both directions need the camera and its follow script to be set; SendMessage calls FadeIn or
    /// FadeOut on every component of this object, including the FadeInOut added in Awake.
    /// </summary>
    public void FadeInOut(bool isin)
    {
        Debuger.Log("FadeinOut::" + isin);

        if (mainCamera == null || mainCameraScript == null)
        {
            return;
        }
        if (isin)//fadein
        {
            gameObject.SendMessage("FadeIn");
        }
        else
        {
            gameObject.SendMessage("FadeOut");
        }

    }


    #endregion

    /// <summary>
    /// 获取场景摄像机设置
    /// </summary>
    public void GetCamera()
    {
        cameraGameObject = GameObject.FindWithTag("MainCamera");


        if (cameraGameObject != null)
        {
            mainCamera = cameraGameObject.GetComponent<Camera>();
            mainCamera.fieldOfView = 60;
            mainCamera.farClipPlane = 300;
            // A new CameraFollow is added on each call.
            mainCameraScript = cameraGameObject.AddComponent<CameraFollow>();
        }
    }




    /// <summary>
    /// Resets per-scene state. With isReset false, skill, asset and player data are freed as well;
    /// with isReset true, the core changes line and only the player is re-added, so other built
    /// objects are not rebuilt.
    /// </summary>
    public void FreeScene(bool isReset)//释放当前场景
    {
        iCurrReliveTime = 0;
        Control.Pause = 0;

        hadFinishFuben = false;

        Control.guiManager.CloseAllGUI();
        isInBattle = false;

        hadFinisnLayout = false;
        hadFinishLoadScene = false;

        if (!isReset)
        {
            Control.skillManager.FreeSkillDatas();
            Control.assetManager.FreeAssetLoad();
            Control.playerManager.FreeeScene();
        }
        else
        {
            if (sceneCore != null)
            {
                sceneCore.ChangeLine();  
            }
            sceneCore.AddUnit(PlayerManager.currPlayerUnit); //重新创建玩家，伙伴，不需要建造所有对象
            SceneLayout.AddOtherUnit(PlayerManager.currPlayerUnit);
        }

        // Clearing the first-born flag makes FinishSceneLoad wait for the next scene's assets.
        Control.assetManager.isFinishLoadFirstBorn = false;
        Control.assetManager.ClearBornQueue();

        Control.audioManager.ClearAllAudio();

        Control.eventTimerManager.Clear();

        // Both unit tracking lists are cleared, since their units belong to the scene being freed.
        unit_list.Clear();
        un_trigger_chests.Clear();
        hadSortUntriggerChests = false;

        // Unloading unused assets and forcing a collection happens last, after every reference
        // above has been dropped.
        Resources.UnloadUnusedAssets();

        System.GC.Collect();
    }

    /// <summary>
    /// 慢动作
    /// </summary>
    /// <param name="finish"></param>
    public void DisplaySlowMotion(bool finish)
    {
        FubenSlowMotionTimer timer = new FubenSlowMotionTimer(finish, 4, true);
        Control.eventTimerManager.Add(timer);

        Vector3[] keyPos = new Vector3[3];
        keyPos[0] = mainCamera.transform.position;
        keyPos[1] = mainCamera.transform.position + mainCamera.transform.forward*3;//进入拉近
        keyPos[2] = mainCamera.transform.position;


        Vector3[] lookPts = new Vector3[] { mainCamera.transform.position + mainCamera.transform.forward * 4 };

        Control.cameraAnimationManager.MoveCamera(1,
                 keyPos,
                 lookPts,false,false);
    }


    /// <summary>
    /// 慢动作
    /// </summary>
    public static bool isSlowMotion = false;
    public static float fSlowMotionStartTime = 0;


    /// <summary>
    /// 完成副本
    /// </summary>
    public void DisplayCompleteFuben()
    {
        if (!PlayerManager.IsInFuben)
        {
            return;
        }
        if (hadFinishFuben)
        {
            return;
        }
        hadFinishFuben = true; //只执行一次

        if (!isSlowMotion)
        {
           //完成慢动作
            DisplaySlowMotion(true);
        }

        sceneCore.CheckCondition(EConditionType.EFinishFuben, null);

    }

    #region core
    /// <summary>
    /// Creates a new core and wires its callbacks: the death handler, guide, prompt messages and
    /// fight formulas. The player id and the main GUI must exist before this runs.
    /// </summary>
    public void InitSceneCore()
    {
        sceneCore = new DomeSceneCore(true);

        DomeSceneCore.UI_BOSS_DIS = 7f;
        sceneCore.fCloseToDeathRatio = 0.5f;
        sceneCore.unitDeathDelegate += new DomeSceneCore.UnitDeathDelegate(SceneUnitDeath);
        sceneCore.LocalPlayerId = PlayerManager.currPlayer.iActorId;
        // The display manager gets the monster distance for both of its distance arguments.
        sceneCore.unitDisplayManager.Init(MonsterHideDistance, MonsterHideDistance, -1, 6f);
        sceneCore.strBgMusic = string.Empty;
        sceneCore.strSpMusic = string.Empty;

        sceneCore.guideTrigger += new DomeSceneCore.SceneGuideTrigger(Control.myGuideManager.DoGuide);
        sceneCore.unitPromptMsg = new DomeSceneCore.UnitPromptMsg(Control.mainGUI.AppendUnitPromptMsg);
        DomeSceneCore.fightManager.CalcRecovery = new CalcRecovery(Utils.CalcRecovery);
        DomeSceneCore.fightManager.CalcFinalDamage = new CalcFinaDamage(Utils.CalcFinaDamage);
        DomeSceneCore.fightManager.CalcCritRate = new CalcCritRate(Utils.CalcCritRate);
    }
    #endregion




    /// <summary>
    /// 进入游戏界面
    /// </summary>
    /// <param name="name"></param>
    public bool LoginScene(string name)
    {
        if (sceneCore != null)
        {
            sceneCore.FreeData();
        }

        FreeScene(false);
        InitSceneCore();

        Control.mainGUI.Close();


        if (name.Equals("denglu"))
        {
            MysteryStoreGUI.wareList = null;
            ChapterManager.currChapter = null;
            strBgMusic = Control.InitMusic;
            PlayerManager.IsInFuben = false;
            if (currSceneLayout != null)
            {
                currSceneLayout.FreeScene();
                currSceneLayout = null;
            }

            hadFinisnLayout = true;

            BornPos = Control.InitBornPos;
        }
        else
        {
            PlayerManager.IsInFuben = true;

        }


        // Loading is handed to Control with the scene name, and players are placed at BornPos,
        // which keeps its previous value when a fuben is entered.
        myControl.SetLoadingScene(name);

        Control.playerManager.LoadScenePlayers(BornPos, Vector3.forward);

        Resource.curLoadingTips = DEFAULT_TIPS;
        // The load flag is cleared again, so Update waits until FinishSceneLoad runs for the new
        // scene.
        hadFinishLoadScene = false;

        return true;
    }


    #region 场景
    /// <summary>
    /// Settles player, props and ad rewards while the current chapter is still set, then loads the
    /// town through LoginScene, which clears the chapter.
    /// </summary>
    public void BackToTown(bool save)
    {


        HandleCurrChapterToGet(save);

        Control.mySceneManager.LoginScene("denglu");

    }

    #region 场景通用处理部分，backytown 和 回档

    /// <summary>
    /// 处理一些currChapter还没置为空时需要处理的东东
    /// </summary>
    public void HandleCurrChapterToGet(bool save)
    {
        Control.playerManager.BackToTown(save);//热装切断

        PropsManager.BackToTown(save);


        //广告奖励
        AdGUI.CheckAdAward(save);

    }

    #endregion


    #endregion

    #region 战斗核心
    
    /// <summary>
    /// Keeps this manager and the core in step; while the flag is set, Update skips map touch
    /// handling.
    /// </summary>
    public void EnterBattle()
    {
        isInBattle = true;
        sceneCore.isInBattle = true;
    }


    public void ExitBattle()
    {
        isInBattle = false;
        sceneCore.isInBattle = false;
        Control.mainGUI.EndBattle();
    }

    #region 核心函数
    /// <summary>
    /// 向核心提交条件
    /// </summary>
    /// <param name="type">>1通关场景,2HP大于%,3HP小于%,4能量大于%,5能量小于%,6连击数,7开启宝箱,8开启物品,9释放技能,10使用物品0</param>
    /// <param name="parm"></param>
    public void CheckCondition(EConditionType type, double[] parm)
    {
        if (sceneCore != null)
        {
            sceneCore.CheckCondition(type, parm);
        }
    }


    /// <summary>
    /// The HP ratio is reported as a truncated percent, so 0.756 becomes 75, and only player units
    /// are handled.
    /// </summary>
    public void UnitHpChangeDelegate(DomeUnitCore unit, EnumAttrType type, int currhp, int maxhp)
    {
        float ratio = unit.CombatPart.CurrHpRatio;
        if (unit.uType == EUnitType.EPlayer)
        {

            CheckCondition(EConditionType.EHpMoreThan, new double[] { ((int)(ratio * 100)) });
            sceneCore.ModifyLocalPlayerHp(currhp, maxhp);
        }

    }


    /// <summary>
    /// Registered on the core in InitSceneCore. A monster's death grants its awards and the kill
    /// recovery, then releases its node and ends the battle. A player's death ends the battle and
    /// opens relive after a timer, unless a guide took the event.
    /// </summary>
    void SceneUnitDeath(DomeUnitCore unit, Vector3 pos, int relivecd)
    {
        switch (unit.uType)
        {
            case EUnitType.EMonster:
                //处理奖励
                Control.monsterManager.ProduceAward(unit.iBaseId, unit.NamePos);

                //恢复怪物被打死,主角恢复能量
                PlayerManager.currPlayerFightAttr.ChangeAttribute(EnumAttrType.iCurEnergy, PlayerManager.currPlayerFightAttr.fRecoveryEnergy,false);
                //恢复怪物被打死回血加血
                PlayerManager.currPlayerFightAttr.ChangeAttribute(EnumAttrType.iCurrHp, PlayerManager.currPlayerFightAttr.fRecoveryHp,false);//击杀恢复血量
                // Prompts appear only for positive recovery; the third prompt argument is 1 for HP
                // and -1 for energy.
                if (PlayerManager.currPlayerFightAttr.fRecoveryHp > 0)
                {
                    //恢复生命特效显示
                    Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new CombatPromptMsg(PlayerManager.currPlayerFightAttr.fRecoveryHp, EUnitType.EPlayer, 1, false, false));
                }
                if (PlayerManager.currPlayerFightAttr.fRecoveryEnergy > 0)
                {
                    Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new CombatPromptMsg(PlayerManager.currPlayerFightAttr.fRecoveryEnergy, EUnitType.EPlayer, -1, false, false));
                }
                UnitDeath(unit);
                ExitBattle();//战斗结束，界面重置
                break;
            case EUnitType.EPlayer:
                //新手引导
                if (Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EPlayerDie, null))
                {
                    // When the guide handles the death, the battle is not exited and no relive
                    // timer starts.
                    return;
                }

                ExitBattle();
                Control.eventTimerManager.Add(new OpenReliveGUITimer(3,true));
                break;
        }
    }
    #endregion

    #region 读取,保存未完成闯关数据
    /// <summary>
    /// Reads the resume state from PlayerPrefs as 11 '|'-separated fields, in order: ref id, layer
    /// index, layout id, dungeon id, dungeon active, HP, relive count, death flag, then the
    /// direction's x and z, and the boss death flag. A missing or bad field is only logged, and the
    /// fields parsed before it are kept.
    /// </summary>
    public ContinueLayerDetails LoadContinueLayerDetails()
    {
        toContinueDetails = new ContinueLayerDetails();
        string state = PlayerPrefs.GetString(RecordId.CONTINUE_SCENE_STATE);

        try
        {
            string[] all_str_state= state.Split('|');
            toContinueDetails.refid = long.Parse(all_str_state[0]);
            toContinueDetails.iLayerIndex = int.Parse(all_str_state[1]);
            toContinueDetails.iLayoutId = int.Parse(all_str_state[2]);
            toContinueDetails.iDungeonId = int.Parse(all_str_state[3]);
            // Flags count as true only for exactly 1 or "1"; any other value gives false.
            toContinueDetails.dungeon_active = int.Parse(all_str_state[4])==1;
            toContinueDetails.iHp = int.Parse(all_str_state[5]);
            toContinueDetails.iReliveTime = int.Parse(all_str_state[6]);
            toContinueDetails.isDeath = all_str_state[7].Equals("1");
            toContinueDetails.curr_target_dir =new Vector3(float.Parse(all_str_state[8]),0,float.Parse(all_str_state[9]));
            toContinueDetails.isBossDeath = all_str_state[10].Equals("1");
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        //unit格式  level:int|unit:int:int:xarr:yarr|movetype:mosteffect:bodyscale:zuobiaoarr:scale:rotateZ
        toContinueDetails.InitBornPos(PlayerPrefs.GetString(RecordId.CONTINUE_SCENE_DETAITS));
        toContinueDetails.InitSceneUnitList(PlayerPrefs.GetString(RecordId.CONTINUE_SCENE_UNIT_DETAILS));
        return toContinueDetails;
    }


    /// <summary>
    /// Writes every linked unit as "x,y,type" plus an optional "#" part for the trigger, with units
    /// joined by '|'; a trap at (3,4) whose trap id is 12 is saved as "3,4,N#12", where N is the
    /// trigger type's integer. The player position is saved as "x,y,z" under a separate key.
    /// </summary>
    public void SaveContinueLayerDetails()
    {
        if (unit_list.Count > 0)
        {
            string per_unit = string.Empty;
            string per_unit_details = string.Empty;
            ITrigger trigger = null;
            foreach (KeyValuePair<DomeUnitCore, NavNode> iter in unit_list)
            {
                // The separator goes in before every unit except the first, so the string has no
                // leading or trailing '|'.
                if (per_unit != string.Empty)
                {
                    per_unit += "|";
                }

                trigger = iter.Value.Trigger;
                // Only the x and y of the node point are saved.
                per_unit_details = string.Format("{0},{1},{2}", iter.Value.point.x, iter.Value.point.y, ((int)trigger.Type));//路标点坐标
                trigger = iter.Value.Trigger;
                switch (trigger.Type)
                {
                    case ETriggerType.EColliection://采集物
                        per_unit_details=string.Format("{0}#{1}",per_unit_details, string.Format ("{0},{1},{2},{3},{4}", ((ColliectionTrigger)trigger).iPropsId,
                                ((ColliectionTrigger)trigger).iCount,
                                ((ColliectionTrigger)trigger).strModel,
                                iter.Key.iSmallType,
                                iter.Key.fBodyScale
                                ));
                        break;
                    case ETriggerType.ETrap:
                        per_unit_details = string.Format("{0}#{1}", per_unit_details, string.Format("{0}", ((TrapTrigger)trigger).trap.iId));
                        break;
                    case ETriggerType.EOpenDungeon:
                        break;
                    case ETriggerType.ETravel:
                        break;
                    case ETriggerType.ERune:
                        per_unit_details=string.Format("{0}#{1}",per_unit_details,string.Format ("{0}", ((RuneTrigger)trigger).rune.iId));
                        break;
                    case ETriggerType.EChests:
                        // A chest saves its id and 1 or 0 for whether it was triggered.
                        per_unit_details = string.Format("{0}#{1}", per_unit_details, string.Format("{0},{1}", ((ChestsTrigger)trigger).treasureChest.iId, (((ChestsTrigger)trigger).hadTrigger?1:0)));
                        break;
                    case ETriggerType.EMonster:
                        per_unit_details = string.Format("{0}#{1}", per_unit_details, string.Format("{0}",((MonsterTrigger)trigger).iMonsterId));
                        break;
                    case ETriggerType.EOpenUI:
                        //宝箱显示了奇怪的东西保存为-1，没有显示就正常
                        if (((OpenUITrigger)(trigger)).strModel == ChapterManager.overgild_table_model)
                        {
                            Transform root = iter.Key.Transform;
                            Transform model = root.FindChild("texiao");
                            if (model == null || !model.gameObject.activeSelf)
                            {
                                per_unit_details = string.Format("{0}#{1},{2}", per_unit_details, ((OpenUITrigger)trigger).iUI, "-1");
                                break;
                            }
                        }
                            per_unit_details = string.Format("{0}#{1},{2}", per_unit_details, ((OpenUITrigger)trigger).iUI, ((OpenUITrigger)trigger).strModel);
                        break;
                }
                per_unit= string.Format("{0}{1}",per_unit,per_unit_details);
            }
            PlayerPrefs.SetString(RecordId.CONTINUE_SCENE_UNIT_DETAILS, per_unit);
        }
        else
        {
            // An empty unit map writes an empty string, so old unit data from an earlier save does
            // not remain.
            PlayerPrefs.SetString(RecordId.CONTINUE_SCENE_UNIT_DETAILS, string.Empty);
        }
        PlayerPrefs.SetString(RecordId.CONTINUE_SCENE_DETAITS, string.Format("{0},{1},{2}",
            PlayerManager.currPlayerPos.CurrPosition.x, PlayerManager.currPlayerPos.CurrPosition.y, PlayerManager.currPlayerPos.CurrPosition.z));
    }
    #endregion



    #region 特殊元素添加
    /// <summary>
    /// Ignores a unit already linked, so a node is never replaced and a chest is never listed
    /// twice.
    /// </summary>
    public void AddLinkUnit(NavNode node, DomeUnitCore unit)
    {
        if (!unit_list.ContainsKey(unit))
        {
            unit_list.Add(unit, node);

            // Only small types 5, 10 and 14 enter the untriggered chest list.
            switch (unit.iSmallType)//宝箱
            {
                case 5:
                case 10:
                case 14:
                    un_trigger_chests.Add(unit);
                    break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// Frees the unit's node and every shared node so that they count as blank, then drops the unit
    /// from both lists and from the layout. A unit that was never linked is still removed from the
    /// chest list and the layout.
    /// </summary>
    public void UnitDeath(DomeUnitCore unit)
    {
        if (unit_list.ContainsKey(unit))
        {

            unit_list[unit].State = ENodeStatus.EBlank;
            unit_list[unit].unitCore = null;
            if (unit_list[unit].shareNode != null)
            {
                for (int j = 0; j < unit_list[unit].shareNode.Count; j++)
                {
                    unit_list[unit].shareNode[j].unitCore = null;
                    unit_list[unit].shareNode[j].State = ENodeStatus.EBlank;
                }
            }

            unit_list.Remove(unit);
        }

        RemoveTriggeredUnit(unit);

        SceneLayout.RemoveUnit(unit.iRealId);
    }
    public void RemoveTriggeredUnit(DomeUnitCore unit)
    {
        if (un_trigger_chests.Contains(unit))
        {
            un_trigger_chests.Remove(unit);
        }
    }
    #endregion

    /// <summary>
    /// "解除一种元素陷阱",
    /// "探知位置为随机的宝箱",
    /// "剩余可用能量增加",
    /// "随机传送",
    /// "指定传送点"
    /// </summary>
    /// <param name="id"></param>
    public void OnSpecialElem(int id,int energy)
    {
        // Each case spends energy except OPEN_CHEST and ASSIGN_TRANSFER, which pass the cost to
        // UIFubenInfoItem together with a selection prompt.
        switch (id)
        {
            case RELIEVE_TRAP://解除陷阱
                List<int> trapIds = new List<int>();
                foreach (KeyValuePair<ComponentEngine.DomeUnitCore, NavNode> iter in unit_list)
                {
                    // Only traps that are currently visible to the camera are
                    // removed. The energy is charged even if none are found.
                    if (iter.Key.iSmallType != (int)ECollectionType.ETrap) {
                        continue;
                    }
                    if (!iter.Key.IsVisibleToCamera)
                    { 
                        continue;
                    }
                    trapIds.Add(iter.Key.iRealId);
                }
                if (trapIds.Count > 0)
                {
                    for (int j = 0; j < trapIds.Count; j++)
                    {
                        sceneCore.RemoveUnit(trapIds[j]);
                    }
                }

                PlayerManager.currPlayerFightAttr.ChangeAttribute(EnumAttrType.iCurEnergy, -energy,false);
                break;
            case SHOW_CHEST:
                // With no untriggered chests left, nothing happens and no energy is spent.
                if (un_trigger_chests.Count <= 0)
                {
                    break;
                }
                //否则显示所有未触发的宝箱保存
                if (!hadSortUntriggerChests)
                {
                    // Orders by small type ascending and, within one type, by level descending;
                    // for chests (5, level 2), (10, level 9) and (5, level 7) the order is (5,7),
                    // (5,2), (10,9).
                    un_trigger_chests.Sort(delegate(ComponentEngine.DomeUnitCore obj1, ComponentEngine.DomeUnitCore obj2)
                    {
                        if (obj1.iSmallType == obj2.iSmallType)
                        {
                            return obj2.iLevel.CompareTo(obj1.iLevel);
                        }
                        else
                        {
                            return obj1.iSmallType.CompareTo(obj2.iSmallType);
                        }
                    });
                }
                // The first chest is taken out of the list and marked on the layout, so repeated
                // uses reveal different chests.
                ComponentEngine.DomeUnitCore chest = un_trigger_chests[0];
                un_trigger_chests.RemoveAt(0);
                currSceneLayout.MarkUnTriggerChestUnit(chest);
                PlayerManager.currPlayerFightAttr.ChangeAttribute(EnumAttrType.iCurEnergy, -energy, false);
                Control.guiManager.OpenGUI(new MapGUI(false));
                break;
            case OPEN_CHEST:
                UIFubenInfoItem.OnSpecialElem(id, energy, S._("请选择一个箱子!"));
                break;
            case ASSIGN_TRANSFER:
                UIFubenInfoItem.OnSpecialElem(id, energy, S._("请选择一个位置"));
                break;
            case RANDOM_TRANSFER:
                // Fade-out, teleport to a random node and fade-in all happen in one call; the new
                // position comes from the layout, based on the current one.
                this.FadeInOut(false);
                    PlayerManager.currPlayerPos.CurrPosition =currSceneLayout.GetRandomNodePos(PlayerManager.currPlayerPos.CurrPosition);
                this.FadeInOut(true);
                PlayerManager.currPlayerFightAttr.ChangeAttribute(EnumAttrType.iCurEnergy, -energy, false);
                break;
        }
    }


    #endregion

}
