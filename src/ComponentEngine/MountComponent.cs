using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 坐骑: the mount model a unit rides (set by DomeUnitCore.SetMountStatus), playing its idle or
    /// move clip with its rider.
    /// </summary>
    public sealed class MountComponent : DomeComponent
    {
        public GameObject model;
        public float fSpeed;                //坐骑速度
        public string strSkinTex;           //坐骑皮肤

        public void PlayIdle()
        {
            Play(AnimationName.IDLE(true, false, false, true), 1f);
        }

        /// <summary>
        /// scale is the rider's animation scale: 2 plays the mount at half speed.
        /// </summary>
        public void PlayMove(float scale)
        {
            Play(AnimationName.MOVE(false, false, false, true), scale);
        }

        void Play(string clip, float scale)
        {
            if (!model)
                return;
            Animation animation = model.GetComponentInChildren<Animation>();
            if (!animation)
                return;
            foreach (AnimationState state in animation)
            {
                if (!state.name.ToLower().EndsWith(clip))
                    continue;
                state.speed = 1f / Mathf.Max(scale, 0.01f);
                animation.wrapMode = WrapMode.Loop;
                animation.clip = state.clip;
                animation.Play();
                return;
            }
        }
    }
}
