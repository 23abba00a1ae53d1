using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// 场景布局: the layout of a dungeon layer, a row of ti_scene_layout.dat. It is built from modules,
/// scene pieces that each cover a block of cells of the layer's walking grid; every cell is a
/// NavNode, fTravelScale world units wide, with cell (0, 0) at the scene root. Its units (monsters,
/// chests, traps, runes, tables, the way down) stand on nodes, each with the trigger that says
/// what it does when the player reaches it. The layout also walks the player along the nodes,
/// keeps the map of the layer (what the player has seen, and the marks of the units there) and
/// draws it.
/// </summary>
public class SceneLayout
{
    /// <summary>Unit small types that have no ECollectionType: the way down and the tables.</summary>
    private const int TRAVEL_SMALL_TYPE = 8;
    private const int ENCHANT_TABLE_SMALL_TYPE = 11;
    private const int GILD_TABLE_SMALL_TYPE = 12;
    /// <summary>Models of the way down and of a rune.</summary>
    private const string TRAVEL_MODEL = "xiacengrukou";
    private const string RUNE_MODEL = "fuwen";
    /// <summary>Real ids of a layer's units start here, a thousand for each layer index.</summary>
    private const int FIRST_REAL_ID = 100000;
    /// <summary>Cells shown on each side of the player on the small map.</summary>
    private const int MINI_MAP_CELLS = 6;
    private const float MARK_SIZE = 16f;

    /// <summary>
    /// Where the battle under way was entered from (the node the player came from): fleeing and
    /// reliving walk back there.
    /// </summary>
    public static Vector3 curr_enter_battle_pos;
    /// <summary>
    /// Whether monsters notice the player stepping next to them. The ice prop freezes them for the
    /// rest of the layer.
    /// </summary>
    public static bool showMark = true;

    /// <summary>The units shown on the map, by real id, with their marks.</summary>
    private static Dictionary<int, DomeUnitCore> other_units = new Dictionary<int, DomeUnitCore>();
    private static Dictionary<int, Texture2D> mark_tex = new Dictionary<int, Texture2D>();
    /// <summary>A chest found by the chest-finding power, shown until the map is closed.</summary>
    private static DomeUnitCore marked_chest;
    private static RectTransform draw_area;
    private static RectTransform draw_btn;
    private static bool draw_mini;
    private static bool big_map;
    private static Dictionary<int, Trap> allTrap;
    private static Dictionary<int, TreasureChest> allChest;

    public int iId;
    /// <summary>0: a layout of the random pool; otherwise a special layout, chosen by its id.</summary>
    public byte bMode;
    public float fTravelScale = 2f;
    /// <summary>"name,x,y,w,h[,angle]" each: a scene piece covering w × h cells from cell (x, y).</summary>
    public string[] modules;
    public Vector3 bornPos;
    public Vector3 bornDir;

    private int iBornX, iBornY;
    /// <summary>The layout's own units, in the form a saved layer keeps them.</summary>
    private List<ContinueUnitDetails> units;

    private Transform scene_root;
    private Dictionary<long, NavNode> nodes = new Dictionary<long, NavNode>();
    private HashSet<NavNode> explored = new HashSet<NavNode>();
    private int iMinX, iMinY, iMaxX, iMaxY;
    private int iNextRealId;
    private NavNode player_node;
    private Queue<Vector3> way_points = new Queue<Vector3>();
    private Vector3 way_target;
    private Vector3 way_face_dir;
    private bool isWalking;

    /// <summary>
    /// strModules is "bornX,bornY,bornAngle|module|module…", the player's cell and facing, then the
    /// modules. strUnits is "x,y,type#values|…", as MySceneManager.SaveContinueLayerDetails saves a
    /// layer's units (type an ETriggerType).
    /// </summary>
    public void Init(int id, byte mode, string strModules, string strUnits)
    {
        iId = id;
        bMode = mode;
        string[] entries = strModules.Split('|');
        string[] born = entries[0].Split(',');
        iBornX = int.Parse(born[0]);
        iBornY = int.Parse(born[1]);
        bornDir = new Vector3(0, float.Parse(born[2]), 0);
        modules = new string[entries.Length - 1];
        System.Array.Copy(entries, 1, modules, 0, modules.Length);

        ContinueLayerDetails layoutUnits = new ContinueLayerDetails();
        layoutUnits.InitSceneUnitList(strUnits);
        units = layoutUnits.units;
    }

