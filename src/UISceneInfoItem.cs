/*
 * Main-scene HUD: gold and diamond counters, buttons that pass event ids to uiLayout.GUIEvent, a
 * strengthen submenu opened and closed by animation clips, a store-award marker, and
 * drag-to-rotate camera control. All camera state is in static fields, so every instance shares
 * it. Action calls SpecialMoveCamera each frame unless a guide is running. A drag turns the camera
 * live, by less than 90 degrees in total. On release, the camera eases back to its origin or turns
 * a further 180 degrees.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISceneInfoItem : UIBaseItem
{

	private const int MAX_ANGLE = 360;
	/// <summary>
	/// A single drag can move the camera by less than this many degrees in total.
	/// </summary>
	private const int MAX_MOVE_ANGLE = 90;
	/// <summary>
	/// A release after more than this many degrees of drag triggers a 180-degree turn, which is
	/// MAX_MOVE_ANGLE * 2.
	/// </summary>
	private const int TURN_ANGLE = 30;

	private Button btnAddDiamond,btnChooseChapter,btn_strengthen,btnFreeDiamond, btnMoreGame;
	private Text txtGoldNumber,txtDiamondNumber;
	private Image img_digong, img_strengthen, img_store_award;

	//强化二级菜单动画
	string open_clip_name;
	string close_clip_name;
	Animation strengthenAnimaion;

	private Button btn_strengthenGUI,btn_reformGUI;

	public UISceneInfoItem(IGUI gui, Transform trans):base(gui,trans){
		
        strengthenAnimaion = GameTools.GetComponent<Animation>(trans, "img_qianghua");
        open_clip_name = "MainGUI_Strengthen_Open";
        close_clip_name = "MainGUI_Strengthen_Close";

		// The submenu buttons are looked up under this child, not under trans.
		Transform t_strengthen = trans.FindChild("img_qianghua");

		txtGoldNumber = GameTools.GetComponent<Text>(trans, "Txt_jinbishuliang");
		txtDiamondNumber = GameTools.GetComponent<Text>(trans, "Txt_zuanshishuliang");
		btnAddDiamond = GameTools.GetComponent<Button>(trans, "Btn_zuanshijiahao");
		btnChooseChapter = GameTools.GetComponent<Button>(trans, "Btn_digongdown");
        btn_strengthen = GameTools.GetComponent<Button>(t_strengthen, "Btn_qianghuadown");
		btnFreeDiamond = GameTools.GetComponent<Button>(trans, "Btn_mianfei_zhuanshi");
		btnMoreGame = GameTools.GetComponent<Button>(trans, "Btn_gengduo_youxi");
		img_digong = GameTools.GetComponent<Image>(trans, "img_digong");
        img_strengthen = GameTools.GetComponent<Image>(trans, "img_qianghua");
		img_store_award = GameTools.GetComponent<Image>(trans, "Img_shangchengjiangli");
		img_store_award.enabled = false;

		//强化下的二级菜单
        btn_strengthenGUI = GameTools.GetComponent<Button>(t_strengthen, "Btn_qianghua");
        btn_reformGUI = GameTools.GetComponent<Button>(t_strengthen, "Btn_xiulian");

		btnAddDiamond.onClick.RemoveAllListeners();
		btnAddDiamond.onClick.AddListener(()=>{
			uiLayout.GUIEvent((int)EUIEventID.Charge);
		});
		btnChooseChapter.onClick.RemoveAllListeners();
		btnChooseChapter.onClick.AddListener(()=>{
			uiLayout.GUIEvent((int)EUIEventID.ShowChapterChoose);
		});

		btn_strengthenGUI.onClick.RemoveAllListeners();
		btn_strengthenGUI.onClick.AddListener(()=>{
            uiLayout.GUIEvent((int)EUIEventID.Strengthen);
		});
		btn_reformGUI.onClick.RemoveAllListeners();
		btn_reformGUI.onClick.AddListener(()=>{
            uiLayout.GUIEvent((int)EUIEventID.Reform);
		});

		btn_strengthen.onClick.RemoveAllListeners();
		// Whether btn_strengthenGUI's GameObject is active decides between the close clip and the
		// open clip.
		btn_strengthen.onClick.AddListener(()=>{
			if(btn_strengthenGUI.gameObject.activeSelf){
				strengthenAnimaion.Play(close_clip_name);
			}else{
				strengthenAnimaion.Play(open_clip_name);
			}
		});

		// These stay hidden until SceneBuildTrigger turns them on.
		img_digong.gameObject.SetActive(false);
		btnChooseChapter.gameObject.SetActive(false);
        img_strengthen.gameObject.SetActive(false);
        btn_strengthen.gameObject.SetActive(false);

		// The labels are filled from the current record at once, before change notifications
		// arrive.
		SetMoney(PlayerManager.currRecord.Gold,PlayerManager.currRecord.Diamond);
		// Subscribes to money changes; MainGUI's Close unsubscribes.
		Record.onMoneyChanged += SetMoney;

		// Starts from the camera's current angle, so the first drag continues from there.
		// iOrigionAngleY is not set here.
		fCameraAngleY = Control.mySceneManager.mainCameraScript.AngleY;

		ModifyStoreAwardState();

		btnFreeDiamond.onClick.RemoveAllListeners();
		btnFreeDiamond.onClick.AddListener(()=>{			
			uiLayout.GUIEvent((int)EUIEventID.FreeDiamond);
		});

		btnMoreGame.onClick.RemoveAllListeners();
		btnMoreGame.onClick.AddListener(()=>{
			uiLayout.GUIEvent((int)EUIEventID.MoreOnlineGame);
		});

		GpDeviceInterface.GetVideoAdStatus();
		GpDeviceInterface.GoogleHasMoreGame();

		// The free-diamond button's visibility follows Control.existAd. The more-game button is
		// only ever hidden here.
		btnFreeDiamond.gameObject.SetActive(Control.existAd);

		if(!GpDeviceInterface.existMoreGame){
			btnMoreGame.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Length in seconds, measured on Time.time, of the snap after a drag.
	/// </summary>
	private static float duration = 1f;

	/// <summary>
	/// 根据首充奖励是否可领取修改商城按钮状态
	/// </summary>
	public void ModifyStoreAwardState(){
		img_store_award.enabled = false;

		// && binds tighter than ||. The marker shows when the first-charge award is gained but not
		// collected, or when the daily one is.
		if(PlayerManager.currRecord.hadGainFirChargeAward && !PlayerManager.currRecord.hadGetFirChargeAward || PlayerManager.currRecord.hadGainDailyFirChargeAward && !PlayerManager.currRecord.hadGetDailyFirChargeAward){
			img_store_award.enabled = true;
		}
	}

	//设置摄像机视角
	public void SetCameraAngleY(int angle){

		Control.mySceneManager.mainCameraScript.SetAngleY(angle);

		fCameraAngleY = angle;
		iOrigionAngleY = angle;

		Free();
	}

	public void SetMoney(int gold,int diamond){
		txtGoldNumber.text = gold.ToString();
		txtDiamondNumber.text = diamond.ToString();
	}

	/// <summary>
	/// ui is compared with EUIEventID values, and other ids are ignored. For Strengthen, the close
	/// clip plays first, so the submenu starts collapsed.
	/// </summary>
	public void SceneBuildTrigger(int ui,bool ok){
		switch(ui){
			case (int)EUIEventID.ShowChapterChoose:
				img_digong.gameObject.SetActive(ok);
				btnChooseChapter.gameObject.SetActive(ok);
				break;
			case (int)EUIEventID.Strengthen:
				strengthenAnimaion.Play(close_clip_name);
                img_strengthen.gameObject.SetActive(ok);
                btn_strengthen.gameObject.SetActive(ok);
				break;
		}
	}



	public override void Action ()
	{
		if(Control.myGuideManager.IsGuiding) return;
		SpecialMoveCamera();
	}


	/// <summary>
	/// Resets only the drag and snap flags. The current and origin angles are kept.
	/// </summary>
	public override void Free ()
	{
		autoMove = false;
		elapsed = 0;
		startPos = Vector2.zero;
		isTouch = false;
	}

	private static bool isTouch = false;
	private static Vector2 startPos = Vector2.zero;
	private static Vector2 currPos;
	private static float fDelta = 0f;
	private static float fSumDelta = 0f;
	private static int iOrigionAngleY = 0;
	private static int iTargetAngleY = 0;
	private static bool autoMove = false;
	private static float fCameraAngleY = 0;

	private static float elapsed = 0;
	private static float begin,change;
	private static float fStartTime;

	/// <summary>
	/// Returns true only on the frame a snap finishes, and false otherwise.
	/// </summary>
	public static bool SpecialMoveCamera(){				
		if(autoMove){
			elapsed = Time.time - fStartTime;
			// Back easing with the usual 1.70158 overshoot, going from begin to begin + change
			// over duration.
			fCameraAngleY = Tween.Back.EaseInOut(elapsed, begin, change, duration, 1.70158f);
			Control.mySceneManager.mainCameraScript.SetAngleY(fCameraAngleY);
			
			if(elapsed > duration){			
				autoMove = false;
				// Keeps the target inside (-360, 360); C# % keeps the sign. For example, 270 + 180
				// = 450 becomes 90, -270 - 180 = -450 becomes -90, and -180 stays -180.
				if(iTargetAngleY < -MAX_ANGLE){
					iTargetAngleY += MAX_ANGLE;
				}
				
				iTargetAngleY %= MAX_ANGLE;

				iOrigionAngleY = iTargetAngleY;
				fCameraAngleY = iOrigionAngleY;
				Control.mySceneManager.mainCameraScript.SetAngleY(iOrigionAngleY);
				return true;
			}
			return false;
		}

		if(Control.inputManager.GetMouseButtonDown (0)){

			startPos = Control.inputManager.MousePosition;
			isTouch = true;
			fSumDelta = 0;
			
		}else if(Control.inputManager.GetMouseButton (0)){
			if(isTouch){
				currPos = Control.inputManager.MousePosition;
				
				// The step is the horizontal pointer movement since the last applied position,
				// scaled by frame time, 5 and 1/Utils.scaleX. For example, 40 px with deltaTime
				// 0.02 and scaleX 1 gives 4 degrees.
				fDelta = (currPos.x - startPos.x) * Time.deltaTime * 5f / Utils.scaleX;
				
				// A step that would take the drag total to 90 or beyond is dropped. startPos is
				// then kept, so the next frame measures from the older position.
				if(Mathf.Abs(fSumDelta + fDelta) < MAX_MOVE_ANGLE){
					fCameraAngleY += fDelta;	
					
					fSumDelta += fDelta;
					
					Control.mySceneManager.mainCameraScript.SetAngleY(fCameraAngleY);
					
					startPos = currPos;
				}
				
			}
			
		}else if(Control.inputManager.GetMouseButtonUp (0)){
			
			if(isTouch){
				fStartTime = Time.time;
				begin = fCameraAngleY;
				//计算
				if(Mathf.Abs(fSumDelta) > TURN_ANGLE){
					iTargetAngleY = iOrigionAngleY + (fSumDelta > 0 ? MAX_MOVE_ANGLE * 2 : -MAX_MOVE_ANGLE * 2);					
				}else{
					iTargetAngleY = iOrigionAngleY;				
				}
				
				// change is measured from the angle where the drag stopped, so the easing starts
				// there.
				change = iTargetAngleY - fCameraAngleY;
				
				autoMove = true;
			}
			
			// Cleared even when no press started on this item.
			isTouch = false;
		}
		
		return false;
	}

}
