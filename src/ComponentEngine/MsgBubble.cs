using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 聊天气泡: what a unit says, drawn in a bubble over its name for a few seconds.
    /// </summary>
    public class MsgBubble
    {
        private const float PADDING = 8f;

        private string strContent;
        private Color color;
        private float fEndTime;
        private bool isShow;
        private GUIStyle style;
        private Vector2 size;

        public MsgBubble()
        {
            style = new GUIStyle();
            style.font = ComponentConfig.commonFont;
            style.fontSize = ComponentConfig.MsgBubbleSize;
            style.alignment = TextAnchor.MiddleCenter;
        }

        /// <summary>
        /// Shows content in color for remain_time seconds, in place of what was shown.
        /// </summary>
        public void InitAttr(string content, Color color, float remain_time)
        {
            strContent = content;
            this.color = color;
            fEndTime = Time.time + remain_time;
            size = style.CalcSize(new GUIContent(content));
            isShow = true;
        }

        public void Action()
        {
            if (isShow && Time.time > fEndTime)
                isShow = false;
        }

        /// <summary>
        /// Centred just above nameRect.
        /// </summary>
        public void Draw(Rect nameRect)
        {
            if (!isShow)
                return;
            Rect rect = new Rect(nameRect.x + (nameRect.width - size.x) * 0.5f - PADDING, nameRect.y - size.y - PADDING * 2f, size.x + PADDING * 2f, size.y + PADDING * 2f);
            if (ComponentConfig.MsgBubbleBgTex != null)
                GUI.DrawTexture(rect, ComponentConfig.MsgBubbleBgTex);
            DrawComponent.DrawLabel(strContent, rect, color, style);
        }
    }
}
