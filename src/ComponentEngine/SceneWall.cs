using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 场景阻挡: a wall that stands while the event iEnableEvent is active, until the event
    /// iFinishEvent is done.
    /// </summary>
    public class SceneWall
    {
        public int iEventId;
        public int iEnableEvent;
        public int iFinishEvent;
        public GameObject model;
        public string strModel;
        public Vector3 bornPos;
        public Vector3 dir;
        public Vector3 scale = Vector3.one;

        public void SetModel(GameObject ob)
        {
            model = ob;
            model.transform.position = bornPos;
            if (dir != Vector3.zero)
                model.transform.forward = dir;
            model.transform.localScale = scale;
        }

        /// <summary>
        /// The wall stands only while its state is EActive.
        /// </summary>
        public void SetStatus(EEventStatus state, int frame)
        {
            if (model != null)
                model.SetActive(state == EEventStatus.EActive);
        }
    }
}
