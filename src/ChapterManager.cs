using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 章节管理: the town's setup, the chapter and rune tables, the chapters' states and awards, and
/// entering, continuing and leaving a chapter's layers.
/// </summary>
public class ChapterManager
{
    /// <summary>Chapter states: "refid,state,hadGetAward(1)|…".</summary>
    public const string KEY_CHAPTER_STATE = "CHAPTER_STATE";

    public static Chapter currChapter;
    /// <summary>Relives of this run plus one (1 until the player first relives).</summary>
    public static int iCurrReliveTime;
    /// <summary>Model of the gild table unit; a used one is saved without its effect.</summary>
    public static string overgild_table_model;

    private static List<Chapter> allChapter = new List<Chapter>();
    private static Dictionary<int, Rune> allRune = new Dictionary<int, Rune>();

    #region 读取dat
    /// <summary>
    /// ti_setup.dat: the town's camera (float angleX, angleY, height, dist), the born position
    /// (float x, y, z), string music, string overgild table model, string the free-diamond video's
    /// award ("templateId,count|…").
    /// </summary>
    public void LoadSetupInfo()
    {
        FileIO file = new FileIO("ti_setup.dat", true);
        if (file.CheckFile())
        {
            Control.InitCameraInfo = new float[] { file.GetFloat(), file.GetFloat(), file.GetFloat(), file.GetFloat() };
            Control.InitBornPos = new Vector3(file.GetFloat(), file.GetFloat(), file.GetFloat());
            Control.InitMusic = file.GetString();
            overgild_table_model = file.GetString();
            MainGUI.AdAwardDiamond = file.GetString();
        }
        file.Close();
    }

    /// <summary>
    /// ti_zhangjie.dat: short n; n × {int id, int mode, string name, string awardName, string award
    /// "templateId,count|…", string adAward "templateId,count", float light r,g,b, float fog r,g,b,
    /// int reliveConsume, short layers; layers × {int layerId, int layerIndex, int layoutId, string
    /// name, string music, float angleX, angleY, dist, height}}.
    /// ti_fuwen.dat: short n; n × {int id, string name, string bgIcon, string icon}.
    /// Every chapter starts closed; with a record its saved states are read.
    /// </summary>
    public void LoadAllChapterFromDat(bool isHadRecord)
    {
        allChapter.Clear();
        FileIO file = new FileIO("ti_zhangjie.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                Chapter c = new Chapter();
                c.iChapterId = file.GetInt();
                c.iMode = file.GetInt();
                c.strName = file.GetString();
                c.strAwardName = file.GetString();
                c.award = ParseAward(file.GetString());
                c.adAward = PropsManager.ParseInts(file.GetString().Replace(',', '|'));
                c.lightColor = new Color(file.GetFloat(), file.GetFloat(), file.GetFloat());
                c.fogColor = new Color(file.GetFloat(), file.GetFloat(), file.GetFloat());
                c.iReliveConsume = file.GetInt();
                int layers = file.GetShort();
                for (int j = 0; j < layers; j++)
                {
                    LayerDetails l = new LayerDetails();
                    l.iLayerId = file.GetInt();
                    l.iLayerIndex = file.GetInt();
                    l.iLayoutId = file.GetInt();
                    l.strName = file.GetString();
                    l.strMusic = file.GetString();
                    l.fCameraAngleX = file.GetFloat();
                    l.fCameraAngleY = file.GetFloat();
                    l.fCameraDis = file.GetFloat();
                    l.fCameraHeight = file.GetFloat();
                    c.layers.Add(l);
                }
                allChapter.Add(c);
            }
        }
        file.Close();

