using System;
using System.Collections.Generic;

namespace ComponentEngine.Extend
{
    /// <summary>
    /// 子弹组: one bullet and the emitters that fire it.
    /// </summary>
    [Serializable]
    public class BulletSuit
    {
        public List<Emiter> emiters = new List<Emiter>();

        public Bullet bullet = new Bullet();

        public BulletSuit()
        {
        }

        /// <summary>
        /// Emitters and bullet are copied through their own copy constructors.
        /// </summary>
        public BulletSuit(BulletSuit source)
        {
            for (int i = 0; i < source.emiters.Count; ++i)
            {
                emiters.Add(new Emiter(source.emiters[i]));
            }
            if (source.bullet != null)
            {
                bullet = new Bullet(source.bullet);
            }
        }
    }
}
