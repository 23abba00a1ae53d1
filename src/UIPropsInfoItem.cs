/*
 * Shows one item's details: name, icon, quality frame, sell price, a lock toggle and its attribute
 * rows. The constructor finds the child widgets, adds a description Text styled like the name, and
 * hides everything until ModifyProps fills it in. ModifyProps stores the Props that the lock
 * buttons later change, then rebuilds both attribute layouts according to the item's big type. The
 * static GeneralMainAttr builds main-attribute rows, merging the min and max attack entries into
 * one row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPropsInfoItem : UIBaseItem 
{

	//属性
	private Text txt_name;
	private Text txt_sell_gold;
	private Button btn_lock;
	private Button btn_unlock;
	private UILayoutGroup mainAttrLayout;
	private UILayoutGroup assistAttrLayout;
	private RawImage icon;
	private Image quality_icon;
	private Image bg;
	private Image sell_icon;
	private Props props;
	private Text txt_des;
	private Image fenge_you;
	private Image fenge_zuo;

	/// <summary>
	/// Set once in the constructor; each ModifyProps call uses it to show or hide the price text
	/// and price icon.
	/// </summary>
	private bool showSellValue;

	public UIPropsInfoItem(IGUI gui, Transform trans):base(gui,trans){

		// Sell price widgets are shown only when this panel belongs to the mystery store.
		showSellValue = gui.iUiId == GUIDef.GUI_MysteryStoreGUI;

		fenge_you = GameTools.GetComponent<Image>(trans, "Img_fengefuyou");
		fenge_zuo = GameTools.GetComponent<Image>(trans, "Img_fengefuzuo");

		fenge_you.enabled = false;
		fenge_zuo.enabled = false;

		bg = GameTools.GetComponent<Image>(trans, "Img_tubiaodikuang");
		sell_icon = GameTools.GetComponent<Image>(trans, "Img_maichujiage");
		icon = GameTools.GetComponent<RawImage> (trans, "RImg_zhuangbeikuang");
		quality_icon = GameTools.GetComponent<Image>(trans, "Img_quality_icon");
		txt_name = GameTools.GetComponent<Text> (trans, "Txt_zhaungbeimingcheng");
		txt_sell_gold = GameTools.GetComponent<Text> (trans, "Txt_maichujiage");
		btn_unlock = GameTools.GetComponent<Button>(trans, "Btn_weishangsuo");
		btn_lock = GameTools.GetComponent<Button>(trans, "Btn_shangsuo");
		mainAttrLayout = GameTools.GetComponent<UILayoutGroup>(trans, "Txt_main_attr");
		assistAttrLayout = GameTools.GetComponent<UILayoutGroup>(trans, "Txt_assist_attr");

		// The description is a new Text on the assist layout's own GameObject. Its font, size,
		// style, alignment and colour are copied from the name text so the two match.
		txt_des = assistAttrLayout.gameObject.AddComponent<Text>();
		txt_des.font = txt_name.font;
		txt_des.fontSize = txt_name.fontSize;
		txt_des.fontStyle = txt_name.fontStyle;
		txt_des.alignment = txt_name.alignment;
		txt_des.color = txt_name.color;

		// Leaves the panel blank until ModifyProps is called.
		txt_name.text = string.Empty;
		txt_sell_gold.text = string.Empty;
		quality_icon.enabled = false;
		icon.enabled = false;
		bg.enabled = false;
		txt_sell_gold.enabled = false;
		sell_icon.enabled = false;

		// btn_lock is the button shown while the item is locked, so pressing it unlocks the item
		// and swaps in btn_unlock. The buttons swap even when no props has been assigned yet.
		btn_lock.onClick.AddListener(()=>{
			if(props != null){
				props.Lock = false;
			}
			
			btn_unlock.gameObject.SetActive(true);
			btn_lock.gameObject.SetActive(false);
		});

		btn_unlock.onClick.AddListener(()=>{
			if(props != null){
				props.Lock = true;
			}
			btn_unlock.gameObject.SetActive(false);
			btn_lock.gameObject.SetActive(true);
		});
		
		// Both stay hidden until ModifyProps picks one from prop.Lock.
		btn_unlock.gameObject.SetActive(false);
		btn_lock.gameObject.SetActive(false);
	}
	//修改物品信息
	public void ModifyProps(Props prop,Sprite Sell_icon = null,int Sell_value = 0){

		props = prop;

		txt_sell_gold.enabled = showSellValue;
		sell_icon.enabled = showSellValue;
		fenge_you.enabled = true;
		fenge_zuo.enabled = true;

		if(prop.Lock){
			btn_unlock.gameObject.SetActive(false);
			btn_lock.gameObject.SetActive(true);
		}else{
			btn_unlock.gameObject.SetActive(true);
			btn_lock.gameObject.SetActive(false);
		}

		quality_icon.enabled = true;
		icon.enabled = true;
		bg.enabled = true;

		txt_name.text = props.strName;

		if(Sell_icon != null){
			sell_icon.sprite = Sell_icon;
			txt_sell_gold.text = Sell_value.ToString();
		}else{
			txt_sell_gold.text = props.SellValue.ToString();
		}
		
		icon.texture = props.icon;
		// The Quality enum value is used as an index, so it must fall inside the QualityIcon
		// array.
		quality_icon.sprite = CommonTexture.QualityIcon[(int)props.Quality];

		// Both layouts are emptied first, so repeated calls do not stack up old rows.
		mainAttrLayout.ClearAllItem();
		assistAttrLayout.ClearAllItem();

		UIAttrItem item = null;

		switch(props.iBigType){
			//=============================== 装  备 ============================
			case EPropType.Equipment:
				txt_des.enabled = true;
				txt_des.text = props.strDes;
				if(props.mainAttr != null){
					GeneralMainAttr(mainAttrLayout,prop.mainAttr);
				}
				
				if(props.assistAttr != null){
					for(int i = 0;i < props.assistAttr.Length;i ++){
						// Each assist attribute gets its own left-aligned row (size 18, height
						// 30). InitAttr receives true only for the row whose index equals
						// iRemouldAssistAttrIndex.
						item = new UIAttrItem(assistAttrLayout.AddItem().transform,TextAnchor.MiddleLeft,18,30f);
						item.InitAttr(string.Format("◆{0}",props.assistAttr[i].ToString("{0}:{1}")),props.iRemouldAssistAttrIndex == i);
					}
				}
				
				// The enchant attribute is added after the assist rows and drawn in blue.
				if(props.enchantAttr != null){
					item = new UIAttrItem(assistAttrLayout.AddItem().transform,TextAnchor.MiddleLeft,18,30f);
					item.InitAttr(string.Format("◆{0}",props.enchantAttr.ToString("{0}:{1}")),false);
					item.SetTextColor(Color.blue);
				}

				break;

			//=============================== 附  魔 ============================
			case EPropType.EEnchant:
				txt_des.enabled = true;
				txt_des.text = props.strDes;
				if(prop.enchantDes != null){
					for(int i = 0;i < prop.enchantDes.Length;i ++){
						item = new UIAttrItem(assistAttrLayout.AddItem().transform,TextAnchor.MiddleLeft,18,30f);
						item.InitAttr(string.Format("◆{0}",prop.enchantDes[i]),false);
					}
				}

				break;

			//=============================== 消  耗 ============================
			case EPropType.ESundries:
				txt_des.enabled = true;
				txt_des.text = props.strDes;
				break;
			// Other item types hide the description and leave both layouts empty.
			default:
				txt_des.enabled = false;
				break;
		}

	}
	public override void Free ()
	{

	}

	//通用的方法，用来通用显示武器的属性值状态
	public static void GeneralMainAttr(UILayoutGroup mainAttrLayout,Attr[] mainAttr,TextAnchor alignmet = TextAnchor.MiddleLeft,int size = 16,float height = 30,bool outline = false){
		
		UIAttrItem attackItem = null;

		UIAttrItem item = null;
		int minAttack = 0;
		int maxAttack = 0;
		
		for(int i = 0;i < mainAttr.Length;i ++){
			if(mainAttr[i].Type == ComponentEngine.EnumAttrType.iMinAttack || mainAttr[i].Type == ComponentEngine.EnumAttrType.iMaxAttack){
				// The attack row is created at the first attack entry, so it keeps that position
				// in the layout.
				if(attackItem == null){
					attackItem = new UIAttrItem(mainAttrLayout.AddItem().transform,alignmet,size,height);
				}
				
				// If only one of the two attack entries exists, the other stays 0. MinAttack 10
				// alone shows "10-0".
				if(mainAttr[i].Type == ComponentEngine.EnumAttrType.iMinAttack){
					minAttack = mainAttr[i].iValue;
				}else{
					maxAttack = mainAttr[i].iValue;
				}
				
			}else{
				item = new UIAttrItem(mainAttrLayout.AddItem().transform,alignmet,size,height);
				item.InitAttr(mainAttr[i].ToString("{0}:{1}"),false);
				if(outline){
					item.AddOutLine();
				}
			}
		}
		
		// The text is set after the loop because both values are known only then.
		if(attackItem != null){
			attackItem.InitAttr(string.Format(S.@_("攻击力:{0}-{1}"),minAttack,maxAttack),false);
		}
		
	}
}