    #region 场景
    /// <summary>
    /// Lays the walking grid of the modules out under parent and asks for the modules' models;
    /// the map starts empty and monsters notice the player again.
    /// </summary>
    public void BuildScene(Transform parent, int layerIndex)
    {
        FreeScene();
        scene_root = parent;
        iNextRealId = FIRST_REAL_ID + layerIndex * 1000;
        iMinX = iMinY = int.MaxValue;
        iMaxX = iMaxY = int.MinValue;
        foreach (string module in modules)
        {
            string[] v = module.Split(',');
            int x = int.Parse(v[1]), y = int.Parse(v[2]), w = int.Parse(v[3]), h = int.Parse(v[4]);
            for (int i = x; i < x + w; i++)
            {
                for (int j = y; j < y + h; j++)
                {
                    AddNode(i, j);
                }
            }
            Vector3 center = new Vector3((x + (w - 1) * 0.5f) * fTravelScale, 0, (y + (h - 1) * 0.5f) * fTravelScale);
            float angle = v.Length > 5 ? float.Parse(v[5]) : 0;
            Control.assetManager.LoadAsset(new ModuleRequest(v[0], parent, center, angle), Resource.SCENE_DIR);
        }
        NavNode born = GetNode(iBornX, iBornY);
        bornPos = born != null ? born.pos : parent.position;
    }

    void AddNode(int x, int y)
    {
        if (nodes.ContainsKey(Key(x, y)))
        {
            return;
        }
        NavNode node = new NavNode();
        node.point = new Vector2(x, y);
        node.size = fTravelScale;
        node.pos = scene_root.position + new Vector3(x * fTravelScale, 0, y * fTravelScale);
        Utils.GetTerrainPos(ref node.pos);
        nodes.Add(Key(x, y), node);
        iMinX = Mathf.Min(iMinX, x);
        iMinY = Mathf.Min(iMinY, y);
        iMaxX = Mathf.Max(iMaxX, x);
        iMaxY = Mathf.Max(iMaxY, y);
    }

    static long Key(int x, int y)
    {
        return ((long)x << 32) + (uint)y;
    }

    NavNode GetNode(int x, int y)
    {
        NavNode node;
        nodes.TryGetValue(Key(x, y), out node);
        return node;
    }

    /// <summary>
    /// Forgets the built layer: its nodes, the map and the way being walked. The units belong to
    /// the scene core, which frees them.
    /// </summary>
    public void FreeScene()
    {
        nodes.Clear();
        explored.Clear();
        way_points.Clear();
        isWalking = false;
        player_node = null;
        scene_root = null;
        other_units.Clear();
        mark_tex.Clear();
        marked_chest = null;
        big_map = false;
        showMark = true;
        BossBornTrigger.boss = null;
    }

    /// <summary>
    /// Queues the units of the layer on their nodes, as first arrivals of the scene: the layout's
    /// own, or those a saved layer kept (details is then a ContinueLayerDetails).
    /// </summary>
    public void BuildUnits(LayerDetails details)
    {
        if (allTrap == null)
        {
            LoadTriggerDataFromDat();
        }
        ContinueLayerDetails saved = details as ContinueLayerDetails;
        List<ContinueUnitDetails> list = saved != null ? saved.units : units;
        foreach (ContinueUnitDetails u in list)
        {
            NavNode node = GetNode((int)u.point.x, (int)u.point.y);
            if (node == null || node.Trigger != null)
            {
                continue;
            }
            MilitaryBornSync mbs = CreateUnit((ETriggerType)u.iType, u.parms, node);
            if (mbs == null)
            {
                continue;
            }
            mbs.linkNode = node;
            // The node is held from now on, so no later unit or walk takes it before the spawn
            // says whether it stays walkable. A unit bigger than a cell holds the cells around it.
            node.State = ENodeStatus.EUnit;
            if (mbs.fSize > 1f)
            {
                node.shareNode = new List<NavNode>();
                foreach (NavNode n in Around(node))
                {
                    if (n.Trigger == null)
                    {
                        n.Trigger = node.Trigger;
                        n.State = ENodeStatus.EUnit;
                        node.shareNode.Add(n);
                    }
                }
            }
            Control.assetManager.SetFirstBornAsset(mbs);
        }
    }

