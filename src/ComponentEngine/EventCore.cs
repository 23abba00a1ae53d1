using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 场景事件: a place of the scene that spawns monsters when a unit reaches it while it is
    /// active (EventTriggerComponent calls Trigger). Once it has, it is a born-monster point, which
    /// the AI of a local player goes back to.
    /// </summary>
    public class EventCore : DomeComponentManager
    {
        public int iEventId;
        public EEventStatus iState;
        public bool isBornMonster;

        private Vector3 bornPos;
        private Vector3 bornDir;
        private Vector3 scale;
        private Transform trans;

        public EventCore(EventSync sync)
        {
            iEventId = sync.iEventId;
            iState = sync.iState;
            bornPos = sync.bornPos;
            bornDir = sync.bornDir;
            scale = sync.scale;
        }

        public Transform Transform
        {
            get { return trans; }
        }

        /// <summary>
        /// Where a unit at curr_pos should go to reach the event: the event's own place.
        /// </summary>
        public Vector3 GetBornMonsterPos(Vector3 curr_pos)
        {
            return trans != null ? trans.position : bornPos;
        }

        public void SetModel(Transform model)
        {
            trans = model;
            trans.position = bornPos;
            if (bornDir != Vector3.zero)
                trans.forward = bornDir;
            trans.localScale = scale;
            trans.gameObject.SetActive(iState != EEventStatus.EDel);
        }

        public void SetStatus(EEventStatus state, int frame)
        {
            iState = state;
            if (trans != null)
                trans.gameObject.SetActive(state != EEventStatus.EDel);
        }

        /// <summary>
        /// A unit has reached the active event: it spawns its monsters (EEventType.EBornMonster
        /// with the event id) and is no longer active.
        /// </summary>
        public void Trigger()
        {
            if (iState != EEventStatus.EActive)
                return;
            SetStatus(EEventStatus.EUnActive, DomeSceneCore.Instance.iCurrSelfFrameNumber);
            isBornMonster = true;
            DomeSceneCore.Instance.EventTriggerDelegate(EEventType.EBornMonster, new object[] { iEventId, 0 });
        }

        public void Del()
        {
            foreach (DomeComponent c in GetAllComponents())
            {
                c.Deactivated();
                RemoveComponent(c.GetType());
            }
            if (trans != null)
                Object.Destroy(trans.gameObject);
        }
    }
}
