using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 子弹飞行: one bullet in flight. Its GameObject carries its position and facing, which its
    /// collision is tested from and its effect hangs on.
    /// </summary>
    public class BulletHelper
    {
        public Bullet bullet;
        public EmiterHelper emiter_helper;
        public int bullet_index;
        public GameObject gameObject;
        public float start_time;
        public Vector3 start_pos;
        public Vector3 direction;
        /// <summary>
        /// For a bullet following its master: where it sits and how it turns in the master's frame.
        /// </summary>
        public Vector3 master_offset;
        public Quaternion master_rot = Quaternion.identity;
        public int detect_count;
        public float last_detect_time;
        public bool is_done;

        public BulletHelper(Bullet bullet, EmiterHelper emiter_helper, int bullet_index)
        {
            this.bullet = bullet;
            this.emiter_helper = emiter_helper;
            this.bullet_index = bullet_index;
        }

        public Transform transform
        {
            get { return gameObject != null ? gameObject.transform : null; }
        }

        public DomeUnitCore master
        {
            get { return emiter_helper.master; }
        }
    }
}