        allRune.Clear();
        file = new FileIO("ti_fuwen.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                Rune r = new Rune();
                r.iId = file.GetInt();
                r.strName = file.GetString();
                r.strBgIcon = file.GetString();
                r.strIcon = file.GetString();
                allRune[r.iId] = r;
            }
        }
        file.Close();

        if (isHadRecord)
        {
            string states = PlayerPrefs.GetString(KEY_CHAPTER_STATE);
            if (states != string.Empty)
            {
                foreach (string info in states.Split('|'))
                {
                    string[] v = info.Split(',');
                    Chapter c = GetChapter(long.Parse(v[0]));
                    if (c != null)
                    {
                        c.State = (EChapterState)int.Parse(v[1]);
                        c.hadGetAward = v[2] == "1";
                    }
                }
            }
        }
    }

    internal static int[][] ParseAward(string info)
    {
        List<int[]> list = new List<int[]>();
        int[] values = PropsManager.ParseInts(info.Replace(',', '|'));
        for (int i = 0; values != null && i + 1 < values.Length; i += 2)
        {
            list.Add(new int[] { values[i], values[i + 1] });
        }
        return list.ToArray();
    }
    #endregion

    public void SaveChapterState()
    {
        string states = string.Empty;
        foreach (Chapter c in allChapter)
        {
            states += (states == string.Empty ? string.Empty : "|") + string.Format("{0},{1},{2}", c.Refid, (int)c.State, c.hadGetAward ? 1 : 0);
        }
        PlayerPrefs.SetString(KEY_CHAPTER_STATE, states);
    }

    static Chapter GetChapter(long refid)
    {
        return allChapter.Find(delegate (Chapter c) { return c.Refid == refid; });
    }

    #region 章节状态
    /// <summary>
    /// State of a chapter id (its first mode listed); a chapter that does not exist is closed.
    /// </summary>
    public static EChapterState GetChapterState(int chapterId)
    {
        Chapter c = allChapter.Find(delegate (Chapter ch) { return ch.iChapterId == chapterId; });
        return c == null ? EChapterState.EClose : c.State;
    }

    public void ModifyChapterState(long chapterSubId, EChapterState state)
    {
        Chapter c = GetChapter(chapterSubId);
        if (c != null)
        {
            c.State = state;
        }
    }

    public static List<Chapter> GetChapterList(int mode)
    {
        return allChapter.FindAll(delegate (Chapter c) { return c.iMode == mode; });
    }

    public static int iFinishChapterCount
    {
        get { return allChapter.FindAll(delegate (Chapter c) { return c.State == EChapterState.EFinish; }).Count; }
    }

    /// <summary>
    /// The first chapter of mode 0, entered straight from the main screen before any is finished.
    /// </summary>
    public static Chapter FastChapter
    {
        get { return allChapter.Find(delegate (Chapter c) { return c.iMode == 0; }); }
    }

    public static Rune GetRune(int id)
    {
        Rune r;
        allRune.TryGetValue(id, out r);
        return r;
    }
    #endregion

    #region 奖励
    /// <summary>
    /// The first chapter of the mode whose award is not taken yet, or null.
    /// </summary>
    public static Chapter GetCurrAwardChapter(int mode)
    {
        return allChapter.Find(delegate (Chapter c) { return c.iMode == mode && c.award.Length > 0 && !c.hadGetAward; });
    }

    /// <summary>
    /// Gives the award of that chapter once it is finished and shows what it gave.
    /// </summary>
    public static void GetCurrChapterAward(int mode)
    {
        Chapter c = GetCurrAwardChapter(mode);
        if (c == null || c.State != EChapterState.EFinish)
        {
            return;
        }
        c.hadGetAward = true;
        List<UIPropTipsItem.PropTip> tips = new List<UIPropTipsItem.PropTip>();
        foreach (int[] a in c.award)
        {
            Props p = PropsManager.CreateProps(a[0], a[1]);
            if (p == null)
            {
                continue;
            }
            tips.Add(new UIPropTipsItem.PropTip(p));
            PropsManager.HandleGetProps(p, false, S._("章节奖励"));
        }
        Control.guiManager.OpenGUI(new GainPropsGUI(tips));
        Control.playerManager.SaveAllPlayerData();
    }

    /// <summary>
    /// Diamonds the next relive costs: the chapter's relive cost times the relives so far plus
    /// one.
    /// </summary>
    public static int GetReliveConsume()
    {
        return currChapter == null ? 0 : currChapter.iReliveConsume * Mathf.Max(1, iCurrReliveTime);
    }
    #endregion

    #region 进出章节
    /// <summary>
    /// Enters the first layer of an open chapter: the run starts from nothing and the dungeon
    /// scene loads. A closed or missing chapter is refused.
    /// </summary>
    public bool StartChapter(Chapter chapter)
    {
        if (chapter == null || chapter.State == EChapterState.EClose || chapter.layers.Count == 0)
        {
            return false;
        }
        currChapter = chapter;
        chapter.iCurrLayer = 0;
        iCurrReliveTime = 0;
        TempRecord.Init();
        Control.mySceneManager.toContinueDetails = null;
        Control.mySceneManager.LoginScene(Control.FUBEN_NULL);
        return true;
    }

    public bool StartChapter(int chapterId, int mode)
    {
        return StartChapter(GetChapter((((long)chapterId) << 32) + mode));
    }

    /// <summary>
    /// Enters the layer the saved run was left in; a run whose chapter is gone is given up.
    /// </summary>
    public void ContinueLastChapter()
    {
        ContinueLayerDetails details = Control.mySceneManager.LoadContinueLayerDetails();
        Chapter c = GetChapter(details.refid);
        int index = c == null ? -1 : c.layers.FindIndex(delegate (LayerDetails l) { return l.iLayerIndex == details.iLayerIndex; });
        if (index < 0)
        {
            Control.mySceneManager.toContinueDetails = null;
            Control.mySceneManager.HandleCurrChapterToGet(false);
            return;
        }
        currChapter = c;
        c.iCurrLayer = index;
        iCurrReliveTime = details.iReliveTime;
        Control.mySceneManager.LoginScene(Control.FUBEN_NULL);
    }

    /// <summary>
    /// Loads the chapter's next layer; past the last one the chapter is completed.
    /// </summary>
    public void GotoNextLayer()
    {
        if (currChapter == null)
        {
            return;
        }
        if (currChapter.iCurrLayer + 1 >= currChapter.layers.Count)
        {
            Control.mySceneManager.DisplayCompleteFuben();
            return;
        }
        currChapter.iCurrLayer++;
        Control.mySceneManager.toContinueDetails = null;
        Control.mySceneManager.LoginScene(Control.FUBEN_NULL);
    }

    /// <summary>
    /// The current chapter is finished: it is marked so, the next chapter of its mode opens, and
    /// the player is shown the harvest before going back to town.
    /// </summary>
    public void FinishChapter()
    {
        if (currChapter == null)
        {
            return;
        }
        currChapter.State = EChapterState.EFinish;
        List<Chapter> list = GetChapterList(currChapter.iMode);
        int next = list.IndexOf(currChapter) + 1;
        if (next < list.Count && list[next].State == EChapterState.EClose)
        {
            list[next].State = EChapterState.EOpen;
        }
        Control.guiManager.OpenGUI(new QuestionGUI(S._("恭喜通关!"), new FinishFasterChapterQuestion(), true));
    }
    #endregion
}
