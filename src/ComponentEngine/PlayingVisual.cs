using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// One thing VisualManager is showing or is about to: an effect model hung on a bone, a sound,
    /// a camera shake or a hidden bone. It starts at start_time and ends at end_time (-1: only
    /// when taken away).
    /// </summary>
    public class PlayingVisual
    {
        public string asset;
        public Transform bone;
        public GameObject target;
        public float start_time;
        public float end_time = -1;
        public float scale = 1;
        public float strength;
        public VisualType type;
        public DomeUnitCore master;
        public int attack_id;
        public GameObject instance;
        public bool started;
    }
}