    /// <summary>
    /// The spawn and the trigger of one unit on node: values are the ones SaveContinueLayerDetails
    /// writes for its type. Null when the unit cannot be made (an unknown id).
    /// </summary>
    MilitaryBornSync CreateUnit(ETriggerType type, string[] values, NavNode node)
    {
        int realId = iNextRealId++;
        MilitaryBornSync mbs;
        switch (type)
        {
            case ETriggerType.EColliection:
                {
                    int smallType = int.Parse(values[3]);
                    if (smallType == (int)ECollectionType.EBossTrigger)
                    {
                        node.Trigger = new BossBornTrigger(int.Parse(values[0]), int.Parse(values[1]), values[2]);
                    }
                    else
                    {
                        node.Trigger = new ColliectionTrigger(int.Parse(values[0]), int.Parse(values[1]), values[2]);
                    }
                    mbs = CreateCollection(realId, values[2], smallType, node);
                    mbs.fSize = float.Parse(values[4]);
                    break;
                }
            case ETriggerType.ETrap:
                {
                    Trap trap;
                    if (!allTrap.TryGetValue(int.Parse(values[0]), out trap))
                    {
                        return null;
                    }
                    node.Trigger = new TrapTrigger(trap);
                    mbs = CreateCollection(realId, trap.strModel, (int)ECollectionType.ETrap, node);
                    mbs.iBaseId = trap.iId;
                    mbs.strName = trap.strName;
                    mbs.iCamp = 1;
                    mbs.iMinAttack = trap.iMinAttack;
                    mbs.iMaxAttack = trap.iMaxAttack;
                    mbs.skills = trap.skills;
                    mbs.strAiScript = string.Format("{0}.ai", trap.strModel);
                    foreach (int skill in trap.skills)
                    {
                        Control.skillManager.LoadSkillResData(skill, EAssetType.ENormal);
                    }
                    break;
                }
            case ETriggerType.ETravel:
                node.Trigger = new ITrigger(ETriggerType.ETravel);
                mbs = CreateCollection(realId, TRAVEL_MODEL, TRAVEL_SMALL_TYPE, node);
                break;
            case ETriggerType.ERune:
                {
                    Rune rune = ChapterManager.GetRune(int.Parse(values[0]));
                    if (rune == null)
                    {
                        return null;
                    }
                    node.Trigger = new RuneTrigger(rune);
                    mbs = CreateCollection(realId, RUNE_MODEL, (int)ECollectionType.ERune, node);
                    mbs.strName = rune.strName;
                    break;
                }
            case ETriggerType.EChests:
                {
                    TreasureChest chest;
                    if (!allChest.TryGetValue(int.Parse(values[0]), out chest))
                    {
                        return null;
                    }
                    ChestsTrigger trigger = new ChestsTrigger(chest);
                    trigger.hadTrigger = values.Length > 1 && values[1] == "1";
                    node.Trigger = trigger;
                    mbs = CreateCollection(realId, chest.strModel, chest.iSmallType, node);
                    mbs.iBaseId = chest.iId;
                    mbs.strName = chest.strName;
                    break;
                }
            case ETriggerType.EMonster:
                {
                    int monsterId = int.Parse(values[0]);
                    mbs = Control.monsterManager.CreateMonsterBornSync(monsterId, realId, node.pos, Vector3.zero);
                    if (mbs == null)
                    {
                        return null;
                    }
                    node.Trigger = new MonsterTrigger(monsterId);
                    break;
                }
            case ETriggerType.EOpenUI:
                {
                    int ui = int.Parse(values[0]);
                    // A used gild table is saved as -1: it comes back as the gild table.
                    string model = values[1] == "-1" ? ChapterManager.overgild_table_model : values[1];
                    node.Trigger = new OpenUITrigger(ui, model);
                    int smallType = ui == GUIDef.GUI_GildGUI ? GILD_TABLE_SMALL_TYPE : (ui == GUIDef.GUI_EnchantGUI ? ENCHANT_TABLE_SMALL_TYPE : 0);
                    mbs = CreateCollection(realId, model, smallType, node);
                    break;
                }
            default:
                return null;
        }
        return mbs;
    }

