using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 新手引导: the guide table, starting a guide when its trigger comes and its conditions hold,
/// and running its steps one after another. Only one guide runs at a time; a step that opens a
/// screen finishes when that screen closes.
/// </summary>
public class MyGuideManager
{
    /// <summary>How often each guide has run: "guideId,times|…".</summary>
    public const string KEY_GUIDE_STATE = "GUIDE_STATE";

    private List<MyGuide> allGuide = new List<MyGuide>();
    private MyGuide currGuide;
    private int iCurrStep;

    public bool IsGuiding
    {
        get { return currGuide != null; }
    }

    /// <summary>
    /// ti_yindao.dat: short n; n × {int guideId, string name, int maxTime, int counterFlag, string
    /// conditions "type#p1,p2|…", string trigger "type,param", string steps "type@p1#p2…|…"}.
    /// The run counts come from the record; those of daily guides (counterFlag 1) start again on a
    /// new day.
    /// </summary>
    public void LoadGuideDataFromDat(bool sameDay)
    {
        allGuide.Clear();
        FileIO file = new FileIO("ti_yindao.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                MyGuide g = new MyGuide();
                g.iGuideId = file.GetInt();
                string name = file.GetString();
                g.iMaxTime = file.GetInt();
                g.iCounterFlag = file.GetInt();
                g.ComputeConditions(file.GetString());
                g.ComputeTrigger(file.GetString());
                g.ComputeSteps(file.GetString(), name);
                allGuide.Add(g);
            }
        }
        file.Close();

        string state = PlayerPrefs.GetString(KEY_GUIDE_STATE);
        if (state == string.Empty)
        {
            return;
        }
        foreach (string info in state.Split('|'))
        {
            string[] kv = info.Split(',');
            MyGuide g = allGuide.Find(delegate (MyGuide m) { return m.iGuideId.ToString() == kv[0]; });
            if (g != null && (sameDay || g.iCounterFlag != 1))
            {
                g.iCurrTime = int.Parse(kv[1]);
            }
        }
    }

    public void SaveGuideState()
    {
        string state = string.Empty;
        foreach (MyGuide g in allGuide)
        {
            state += (state == string.Empty ? string.Empty : "|") + g.iGuideId + "," + g.iCurrTime;
        }
        PlayerPrefs.SetString(KEY_GUIDE_STATE, state);
    }

    /// <summary>
    /// Something happened (t with its parameter): while a guide runs, a closed screen may finish its
    /// step; otherwise the first guide with this trigger that may start starts. True when a guide
    /// took over. extra is not read.
    /// </summary>
    public bool TriggerGuide(MyGuide.ETrigger t, string parm, object extra = null)
    {
        if (currGuide != null)
        {
            OpenUIGuideStep step = currGuide.AllSteps[iCurrStep] as OpenUIGuideStep;
            int gui;
            if (t == MyGuide.ETrigger.ECloseGUI && step != null && int.TryParse(parm, out gui) && step.CheckUiClose(gui) == GuideEvent.EFinish)
            {
                step.isFinish = true;
                NextStep();
            }
            return false;
        }
        foreach (MyGuide g in allGuide)
        {
            if (g.Trigger != null && g.Trigger.Type == t && g.Trigger.Fir_parm == parm && StartGuide(g))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The scene asks for a guide by id.
    /// </summary>
    public bool DoGuide(int guideId)
    {
        MyGuide g = allGuide.Find(delegate (MyGuide m) { return m.iGuideId == guideId; });
        return g != null && StartGuide(g);
    }

    /// <summary>
    /// Starts a guide when guides are on, none runs, it has steps, has run fewer than its most
    /// times (0 = no limit) and its conditions hold.
    /// </summary>
    bool StartGuide(MyGuide g)
    {
        if (!Config.EnableGuide || currGuide != null || g.AllSteps == null || g.AllSteps.Count == 0)
        {
            return false;
        }
        if ((g.iMaxTime > 0 && g.iCurrTime >= g.iMaxTime) || !g.MeetTheConditions())
        {
            return false;
        }
        g.iCurrTime++;
        currGuide = g;
        iCurrStep = -1;
        NextStep();
        return true;
    }

    /// <summary>
    /// Starts the next step; steps that finish at once are passed over, and after the last one the
    /// guide ends.
    /// </summary>
    void NextStep()
    {
        MyGuide g = currGuide;
        for (iCurrStep++; iCurrStep < g.AllSteps.Count; iCurrStep++)
        {
            BaseGuideStep step = g.AllSteps[iCurrStep];
            if (step == null)
            {
                continue;
            }
            step.isStart = true;
            if (step.Start() != GuideEvent.EFinish)
            {
                return;
            }
            step.isFinish = true;
        }
        currGuide = null;
    }
}
