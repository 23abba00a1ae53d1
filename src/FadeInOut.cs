using UnityEngine;

/// <summary>
/// 淡入淡出: darkens the whole screen (FadeOut) or clears it from dark (FadeIn); MySceneManager
/// calls both through SendMessage.
/// </summary>
public class FadeInOut : MonoBehaviour
{
    /// <summary>The dark texture drawn over the screen (also the engine's message bubble).</summary>
    public static Texture2D fadeOutTexture;
    /// <summary>Alpha change per second.</summary>
    public float fadeSpeed = 2f;

    private float alpha;
    private int fadeDir;

    void Awake()
    {
        if (fadeOutTexture == null)
        {
            fadeOutTexture = Resource.LoadUI("ui_tishiditu");
        }
    }

    public void FadeIn()
    {
        alpha = 1f;
        fadeDir = -1;
    }

    public void FadeOut()
    {
        fadeDir = 1;
    }

    void Update()
    {
        alpha = Mathf.Clamp01(alpha + fadeDir * fadeSpeed * Time.deltaTime);
    }

    void OnGUI()
    {
        if (alpha <= 0f || Event.current.type != EventType.Repaint)
        {
            return;
        }
        GUI.color = new Color(1f, 1f, 1f, alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
        GUI.color = Color.white;
    }
}