    static MilitaryBornSync CreateCollection(int realId, string model, int smallType, NavNode node)
    {
        MilitaryBornSync mbs = new MilitaryBornSync();
        mbs.iRealId = realId;
        mbs.strName = model;
        mbs.strModelName = model;
        mbs.bigType = EUnitType.ECollection;
        mbs.smallType = smallType;
        mbs.bornPos = node.pos;
        return mbs;
    }

    /// <summary>
    /// ti_xianjing.dat: short n; n × {int id, string name, string model, int minAttack, int
    /// maxAttack, string skills "id|id"}. ti_baoxiang.dat: short n; n × {int id, string name,
    /// string model, byte smallType, byte consumeType, int consumeValue, string award
    /// "templateId,count|…"}.
    /// </summary>
    static void LoadTriggerDataFromDat()
    {
        allTrap = new Dictionary<int, Trap>();
        FileIO file = new FileIO("ti_xianjing.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                Trap trap = new Trap();
                trap.iId = file.GetInt();
                trap.strName = file.GetString();
                trap.strModel = file.GetString();
                trap.iMinAttack = file.GetInt();
                trap.iMaxAttack = file.GetInt();
                trap.skills = PropsManager.ParseInts(file.GetString());
                allTrap[trap.iId] = trap;
            }
        }
        file.Close();

