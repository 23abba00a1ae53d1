/*
 * Drives a battle info panel for a fight against one monster. InitAttr binds the panel to a
 * target, starts AI control on both units, fills the stat texts, builds skill and element rows,
 * and hooks the monster's attribute and element callbacks. Action runs each frame to tick the flee
 * countdown, the skill rows, an auto-collapse timer and the background height tween. Free undoes
 * InitAttr and should run before the next InitAttr. The flee button, the toggle handler and Action
 * share startFlee, fStartTime and status.
 */
using System;
using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;
using UnityEngine.UI;

public class UIFightInfoItem : UIBaseItem
{
	/// <summary>
	/// Indexed by the fAttackInterval value after SetAttr clamps it to 0..2, so the array must keep
	/// exactly three entries.
	/// </summary>
	private string[] StringAttackInter = new string[3]
	{
		S._("慢速"),
		S._("中速"),
		S._("快速")
	};

	private Button btnFlee;

	private Image imag_flee;

	private UILayoutGroup skillElemLayout;

	private UILayoutGroup skillLayout;

	private UILayoutGroup elementAttrLayout;

	private List<UISkillDataItem> skillItems;

	private List<UIElementAttrItem> elementAttrItems;

	/// <summary>
	/// startFlee is -1 while no flee is running; otherwise it holds the Time.time of the press. The
	/// button guard, Action and Free all test it against -1.
	/// </summary>
	private float startFlee = -1f, FLEE_TIME = 3f;

	public DomeUnitCore monster;

	private Toggle tg_show_all_attr;

	private RectTransform bg_rt;

	private Vector2 origionSize;

	private Transform canHideAttr;

	private Text txt_attack_value;

	private Text txt_defense_value;

	private Text txt_attack_attr_value;

	private Text txt_hp_value;

	private Image imag_hp;

	private Image imag_weakness;

	private Text txt_attack_name;

	private Text txt_defense_name;

	private Text txt_weakness_name;

	private Text txt_name_value;

	private Text txt_weakness_value;

	/// <summary>
	/// Seconds after fStartTime before Action collapses the attributes on its own; -1 marks that
	/// this has already happened.
	/// </summary>
	private float fShowTime = 2f;

	private int iMinAttack;

	private int iMaxAttack;

	private float iCurrHp;

	private float iMaxHp;

	/// <summary>
	/// Static, so other code can read it without an instance; InitAttr sets it to the normalized
	/// vector from the player to the monster.
	/// </summary>
	public static Vector3 curr_target_dir;

	public static EDriections driection;

	private List<UISkillElemItem> skillElemList;

	private UIFubenInfoItem.EState status;

	private float per;

	/// <summary>
	/// fStartY and fEnnY are the start and end heights of the background tween. fStartTime also
	/// anchors the auto-collapse timer, so using the toggle postpones that collapse.
	/// </summary>
	private float fStartY, fStartTime, fEnnY, MOVE_TIME = 0.5f;

