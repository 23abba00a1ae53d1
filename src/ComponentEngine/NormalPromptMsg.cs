using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// A plain note over a unit, in color. isHurt tells whether it reports something bad for the
    /// unit, as for a CombatPromptMsg.
    /// </summary>
    public class NormalPromptMsg : PromptMsg
    {
        public string value;
        public Color color;
        public bool isHurt;

        public NormalPromptMsg(string value, Color color, bool hurt = true)
        {
            this.value = value;
            this.color = color;
            isHurt = hurt;

            msgType = EMsgType.ENormal;
        }
    }
}
