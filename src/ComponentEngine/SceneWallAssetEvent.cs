using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Loads the model of a scene wall (from EFFECT_DIR) and gives it to the wall with the state
    /// it is to take from iActiveFrame on (DomeSceneCore.SetSceneBlockModel). A wall whose model
    /// cannot be had stays without one.
    /// </summary>
    public class SceneWallAssetEvent : IAssetEvent
    {
        public int iEventId;
        public int iActiveFrame;
        public EEventStatus state;
        public string strModelName;
        public Vector3 bornPos;
        public Vector3 bornDir;
        public Vector3 scale = Vector3.one;

        public SceneWallAssetEvent(string model)
            : base(model)
        {
        }

        public override bool OnAssetLoad(Asset asset)
        {
            GameObject ob = asset.main_asset != null ? Object.Instantiate(asset.main_asset) as GameObject : null;
            if (ob == null)
            {
                OnAssetLoadFailed(strModelName);
                return false;
            }
            ob.transform.position = bornPos;
            if (bornDir != Vector3.zero)
                ob.transform.forward = bornDir;
            ob.transform.localScale = scale;
            if (DomeSceneCore.Instance != null)
                DomeSceneCore.Instance.SetSceneBlockModel(iEventId, ob, state, iActiveFrame);
            return true;
        }

        public override void OnAssetLoadFailed(string error)
        {
            ComponentDebuger.LogError(string.Format("scene wall {0} ({1}): {2}", iEventId, strModelName, error));
        }
    }
}
