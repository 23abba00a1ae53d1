using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Loads the model of a scene event (from ACTOR_DIR) and gives it to the event
    /// (DomeSceneCore.SetSceneEventModel), placed at bornPos facing bornDir. When the model cannot
    /// be had, an empty object stands in for it, as for an event without a model.
    /// </summary>
    public class EventAssetEvent : IAssetEvent
    {
        public int iEventId;
        public Vector3 bornPos;
        public Vector3 bornDir;
        public Vector3 scale = Vector3.one;

        public EventAssetEvent(string model)
            : base(model)
        {
        }

        public override bool OnAssetLoad(Asset asset)
        {
            GameObject ob = asset.main_asset != null ? Object.Instantiate(asset.main_asset) as GameObject : null;
            if (ob == null)
            {
                OnAssetLoadFailed(AssetName);
                return false;
            }
            Place(ob);
            return true;
        }

        public override void OnAssetLoadFailed(string error)
        {
            ComponentDebuger.LogError(string.Format("scene event {0}: {1}", iEventId, error));
            Place(new GameObject(string.Format("SceneEvent:{0}", iEventId)));
        }

        void Place(GameObject ob)
        {
            ob.transform.position = bornPos;
            if (bornDir != Vector3.zero)
                ob.transform.forward = bornDir;
            ob.transform.localScale = scale;
            if (DomeSceneCore.Instance != null)
                DomeSceneCore.Instance.SetSceneEventModel(iEventId, ob);
        }
    }
}
