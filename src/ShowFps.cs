using UnityEngine;

/// <summary>
/// Counts frames per second over half-second spans and, while IsShowFPS is on, shows the count
/// in the top left corner.
/// </summary>
public class ShowFps : MonoBehaviour
{
    public bool IsShowFPS;

    const float INTERVAL = 0.5f;

    float fStartTime;
    int iFrames;
    string strFps = string.Empty;
    GUIStyle style;

    void Update()
    {
        iFrames++;
        float elapsed = Time.realtimeSinceStartup - fStartTime;
        if (elapsed >= INTERVAL)
        {
            strFps = "FPS:" + (iFrames / elapsed).ToString("f1");
            iFrames = 0;
            fStartTime = Time.realtimeSinceStartup;
        }
    }

    void OnGUI()
    {
        if (!IsShowFPS)
        {
            return;
        }
        if (style == null)
        {
            style = new GUIStyle();
            style.fontSize = CommonFont.Size20;
            style.normal.textColor = Color.green;
        }
        GUI.Label(new Rect(10f, 10f, 200f, 30f), strFps, style);
    }
}
