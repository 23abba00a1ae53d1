using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 事件同步: the state of a scene event (a place that spawns monsters when reached) from logic
    /// frame iActiveTime on. strModel is its model ("", "-1" or "null": none).
    /// </summary>
    public class EventSync
    {
        public int iEventId;
        public string strModel;
        public Vector3 bornPos;
        public Vector3 bornDir;
        public Vector3 scale = Vector3.one;
        public EEventStatus iState;
        public int iActiveTime;
        public bool isBossWarning;
    }
}