	public UIFightInfoItem(IGUI gui, Transform trans)
		: base(gui, trans)
	{
		canHideAttr = GameTools.GetComponent<Transform>(trans, "Trans_can_hide");
		txt_name_value = GameTools.GetComponent<Text>(trans, "Txt_guaiwumingcheng");
		txt_hp_value = GameTools.GetComponent<Text>(trans, "Txt_shengmingzhi");
		txt_attack_name = GameTools.GetComponent<Text>(canHideAttr, "Txt_gongji");
		if ((bool)txt_attack_name)
		{
			txt_attack_name.text = S._("攻击:");
		}
		txt_defense_name = GameTools.GetComponent<Text>(canHideAttr, "Txt_fangyu");
		if ((bool)txt_defense_name)
		{
			txt_defense_name.text = S._("防御:");
		}
		txt_weakness_name = GameTools.GetComponent<Text>(canHideAttr, "Txt_ruodian");
		if ((bool)txt_weakness_name)
		{
			txt_weakness_name.text = S._("弱点:");
		}
		imag_hp = GameTools.GetComponent<Image>(trans, "Img_xuetiao");
		imag_weakness = GameTools.GetComponent<Image>(canHideAttr, "Img_ruodiantubiao");
		txt_attack_value = GameTools.GetComponent<Text>(canHideAttr, "Txt_gongjizhi");
		txt_defense_value = GameTools.GetComponent<Text>(canHideAttr, "Txt_fangyuzhi");
		txt_attack_attr_value = GameTools.GetComponent<Text>(canHideAttr, "Txt_gongsu");
		txt_weakness_value = GameTools.GetComponent<Text>(canHideAttr, "Txt_ruodianwuzhi");
		skillElemLayout = GameTools.GetComponent<UILayoutGroup>(trans, "Elem_List");
		elementAttrLayout = GameTools.GetComponent<UILayoutGroup>(canHideAttr, "ElementAttrList");
		GameTools.GetComponent<Text>(trans, "Txt_taopao").text = S._("逃跑");
		btnFlee = GameTools.GetComponent<Button>(trans, "Btn_taopao");
		imag_flee = GameTools.GetComponent<Image>(trans, "Img_taopaotiao");
		skillLayout = GameTools.GetComponent<UILayoutGroup>(trans, "SkillList");
		tg_show_all_attr = GameTools.GetComponent<Toggle>(trans, "Tg_all_attr");
		bg_rt = GameTools.GetComponent<RectTransform>(trans, "Img_zhandoudikuang");
		// Captured once here as the expanded size; the opening tween targets its height and Free
		// restores it.
		origionSize = bg_rt.sizeDelta;
		skillElemList = new List<UISkillElemItem>();
		skillItems = new List<UISkillDataItem>();
		elementAttrItems = new List<UIElementAttrItem>();
		btnFlee.onClick.RemoveAllListeners();
		btnFlee.onClick.AddListener(delegate
		{
			// Repeated clicks during a running flee do nothing.
			if (startFlee != -1f)
			{
				return;
			}
			for (int i = 0; i < skillItems.Count; i++)
			{
				skillItems[i].SetCold(1f, -1);
			}
			PlayerManager.currPlayerUnit.Action.ResetStatus();
			if (PlayerManager.currPlayerUnit.AI != null)
			{
				PlayerManager.currPlayerUnit.AI.Reset();
			}
			PlayerManager.currPlayerUnit.Action.PlaySpecifiedAnimation("paobu1");
			startFlee = Time.time;
			// Turns the player unit to face the opposite of the player position's current forward
			// before ending its AI control.
			PlayerManager.currPlayerUnit.TurnToDir(-PlayerManager.currPlayerPos.Transform.forward);
			PlayerManager.currPlayerUnit.EndAiControl();
			// Disabling the Button component blocks further clicks until InitAttr sets it back to
			// enabled.
			btnFlee.enabled = false;
		});
		tg_show_all_attr.onValueChanged.RemoveAllListeners();
		tg_show_all_attr.onValueChanged.AddListener(OnTogPropsChanged);
		// This is an assignment, not +=, so only the most recently constructed panel receives
		// attack cooldown calls.
		MySceneManager.sceneCore.localPlayAttackDelegate = ColdSkill;
	}

