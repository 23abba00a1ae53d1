using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 翅膀: the wing model on a unit's back (wing_node), whose own animation follows the unit's:
    /// it loops while the unit stands or moves and stops when the unit's pose is frozen.
    /// </summary>
    public sealed class WingComponent : DomeComponent
    {
        public GameObject wing_node;

        Animation WingAnimation
        {
            get { return wing_node ? wing_node.GetComponentInChildren<Animation>() : null; }
        }

        public void PlayIdle()
        {
            PlayMove(1f);
        }

        /// <summary>
        /// scale is the unit's animation scale: 2 plays the wing at half speed.
        /// </summary>
        public void PlayMove(float scale)
        {
            Animation animation = WingAnimation;
            if (!animation || !animation.clip)
                return;
            animation[animation.clip.name].speed = 1f / Mathf.Max(scale, 0.01f);
            animation.wrapMode = WrapMode.Loop;
            animation.Play();
        }

        public void FreezeAnimation()
        {
            Animation animation = WingAnimation;
            if (animation)
                animation.Stop();
        }
    }
}
