// Stands in for Unity's legacy Animation: named clips played by time (nothing moves); a prefab sets its clips as "name:seconds,...".
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        // The serialised clips, e.g. "xx_yy_Daiji1:1.5,xx_yy_Shouji1:0.5:Once" (name, length in seconds, the clip's own wrap mode if it has one).
        [SerializeField] string clips = "";
        List<AnimationState> states;
        AnimationClip m_Clip;
        WrapMode mode = WrapMode.Once;

        // The default clip (the first serialised one unless set).
        public AnimationClip clip
        {
            get
            {
                Parse();
                return m_Clip;
            }
            set { m_Clip = value; }
        }

        // How clips end: Once stops at their end, Loop repeats them.
        public WrapMode wrapMode { set { mode = value; } }

        internal bool Loops { get { return mode == WrapMode.Loop; } }

        // Reads the serialised clips into states the first time (again in a copy made by Instantiate).
        void Parse()
        {
            if (states != null && (states.Count == 0 || states[0].owner == this))
                return;
            states = new List<AnimationState>();
            foreach (string entry in clips.Split(','))
            {
                string[] parts = entry.Split(':');
                if (parts[0].Trim().Length == 0)
                    continue;
                AnimationClip c = new AnimationClip { name = parts[0].Trim() };
                c.length = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f;
                if (parts.Length > 2)
                    c.wrapMode = (WrapMode)System.Enum.Parse(typeof(WrapMode), parts[2].Trim(), true);
                states.Add(new AnimationState(this, c));
                if (m_Clip == null || m_Clip.name == c.name)
                    m_Clip = c;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                Parse();
                return states.Find(s => s.name == name);
            }
        }

        public IEnumerator GetEnumerator()
        {
            Parse();
            return states.ToArray().GetEnumerator();
        }

        public bool isPlaying
        {
            get
            {
                Parse();
                return states.Exists(s => s.Playing);
            }
        }

        // Plays the default clip.
        public bool Play() { return clip != null && Play(m_Clip.name); }

        // Stops the other clips and plays this one; a clip already playing goes on from where it is.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
                return false;
            foreach (AnimationState s in states)
            {
                if (s != state || !s.Playing)
                    s.Halt();
            }
            state.enabled = true;
            return true;
        }

        public void Stop()
        {
            Parse();
            foreach (AnimationState s in states)
                s.Halt();
        }

        public void Rewind()
        {
            Parse();
            foreach (AnimationState s in states)
                s.time = 0f;
        }

        // Would pose the model at the states' times; models are blank, so there is nothing to pose.
        public void Sample() { }
    }
}