	/// <summary>
	/// Keeps one element row per iAffairRefid. An add with TexId &lt;= 0 is ignored; an add for an
	/// id already listed only updates its count; any other add creates a row. A remove frees the
	/// first row with that id and does nothing if none matches.
	/// </summary>
	private void OnElemModify(ElemImplement elem, bool add)
	{
		if (add)
		{
			if (elem.TexId <= 0)
			{
				return;
			}
			if (skillElemList.Count > 0)
			{
				for (int i = 0; i < skillElemList.Count; i++)
				{
					if (skillElemList[i].iElemId == elem.iAffairRefid)
					{
						skillElemList[i].ModifyCount(elem.OverlayTime);
						return;
					}
				}
			}
			UISkillElemItem uISkillElemItem = new UISkillElemItem(skillElemLayout.AddItem().transform);
			uISkillElemItem.InitAttr(elem.iAffairRefid, Resource.GetResourceName(elem.TexId), elem.OverlayTime);
			skillElemList.Add(uISkillElemItem);
		}
		else
		{
			if (skillElemList.Count <= 0)
			{
				return;
			}
			for (int j = 0; j < skillElemList.Count; j++)
			{
				if (skillElemList[j].iElemId == elem.iAffairRefid)
				{
					skillElemList[j].Free();
					skillElemList.RemoveAt(j);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The empty loop body is intended: the loop stops at the first skill row whose SetCold returns
	/// true. If no row accepts, nothing changes.
	/// </summary>
	private void ColdSkill(int id, float time, int type = 0)
	{
		for (int i = 0; i < skillItems.Count && !skillItems[i].SetCold(id, time, type); i++)
		{
		}
	}

	public void InitAttr(DomeUnitCore target)
	{
		monster = target;
		// Assigned rather than added, so it replaces any earlier handler on this monster.
		monster.CombatPart.onElemModify = OnElemModify;
		monster.StartAiControl();
		PlayerManager.currPlayerUnit.StartAiControl();
		txt_name_value.text = target.strName;
		curr_target_dir = (target.Position.CurrPosition - PlayerManager.currPlayerPos.CurrPosition).normalized;
		// Current HP is set before max HP, so the first call may divide by a max from an earlier
		// fight, or get 0 with no fight. The second call fixes the bar: 300 current with a max of
		// 500 gives a fill of 0.6.
		SetAttr(EnumAttrType.iCurrHp, monster.CombatPart.iCurrHp);
		SetAttr(EnumAttrType.iMaxHp, monster.CombatPart.iMaxHp);
		SetAttr(EnumAttrType.iMinAttack, monster.CombatPart.iMinAttack);
		SetAttr(EnumAttrType.iMaxAttack, monster.CombatPart.iMaxAttack);
		SetAttr(EnumAttrType.fAttackInterval, monster.CombatPart.fAttackInterval);
		SetAttr(EnumAttrType.iDefense, monster.CombatPart.iDefense);
		SetAttr(EnumAttrType.iWeakness, monster.CombatPart.iWeakness);
		// Free removes this subscription; calling InitAttr twice without Free would subscribe
		// twice.
		monster.CombatPart.CombatAttrChangeDelegate += AttrChangeDelegate;
		// Rows from earlier fights are not freed here; Free is expected to have released them.
		skillItems = new List<UISkillDataItem>();
		if (PlayerManager.CurrSkillList != null)
		{
			// Starting at index 1 means the first entry of CurrSkillList never gets a row. Entries
			// with bigType 1 or smallType 2 are also skipped.
			for (int i = 1; i < PlayerManager.CurrSkillList.Count; i++)
			{
				if (PlayerManager.CurrSkillList[i].bigType != 1 && PlayerManager.CurrSkillList[i].smallType != 2)
				{
					skillItems.Add(new UISkillDataItem(uiLayout, skillLayout.AddItem().transform, PlayerManager.CurrSkillList[i]));
				}
			}
		}
		InitElementAttr(target.CombatPart);
		startFlee = -1f;
		imag_flee.fillAmount = 1f;
		btnFlee.enabled = true;
		// The full attribute block collapses about one second after InitAttr unless the toggle is
		// used first.
		fShowTime = 1f;
		fStartTime = Time.time;
	}

	/// <summary>
	/// Adds one row per element with a positive attack or defense, in the fixed order of icon
	/// indexes 0 to 4. An element whose two values are both zero or less gets no row.
	/// </summary>
	private void InitElementAttr(CombatPartComponent fightAttr)
	{
		elementAttrItems = new List<UIElementAttrItem>();
		if (fightAttr.iMetallicityAttack > 0 || fightAttr.iMetallicityDefense > 0)
		{
			elementAttrItems.Add(new UIElementAttrItem(uiLayout, elementAttrLayout.AddItem().transform));
			elementAttrItems[elementAttrItems.Count - 1].InitAttr(CommonTexture.ElementAttackIcon[0], CommonTexture.ElementDefenseIcon[0], fightAttr.iMetallicityAttack, fightAttr.iMetallicityDefense);
		}
		if (fightAttr.iWoodAttack > 0 || fightAttr.iWoodDefense > 0)
		{
			elementAttrItems.Add(new UIElementAttrItem(uiLayout, elementAttrLayout.AddItem().transform));
			elementAttrItems[elementAttrItems.Count - 1].InitAttr(CommonTexture.ElementAttackIcon[1], CommonTexture.ElementDefenseIcon[1], fightAttr.iWoodAttack, fightAttr.iWoodDefense);
		}
		if (fightAttr.iAirresAttack > 0 || fightAttr.iAirresDefense > 0)
		{
			elementAttrItems.Add(new UIElementAttrItem(uiLayout, elementAttrLayout.AddItem().transform));
			elementAttrItems[elementAttrItems.Count - 1].InitAttr(CommonTexture.ElementAttackIcon[2], CommonTexture.ElementDefenseIcon[2], fightAttr.iAirresAttack, fightAttr.iAirresDefense);
		}
		if (fightAttr.iFireAttack > 0 || fightAttr.iFireDefense > 0)
		{
			elementAttrItems.Add(new UIElementAttrItem(uiLayout, elementAttrLayout.AddItem().transform));
			elementAttrItems[elementAttrItems.Count - 1].InitAttr(CommonTexture.ElementAttackIcon[3], CommonTexture.ElementDefenseIcon[3], fightAttr.iFireAttack, fightAttr.iFireDefense);
		}
		if (fightAttr.iSoilAttack > 0 || fightAttr.iSoilDefense > 0)
		{
			elementAttrItems.Add(new UIElementAttrItem(uiLayout, elementAttrLayout.AddItem().transform));
			elementAttrItems[elementAttrItems.Count - 1].InitAttr(CommonTexture.ElementAttackIcon[4], CommonTexture.ElementDefenseIcon[4], fightAttr.iSoilAttack, fightAttr.iSoilDefense);
		}
	}

	/// <summary>
	/// Min/max attack and current/max HP are cached so that setting either half redraws the pair.
	/// Attribute types without a case are ignored.
	/// </summary>
	private void SetAttr(EnumAttrType attrType, int value)
	{
		switch (attrType)
		{
		case EnumAttrType.iWeakness:
			if (value <= 0)
			{
				txt_weakness_value.enabled = true;
				txt_weakness_value.text = "--";
				imag_weakness.enabled = false;
				break;
			}
			// A value of 1 maps to icon 0; values past the array length show the last icon.
			value = Mathf.Clamp(value - 1, 0, CommonTexture.WeaknessIcon.Length - 1);
			txt_weakness_value.enabled = false;
			imag_weakness.enabled = true;
			imag_weakness.sprite = CommonTexture.WeaknessIcon[value];
			break;
		case EnumAttrType.iCurrHp:
			iCurrHp = value;
			// Without the guard a max of 0 would divide by zero; in that case the bar shows empty.
			imag_hp.fillAmount = ((iMaxHp > 0f) ? (iCurrHp / iMaxHp) : 0f);
			txt_hp_value.text = string.Format("{0}/{1}", iCurrHp, iMaxHp);
			break;
		case EnumAttrType.iMaxHp:
			iMaxHp = value;
			imag_hp.fillAmount = ((iMaxHp > 0f) ? (iCurrHp / iMaxHp) : 0f);
			txt_hp_value.text = string.Format("{0}/{1}", iCurrHp, iMaxHp);
			break;
		case EnumAttrType.iMinAttack:
			iMinAttack = value;
			txt_attack_value.text = string.Format("{0}-{1}", iMinAttack, iMaxAttack);
			break;
		case EnumAttrType.iMaxAttack:
			iMaxAttack = value;
			txt_attack_value.text = string.Format("{0}-{1}", iMinAttack, iMaxAttack);
			break;
		case EnumAttrType.fAttackInterval:
			// A value of 5 shows the same label as 2, and a negative value shows the label at
			// index 0.
			value = Mathf.Clamp(value, 0, 2);
			txt_attack_attr_value.text = string.Format("{0}", StringAttackInter[value]);
			break;
		case EnumAttrType.iDefense:
			txt_defense_value.text = string.Format("{0}", value);
			break;
		}
	}

	/// <summary>
	/// Only HP changes reach the panel. Current HP is applied before max HP, so the bar briefly
	/// uses the old max until the second call.
	/// </summary>
	private void AttrChangeDelegate(DomeUnitCore unit, EnumAttrType type, int curr, int max)
	{
		if (type == EnumAttrType.iCurrHp || type == EnumAttrType.iMaxHp)
		{
			SetAttr(EnumAttrType.iCurrHp, curr);
			SetAttr(EnumAttrType.iMaxHp, max);
		}
	}

	public override void Action()
	{
		if (startFlee != -1f)
		{
			// The flee bar drains over FLEE_TIME seconds from full; with FLEE_TIME 3, one and a
			// half seconds after pressing it shows half. Once it reaches zero the timer is reset
			// to -1 before raising EVENT_FLEE, so the event fires only once per flee.
			imag_flee.fillAmount = 1f - (Time.time - startFlee) / FLEE_TIME;
			if (imag_flee.fillAmount <= 0f)
			{
				startFlee = -1f;
				uiLayout.GUIEvent(MainGUI.EVENT_FLEE);
			}
		}
		for (int i = 0; i < skillItems.Count; i++)
		{
			skillItems[i].Action();
		}
		// Runs once: setting isOn to false fires OnTogPropsChanged if the toggle was on, and that
		// starts the closing tween.
		if (fShowTime != -1f && Time.time - fStartTime > fShowTime)
		{
			fShowTime = -1f;
			tg_show_all_attr.isOn = false;
		}
		switch (status)
		{
		case UIFubenInfoItem.EState.EOpening:
		case UIFubenInfoItem.EState.ECloseing:
			// per is the fraction of MOVE_TIME (0.5 s) that has passed. After 0.25 s per is 0.5,
			// so closing from a height of 300 toward 125 gives 212.5.
			per = (Time.time - fStartTime) / MOVE_TIME;
			if (per >= 1f)
			{
				if (status == UIFubenInfoItem.EState.ECloseing)
				{
					status = UIFubenInfoItem.EState.EClose;
				}
				else
				{
					status = UIFubenInfoItem.EState.EOpen;
					// Hidden attributes reappear only when opening finishes, whereas closing hides
					// them at the start in OnTogPropsChanged.
					canHideAttr.gameObject.SetActive(true);
				}
				// The toggle is hidden for the whole tween and shown again here, so it cannot be
				// flipped mid-animation.
				tg_show_all_attr.gameObject.SetActive(true);
				bg_rt.sizeDelta = new Vector2(origionSize.x, fEnnY);
			}
			else
			{
				bg_rt.sizeDelta = new Vector2(origionSize.x, Mathf.Lerp(fStartY, fEnnY, per));
			}
			break;
		}
	}

	/// <summary>
	/// Reverses InitAttr. It unhooks the delegate, refills the monster's HP, ends AI control, and
	/// exits battle for a living monster and for the player. It puts the player on standby if a
	/// flee was still counting down, frees every spawned row, and resets the panel to its expanded
	/// state.
	/// </summary>
	public override void Free()
	{
		monster.CombatPart.CombatAttrChangeDelegate -= AttrChangeDelegate;
		monster.CombatPart.SetAttribute(EnumAttrType.iCurrHp, monster.CombatPart.iMaxHp);
		monster.EndAiControl();
		PlayerManager.currPlayerUnit.EndAiControl();
		if (!monster.IsDead)
		{
			monster.CombatPart.ExitBattle();
		}
		PlayerManager.currPlayerFightAttr.ExitBattle();
		if (startFlee != -1f)
		{
			PlayerManager.currPlayerUnit.StandBy();
		}
		if (skillElemList.Count > 0)
		{
			for (int i = 0; i < skillElemList.Count; i++)
			{
				skillElemList[i].Free();
			}
		}
		if (skillItems.Count > 0)
		{
			for (int j = 0; j < skillItems.Count; j++)
			{
				skillItems[j].Free();
			}
		}
		if (elementAttrItems.Count > 0)
		{
			for (int k = 0; k < elementAttrItems.Count; k++)
			{
				elementAttrItems[k].Free();
			}
		}
		skillElemList.Clear();
		skillItems.Clear();
		elementAttrItems.Clear();
		canHideAttr.gameObject.SetActive(true);
		bg_rt.sizeDelta = origionSize;
		// Runs after the size reset. If the toggle was off, the opening tween it triggers starts
		// and ends at the full height.
		tg_show_all_attr.isOn = true;
	}

	/// <summary>
	/// The tween starts from the current height, so reversing mid-animation continues smoothly.
	/// Closing always targets a height of 125 and hides the extra attributes at once.
	/// </summary>
	private void OnTogPropsChanged(bool ok)
	{
		fStartY = bg_rt.sizeDelta.y;
		fStartTime = Time.time;
		if (!ok)
		{
			status = UIFubenInfoItem.EState.ECloseing;
			fEnnY = 125f;
			canHideAttr.gameObject.SetActive(false);
		}
		else
		{
			status = UIFubenInfoItem.EState.EOpening;
			fEnnY = origionSize.y;
		}
		tg_show_all_attr.gameObject.SetActive(false);
	}
}
