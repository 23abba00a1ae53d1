/*
 * A trigger sphere that reports units entering or leaving it through a callback, together with a
 * configured event id. Awake adds the sphere collider, so Init can set the center and radius right
 * after the component is added. The check model decides whether enter events, exit events or both
 * reach the callback. The unit passed on is the one the scene singleton finds for the other
 * collider's object.
 */
using UnityEngine;

namespace ComponentEngine
{
    public class DisChecker : MonoBehaviour
    {
        public const int EVENT_UI_DISPLAY = 10001;
        public const int EVENT_PLAYER_BODY_DISPLAY = 10002;
        public const int EVENT_OTHER_BODY_DISPLAY = 10003;
        public const int EVENT_UNIT_LEAVE_DISPLAY = 10004;

        private ECheckerModel checkModel;
        private SphereCollider spCollider;
        private DomeChangeEvent unitChangeEvent;
        private int event_id;

        void Awake()
        {
            spCollider = gameObject.AddComponent<SphereCollider>();
            spCollider.isTrigger = true;
            gameObject.layer = 15;
        }

        public void SetTriggerRadius(float radius)
        {
            if (spCollider != null)
            {
                spCollider.radius = radius;
            }
        }

        public void Init(ECheckerModel model, float radius, Vector3 center, DomeChangeEvent changeEvent, int event_id = -1)
        {
            checkModel = model;
            spCollider.center = center;
            spCollider.radius = radius;
            unitChangeEvent = changeEvent;
            // Defaults to -1 and is passed back unchanged with every report.
            this.event_id = event_id;
        }

        void OnTriggerEnter(Collider other)
        {
            // EExit suppresses enter reports; any other model lets them through.
            if (checkModel == ECheckerModel.EExit || other.gameObject == null)
                return;

            if (unitChangeEvent != null)
                unitChangeEvent(true, DomeSceneCore.Instance.GetUnitByGameObject(other.gameObject), event_id);
        }

        void OnTriggerExit(Collider other)
        {
            // EEnter suppresses exit reports; any other model lets them through.
            if (checkModel == ECheckerModel.EEnter || other.gameObject == null)
                return;

            if (unitChangeEvent != null)
                unitChangeEvent(false, DomeSceneCore.Instance.GetUnitByGameObject(other.gameObject), event_id);
        }
    }
}