        allChest = new Dictionary<int, TreasureChest>();
        file = new FileIO("ti_baoxiang.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                TreasureChest chest = new TreasureChest();
                chest.iId = file.GetInt();
                chest.strName = file.GetString();
                chest.strModel = file.GetString();
                chest.iSmallType = file.GetByte();
                chest.Type = (EComsumeType)file.GetByte();
                chest.iComsumeValue = file.GetInt();
                chest.award = ChapterManager.ParseAward(file.GetString());
                allChest[chest.iId] = chest;
            }
        }
        file.Close();
    }
    #endregion

    #region 单位
    /// <summary>
    /// A unit entered the scene: it is shown on the map with the mark of its kind.
    /// </summary>
    public static void AddOtherUnit(DomeUnitCore unit)
    {
        other_units[unit.iRealId] = unit;
        mark_tex[unit.iRealId] = MarkTex(unit, false);
    }

    /// <summary>
    /// A unit left the layer. When it is the boss of the layer, the dungeon is completed.
    /// </summary>
    public static void RemoveUnit(int realId)
    {
        other_units.Remove(realId);
        mark_tex.Remove(realId);
        if (BossBornTrigger.boss != null && BossBornTrigger.boss.iRealId == realId)
        {
            BossBornTrigger.boss = null;
            Control.mySceneManager.DisplayCompleteFuben();
        }
    }

    /// <summary>
    /// A unit's trigger has been used (an opened chest): it is no longer waiting to be found and
    /// its mark turns gray.
    /// </summary>
    public static void TriggerUnit(DomeUnitCore unit)
    {
        Control.mySceneManager.RemoveTriggeredUnit(unit);
        if (marked_chest == unit)
        {
            marked_chest = null;
        }
        if (mark_tex.ContainsKey(unit.iRealId))
        {
            mark_tex[unit.iRealId] = MarkTex(unit, true);
        }
    }

    /// <summary>
    /// Gives every unit on the map the mark of its kind, gray when its trigger has been used (as
    /// after a saved layer is built again).
    /// </summary>
    public static void LoadMarkTex()
    {
        SceneLayout layout = MySceneManager.currSceneLayout;
        foreach (DomeUnitCore unit in other_units.Values)
        {
            if (unit.Transform == null)
            {
                continue;
            }
            NavNode node = layout == null ? null : layout.GetNavNodeInPos(unit.Transform.position);
            bool used = node != null && node.unitCore == unit && node.Trigger != null && node.Trigger.hadTrigger;
            mark_tex[unit.iRealId] = MarkTex(unit, used);
        }
    }

    /// <summary>
    /// The map flag of a unit: the player's own, else the one of its small type (none for traps,
    /// runes and such).
    /// </summary>
    static Texture2D MarkTex(DomeUnitCore unit, bool used)
    {
        int index = unit.iRealId == MySceneManager.sceneCore.LocalPlayerId ? 0 : unit.iSmallType;
        Texture2D[] flags = used ? CommonTexture.MinimapGrayFlag : CommonTexture.MinimapFlag;
        if (flags == null || index < 0 || index >= flags.Length)
        {
            return null;
        }
        return flags[index];
    }

    /// <summary>
    /// The nodes next to node (not across corners).
    /// </summary>
    List<NavNode> Around(NavNode node)
    {
        List<NavNode> list = new List<NavNode>();
        int x = (int)node.point.x, y = (int)node.point.y;
        NavNode n;
        if ((n = GetNode(x + 1, y)) != null) list.Add(n);
        if ((n = GetNode(x - 1, y)) != null) list.Add(n);
        if ((n = GetNode(x, y + 1)) != null) list.Add(n);
        if ((n = GetNode(x, y - 1)) != null) list.Add(n);
        return list;
    }

    public NavNode GetNavNodeInPos(Vector3 pos)
    {
        if (scene_root == null)
        {
            return null;
        }
        Vector3 local = pos - scene_root.position;
        return GetNode(Mathf.RoundToInt(local.x / fTravelScale), Mathf.RoundToInt(local.z / fTravelScale));
    }

    /// <summary>
    /// Each frame: when the player has stepped onto another node, what it can see is added to the
    /// map, and outside battle the units standing next to it are triggered, once each, the battle
    /// being entered from the node it came from.
    /// </summary>
    public void UpdatePlayerPos()
    {
        if (PlayerManager.currPlayerUnit == null || PlayerManager.currPlayerPos == null || scene_root == null)
        {
            return;
        }
        // While the bag is open the player's unit stands on the stage of its model, and it is put
        // back on its node when the bag closes: neither is a step.
        if (Control.guiManager.FindGUI(GUIDef.GUI_PackageGUI) != null)
        {
            return;
        }
        Vector3 pos = PlayerManager.currPlayerPos.CurrPosition;
        NavNode node = GetNavNodeInPos(pos);
        if (node == null || node == player_node)
        {
            return;
        }
        NavNode last = player_node;
        player_node = node;
        foreach (NavNode n in nodes.Values)
        {
            Vector3 way = n.pos - pos;
            way.y = 0;
            if (way.sqrMagnitude <= MySceneManager.VIEW_DIS * MySceneManager.VIEW_DIS)
            {
                explored.Add(n);
            }
        }
        if (MySceneManager.sceneCore.isInBattle || PlayerManager.currPlayerUnit.IsDead)
        {
            return;
        }
        List<NavNode> around = Around(node);
        around.Add(node);
        List<ITrigger> fired = new List<ITrigger>();
        foreach (NavNode n in around)
        {
            if (n.State != ENodeStatus.EUnit || n.unitCore == null || n.Trigger == null || fired.Contains(n.Trigger))
            {
                continue;
            }
            fired.Add(n.Trigger);
            curr_enter_battle_pos = last != null ? last.pos : pos;
            n.Trigger.OnTrigger(n.unitCore);
        }
    }

    /// <summary>
    /// The chest the chest-finding power found is shown on the map.
    /// </summary>
    public void MarkUnTriggerChestUnit(DomeUnitCore unit)
    {
        marked_chest = unit;
    }

    /// <summary>
    /// The map is closed: the found chest stays on the map as a place already seen.
    /// </summary>
    public void RemoveUnTriggerChestMark()
    {
        if (marked_chest == null)
        {
            return;
        }
        NavNode node = GetNavNodeInPos(marked_chest.Transform.position);
        if (node != null)
        {
            explored.Add(node);
        }
        marked_chest = null;
    }

    /// <summary>
    /// A walkable node other than the one at pos, picked at random (pos itself when there is none).
    /// </summary>
    public Vector3 GetRandomNodePos(Vector3 pos)
    {
        NavNode here = GetNavNodeInPos(pos);
        List<NavNode> free = new List<NavNode>();
        foreach (NavNode n in nodes.Values)
        {
            if (n.State == ENodeStatus.EBlank && n.unitCore == null && n != here)
            {
                free.Add(n);
            }
        }
        if (free.Count < 1)
        {
            return pos;
        }
        return free[Random.Range(0, free.Count)].pos;
    }
    #endregion

    #region 寻路
    /// <summary>
    /// Walks the player from from to to along the nodes, going round the units in the way. When
    /// to is taken by a unit the walk ends next to it. Once there the player faces faceDir, unless
    /// it is zero.
    /// </summary>
    public void WayToPoint(Vector3 from, Vector3 to, Vector3 faceDir = default(Vector3))
    {
        NavNode start = GetNavNodeInPos(from);
        NavNode goal = GetNavNodeInPos(to);
        if (goal == null)
        {
            goal = NearestNode(to);
        }
        if (start == null || goal == null)
        {
            return;
        }
        List<NavNode> path = FindPath(start, goal);
        if (path == null)
        {
            return;
        }
        way_points.Clear();
        foreach (NavNode n in path)
        {
            way_points.Enqueue(n.pos);
        }
        way_face_dir = faceDir;
        MoveToNext();
    }

    NavNode NearestNode(Vector3 pos)
    {
        NavNode nearest = null;
        float best = float.MaxValue;
        foreach (NavNode n in nodes.Values)
        {
            Vector3 way = n.pos - pos;
            way.y = 0;
            if (way.sqrMagnitude < best)
            {
                best = way.sqrMagnitude;
                nearest = n;
            }
        }
        return nearest;
    }

    /// <summary>
    /// The nodes to walk through from start (left out) to goal, or to a walkable node next to goal
    /// when a unit takes it: the shortest way over walkable nodes. Null when there is none.
    /// </summary>
    List<NavNode> FindPath(NavNode start, NavNode goal)
    {
        HashSet<NavNode> ends = new HashSet<NavNode>();
        if (goal.State == ENodeStatus.EBlank)
        {
            ends.Add(goal);
        }
        else
        {
            foreach (NavNode n in Around(goal))
            {
                if (n.State == ENodeStatus.EBlank || n == start)
                {
                    ends.Add(n);
                }
            }
        }
        Dictionary<NavNode, NavNode> from = new Dictionary<NavNode, NavNode>();
        Queue<NavNode> open = new Queue<NavNode>();
        from[start] = null;
        open.Enqueue(start);
        while (open.Count > 0)
        {
            NavNode node = open.Dequeue();
            if (ends.Contains(node))
            {
                List<NavNode> path = new List<NavNode>();
                for (NavNode n = node; n != start; n = from[n])
                {
                    path.Insert(0, n);
                }
                // Already there: the player steps to the middle of its node.
                if (path.Count == 0)
                {
                    path.Add(start);
                }
                return path;
            }
            foreach (NavNode n in Around(node))
            {
                if (n.State == ENodeStatus.EBlank && !from.ContainsKey(n))
                {
                    from[n] = node;
                    open.Enqueue(n);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Walks to the next node of the way, or, at its end, turns to the asked facing. False when
    /// the way is done.
    /// </summary>
    bool MoveToNext()
    {
        if (way_points.Count == 0)
        {
            isWalking = false;
            if (way_face_dir.sqrMagnitude > 0)
            {
                PlayerManager.currPlayerUnit.TurnToDir(way_face_dir);
            }
            return false;
        }
        way_target = way_points.Dequeue();
        isWalking = true;
        MySceneManager.sceneCore.ReceiveMoveInput(PlayerManager.currPlayerPos.CurrPosition, way_target, EMoveType.EWalk, false);
        return true;
    }

    /// <summary>
    /// The player finished a walk (PositionComponent.OnFinishMoveToGoal): having reached the node
    /// it was walking to, it goes on to the next one. A battle or the joystick ends the way; a
    /// walk that ended elsewhere (another one took over, maybe close by) leaves it: a walk arrives
    /// within 0.1 of its goal (PositionComponent). Returns -1 when the player stays.
    /// </summary>
    public static int OnMoveToNavPoint()
    {
        SceneLayout layout = MySceneManager.currSceneLayout;
        if (layout == null || !layout.isWalking)
        {
            return -1;
        }
        if (MySceneManager.sceneCore.isInBattle || (InputManager.moveJoystick != null && InputManager.moveJoystick.position.sqrMagnitude > 0))
        {
            layout.way_points.Clear();
            layout.isWalking = false;
            return -1;
        }
        Vector3 way = layout.way_target - PlayerManager.currPlayerPos.CurrPosition;
        way.y = 0;
        if (way.magnitude > layout.fTravelScale * 0.1f)
        {
            return -1;
        }
        return layout.MoveToNext() ? 1 : -1;
    }
    #endregion

    #region 地图
    /// <summary>
    /// Where the map is drawn: on the area of a screen (the small map of the dungeon screen, mini,
    /// or the map screen, whose zoom button btn is kept clear). The game's canvases are screen
    /// overlays, so canvas units are screen pixels.
    /// </summary>
    public static void InitDrawArea(Canvas canvas, RectTransform area, RectTransform btn, bool mini)
    {
        draw_area = area;
        draw_btn = btn;
        draw_mini = mini;
        big_map = false;
    }

    /// <summary>
    /// The map screen shows the whole layer, or (big) twice as close around the player.
    /// </summary>
    public static void ScaleMap(bool big)
    {
        big_map = big;
    }

    static Rect GuiRect(RectTransform rt)
    {
        Rect r = Utils.GetScreenRect(null, rt, Camera.main);
        return new Rect(r.x, Screen.height - r.y - r.height, r.width, r.height);
    }

    /// <summary>
    /// Draws the marks of the units on the map: the player, and the units on nodes it has seen
    /// (the found chest wherever it is), placed by their cells and kept inside the area.
    /// </summary>
    public void DrawMap()
    {
        if (draw_area == null || !draw_area.gameObject.activeSelf || nodes.Count == 0)
        {
            return;
        }
        Rect area = GuiRect(draw_area);
        Rect btn = draw_btn != null ? GuiRect(draw_btn) : new Rect(0, 0, 0, 0);
        Vector3 player = PlayerManager.currPlayerPos != null ? PlayerManager.currPlayerPos.CurrPosition : bornPos;
        Vector2 center;
        float cell;
        if (draw_mini || big_map)
        {
            Vector3 local = player - scene_root.position;
            center = new Vector2(local.x / fTravelScale, local.z / fTravelScale);
            cell = draw_mini ? area.width / (MINI_MAP_CELLS * 2 + 1) : Mathf.Min(area.width / (iMaxX - iMinX + 1), area.height / (iMaxY - iMinY + 1)) * 2;
        }
        else
        {
            center = new Vector2((iMinX + iMaxX) * 0.5f, (iMinY + iMaxY) * 0.5f);
            cell = Mathf.Min(area.width / (iMaxX - iMinX + 1), area.height / (iMaxY - iMinY + 1));
        }
        foreach (KeyValuePair<int, Texture2D> mark in mark_tex)
        {
            DomeUnitCore unit;
            if (mark.Value == null || !other_units.TryGetValue(mark.Key, out unit) || unit.Transform == null)
            {
                continue;
            }
            Vector3 pos = unit.Transform.position;
            bool seen = unit == PlayerManager.currPlayerUnit || unit == marked_chest || explored.Contains(GetNavNodeInPos(pos));
            if (!seen)
            {
                continue;
            }
            Vector3 local = pos - scene_root.position;
            float size = unit == marked_chest ? MARK_SIZE * 2 : MARK_SIZE;
            Rect rect = new Rect(area.center.x + (local.x / fTravelScale - center.x) * cell - size * 0.5f,
                area.center.y - (local.z / fTravelScale - center.y) * cell - size * 0.5f, size, size);
            if (!area.Contains(rect.center) || rect.Overlaps(btn))
            {
                continue;
            }
            GUI.DrawTexture(rect, mark.Value);
        }
    }
    #endregion

    /// <summary>
    /// Asks for a module's model and puts it under the scene root when it comes, unless the layer
    /// has gone meanwhile.
    /// </summary>
    private class ModuleRequest : IAssetEvent
    {
        private Transform parent;
        private Vector3 localPos;
        private float fAngle;

        public ModuleRequest(string module, Transform parent, Vector3 localPos, float angle)
            : base(module)
        {
            this.parent = parent;
            this.localPos = localPos;
            fAngle = angle;
        }

        public override bool OnAssetLoad(Asset asset)
        {
            if (parent == null || asset.main_asset == null)
            {
                return false;
            }
            GameObject go = Object.Instantiate(asset.main_asset) as GameObject;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPos;
            go.transform.localRotation = Quaternion.Euler(0, fAngle, 0);
            return true;
        }

        public override void OnAssetLoadFailed(string error)
        {
            Debuger.LogWarning(string.Format("SceneLayout: module {0} {1}", AssetName, error));
        }
    }
}
