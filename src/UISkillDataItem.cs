/*
 * Skill button with an icon, an energy cost and a radial cooldown overlay. A press resets the
 * player's action status and AI, then sends the skill id and small type to the scene core. SetCold
 * starts the overlay, and Action shrinks it each frame until it empties. fStartColdTime -1 marks
 * no cooldown running, and cooldowns of the Manual type are not advanced by Action.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillDataItem : UIBaseItem
{
	private RawImage rimag_icon;
	private Image imag_cold;
	private Text text_cost;
	private Button btn_click;

	private float fStartColdTime = 0;
	private float fColdTime = 0;
	
	private int iColdType = 0;

	private SkillItem skillData;

	public UISkillDataItem(IGUI gui, Transform trans,SkillItem skill):base(gui,trans){
		skillData = skill;
		rimag_icon = GameTools.GetComponent<RawImage>(trans, "RImg_icon");
		rimag_icon.texture = Resource.GetIcon(skill.strIcon,60,60);
		imag_cold = GameTools.GetComponent<Image>(trans, "Img_cold");
		text_cost = GameTools.GetComponent<Text>(trans, "Txt_xiaohao");

		imag_cold.enabled = false;
		
		text_cost.text = skill.Comsume.ToString();
		
		btn_click = GameTools.GetComponent<Button>(trans, "Btn_click");
		btn_click.onClick.AddListener(()=>{
			// Without the skill's energy the press is refused, and the player is told so.
			if(PlayerManager.currPlayerFightAttr.iCurrEnergy < skillData.Comsume){
				Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new ComponentEngine.NormalPromptMsg(S._("能量不足"), Color.red, false));
				return;
			}
			PlayerManager.currPlayerUnit.Action.ResetStatus();
			
			if(PlayerManager.currPlayerUnit.AI != null){
				PlayerManager.currPlayerUnit.AI.Reset();
			}
			
			MySceneManager.sceneCore.ReceiveAttackInput(skillData.iId,skillData.smallType,false);
		});
	}

	//冷却计时
	public override void Action(){

		//进入自动战斗的时候不需要计时器 
		if(fStartColdTime == -1 || iColdType == (int)EColdEnum.Manual) return;
		// fillAmount falls from 1 to 0 over fColdTime. For example, with fColdTime 4, one second
		// gives 0.75.
		imag_cold.fillAmount = 1f - (Time.time - fStartColdTime) / fColdTime;
		if(imag_cold.fillAmount <= 0){
			imag_cold.enabled = false;
			// -1 stops further updates until the next SetCold.
			fStartColdTime = -1;			
		}
	}

	public void SetCold(float time,int type){
		iColdType = type;
		fColdTime = time;
		imag_cold.fillAmount = 1;
		fStartColdTime = Time.time;
		imag_cold.enabled = true;
	}

	/// <summary>
	/// Applies only when id matches this skill and returns false otherwise, so a caller can offer
	/// the same id to every item.
	/// </summary>
	public bool SetCold(int id,float time,int type)
	{
        if (skillData.iId != id)
        {
            return false;
        }
		
		this.iColdType = type;
		fColdTime = time;
		imag_cold.fillAmount = 1;
		fStartColdTime = Time.time;
		imag_cold.enabled = true;
		return true;
	}	
	/// <summary>
	/// Releases the icon by name, detaches the item and destroys its GameObject. base.Free is not
	/// called.
	/// </summary>
	public override void Free ()
	{
        Resource.FreeIcon(skillData.strIcon);

		trans.SetParent(null);
		Object.Destroy(gameObject);
	}
}
