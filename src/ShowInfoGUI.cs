using UnityEngine;
using UnityEngine.UI;

/*
 * 提供显示文本的GUI
 *
 * 提示性信息。
 */
public class ShowInfoGUI : IGUI
{

    /// <summary>
    /// 事件
    /// </summary>
    private IGUIEvent guiEvent;
   
    /// <summary>
    /// 提示信息
    /// </summary>
    private string strContent;

    //以下构造函数互斥

    /// <summary>
    /// 显示图片及文本
    /// </summary>
    /// <param name="theimg"> Texture2D </param>
    /// <param name="content"> string </param>
    /// <param name="title"> string </param>
    public ShowInfoGUI(Texture2D theimg, string content, string title )
    {
        strContent = content;
    }
  
    /// <summary>
    /// constructor.
    /// </summary>
    /// <param name="isSuccess"> bool </param>
    /// <param name="content"> string </param>
    /// <param name="title"> string </param>
    public ShowInfoGUI(bool isSuccess, string content, string title)
    {

        strContent = content;

    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Init()
    {

    }


    /// <summary>
    /// 关闭
    /// </summary>
    public override void Close()
    {
        guiEvent = null;
    }



    /// <summary>
    /// 事件处理
    /// </summary>
    /// <param name="eventType"> int </param>
    public override void GUIEvent(int eventType)
    {
        // Events 101 and above are handled without the click sound.
        if(eventType < 101)
        {
            Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        }
       
        // 1 is cancel and 2 is OK. When no handler is set, either one just closes the GUI; when a
        // handler exists, it is left to close the GUI itself.
        if (eventType ==1)
        {
            if (guiEvent != null)
            {
                //取消事件
                guiEvent.ProcessCancel();
            }
            else
            {
                Control.guiManager.CloseGUI(iUiId);
            }
        }
        else if(eventType == 2)
        {
            if (guiEvent != null)
            {
                guiEvent.ProcessOK();
            }
            else
            {
                Control.guiManager.CloseGUI(iUiId);
            }
        }
    }
}
