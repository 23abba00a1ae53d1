using ComponentEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating text over a unit: damage and healing numbers, notes and money. It drifts from the
/// unit's name point for SHOW_TIME seconds while fading out; the owner frees it once IsDone.
/// </summary>
public class UIBattlePromptItem : UIBaseItem
{
    private const float SHOW_TIME = 1f;
    private const float MOVE_SPEED = 60f;

    private Text txt_prompt;
    private Vector2 moveDir;
    private float fStartTime;
    private Color color;

    public bool IsDone = false;

    public UIBattlePromptItem(Transform trans)
        : base(null, trans)
    {
        txt_prompt = trans.GetComponent<Text>();
    }

    /// <summary>
    /// Damage is red with a minus, healing green (blue for energy, a negative skill type) with a
    /// plus; a critical hit is drawn half again as large. It drifts sideways away from the
    /// attacker.
    /// </summary>
    public void InitAttr(RectTransform parent, Vector2 pos, CombatPromptMsg msg, EDriections dir)
    {
        Color c;
        if (msg.isHurt)
        {
            c = Color.red;
        }
        else
        {
            c = msg.iSkillType < 0 ? Color.blue : Color.green;
        }
        if (msg.isCrit)
        {
            txt_prompt.fontSize = txt_prompt.fontSize * 3 / 2;
        }
        Show(parent, pos, (msg.isHurt ? "-" : "+") + msg.value, c, dir);
    }

    public void InitAttr(RectTransform parent, Vector2 pos, NormalPromptMsg msg)
    {
        Show(parent, pos, msg.value, msg.color, EDriections.ETop);
    }

    public void InitAttr(RectTransform parent, Vector2 pos, MoneyPromptMsg msg)
    {
        Show(parent, pos, "+" + msg.value, Color.white, EDriections.ETop);
    }

    void Show(RectTransform parent, Vector2 pos, string text, Color c, EDriections dir)
    {
        trans.SetParent(parent, false);
        trans.localPosition = pos;
        txt_prompt.text = text;
        color = c;
        txt_prompt.color = color;
        switch (dir)
        {
            case EDriections.ELeft:
                moveDir = new Vector2(-1, 0.5f);
                break;
            case EDriections.ERight:
                moveDir = new Vector2(1, 0.5f);
                break;
            default:
                moveDir = new Vector2(0, 1);
                break;
        }
        fStartTime = Time.time;
    }

    public override void Action()
    {
        float per = (Time.time - fStartTime) / SHOW_TIME;
        if (per >= 1)
        {
            IsDone = true;
            return;
        }
        trans.localPosition = trans.localPosition + (Vector3)(moveDir * MOVE_SPEED * Time.deltaTime);
        color.a = 1 - per;
        txt_prompt.color = color;
    }

    public override void Free()
    {
        trans.SetParent(null);
        GameObject.Destroy(gameObject);
    }
}
