/*
 * Settings panel. Each of the three toggles plays the click sound, flips its Config flag through
 * the setter, then redraws its check image from the value read back. The labels are localized
 * through S._. The back-to-town button asks for confirmation with a QuestionGUI and a
 * BackToTownQuestion, then calls the interstitial ad.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingItem : UIBaseItem
{

	private Button btn_backToTown;		//返回主城按钮
	private Image music_flag;			//音乐标志
	private Image sound_flag;			//音效标志
	private Image showquestion_flag;			//进入下一层之前是否弹出询问提示
	
	private Button btn_music;			//音乐开关
	private Button btn_sound;			//音效开关
	private Button btn_next_question;	//询问开关


	static UnityEngine.Events.UnityAction eh;

	public UISettingItem(IGUI gui, Transform trans):base(gui,trans){

		btn_backToTown = GameTools.GetComponent<Button>(trans, "Btn_fanhui");
		
		music_flag = GameTools.GetComponent<Image>(trans, "Img_gouxuan_yinyue");
		// Each check image starts from the stored Config value.
		music_flag.enabled = Config.isMusic;
		
		sound_flag = GameTools.GetComponent<Image>(trans, "Img_gouxuan_yinxiao");
		sound_flag.enabled = Config.isSoundEffect;
		
		showquestion_flag = GameTools.GetComponent<Image>(trans, "Img_gouxuan_xiaceng");
		showquestion_flag.enabled = Config.isShowQuestionWhenGoToNext;

		GameTools.GetComponent<Text>(trans, "Txt_yinyue").text = S.@_("音乐");
		GameTools.GetComponent<Text>(trans, "Txt_yinxiao").text = S.@_("音效");
		GameTools.GetComponent<Text>(trans, "Txt_xiacengxunwen").text = S.@_("进入下一层前询问");
		
		btn_music = GameTools.GetComponent<Button>(trans, "Btn_gouxuan_yinyue");
		btn_sound = GameTools.GetComponent<Button>(trans, "Btn_gouxuan_yinxiao");
		btn_next_question = GameTools.GetComponent<Button>(trans, "Btn_gouxuan_xiaceng");

		((Text)btn_backToTown.GetComponentInChildren(typeof(Text))).text = S.@_("返回主城");
						
		//返回主城
		btn_backToTown.onClick.AddListener(()=>{
			Control.audioManager.PlaySound("ui/yx_anniu");
			Control.guiManager.OpenGUI(new QuestionGUI(S.@_("本次关卡进度将会丢失，是否确定返回主城？"),new BackToTownQuestion(),false));
			GpDeviceInterface.PlayInterstital();
		});
		
		// Visibility is set once at construction from PlayerManager.IsInFuben and is not updated
		// later.
		btn_backToTown.gameObject.SetActive(PlayerManager.IsInFuben);
				
		//音乐开关
		btn_music.onClick.AddListener(()=>{
			Control.audioManager.PlaySound("ui/yx_anniu");
			Config.SetIsMusic(!Config.isMusic);
			// The flag is read back after the setter, so the image matches what Config holds.
			music_flag.enabled = Config.isMusic;
		});
		
		//音效开关
		btn_sound.onClick.AddListener(()=>{
			Control.audioManager.PlaySound("ui/yx_anniu");
			Config.SetIsSoundEffect(!Config.isSoundEffect);
			sound_flag.enabled = Config.isSoundEffect;
		});
		
		//进入下一层之前是否弹出询问提示
		btn_next_question.onClick.AddListener(()=>{
			Control.audioManager.PlaySound("ui/yx_anniu");
			Config.SetIsShowQuestionWhenGoToNext(!Config.isShowQuestionWhenGoToNext);
			showquestion_flag.enabled = Config.isShowQuestionWhenGoToNext;
		});

	}

}
