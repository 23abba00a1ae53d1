using System.Collections.Generic;
using UnityEngine;
using ComponentEngine.Extend;

namespace ComponentEngine
{
    /// <summary>
    /// 特效管理器: shows the effects, sounds, camera shakes and hidden bones of actions, bullets and
    /// hits, each at its time. Effect models come from bundles under EFFECT_DIR and sounds from
    /// AUDIO_DIR, asked for through ComponentUtils.LoadAsset the first time and kept until Free.
    /// DomeSceneCore makes the one instance in its static constructor and runs it from its Update
    /// and LateUpdate.
    /// </summary>
    public class VisualManager
    {
        private static VisualManager instance;

        private List<PlayingVisual> effects = new List<PlayingVisual>();
        private List<PlayingVisual> sounds = new List<PlayingVisual>();
        private List<PlayingVisual> shocks = new List<PlayingVisual>();
        private List<PlayingVisual> hides = new List<PlayingVisual>();

        /// <summary>
        /// Loaded main assets by folder and name; null for one that could not be had.
        /// </summary>
        private Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private List<string> loading = new List<string>();

        private Transform shaken_camera;
        private Vector3 shake_offset = Vector3.zero;

        public VisualManager()
        {
            instance = this;
        }

        public static VisualManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Shows vfx on bone from its start_point for its valid_time (0 or less: until taken away),
        /// scaled by scale. An action's effects remember the skill's master and attack, so
        /// InterruptSkillVisual can take them away.
        /// </summary>
        public void PlayVisualEffect(SkillHelper skill, Transform bone, VisualEffect vfx, VisualType type, float scale = 1f)
        {
            if (vfx == null || vfx.asset == null || vfx.asset.Length < 1 || !bone)
                return;
            PlayingVisual visual = new PlayingVisual();
            visual.asset = vfx.asset;
            visual.bone = bone;
            visual.type = type;
            visual.scale = scale;
            visual.start_time = Time.time + vfx.start_point;
            visual.end_time = vfx.valid_time > 0 ? visual.start_time + vfx.valid_time : -1;
            if (skill != null)
            {
                visual.master = skill.master;
                visual.attack_id = skill.attack_id;
            }
            effects.Add(visual);
            Request(ComponentResource.EFFECT_DIR, vfx.asset);
        }

        /// <summary>
        /// Shows a unit's own effect (its hit, death, birth and such effects) on the bone it is
        /// bound to, found in bones, or on trans.
        /// </summary>
        public void PlayEffectBundle(Transform trans, Dictionary<string, Transform> bones, VisualEffect bundle, VisualType type, float scale)
        {
            if (bundle == null)
                return;
            Transform bone = trans;
            if (bones != null && bundle.binding != null && bones.ContainsKey(bundle.binding))
            {
                bone = bones[bundle.binding];
            }
            PlayVisualEffect(null, bone, bundle, type, scale);
        }

        /// <summary>
        /// Shows the effect fx on the node called bone under trans (trans itself when it has that
        /// name or none is found) for time seconds (-1: until taken away), with the sound sfx
        /// when one is named.
        /// </summary>
        public void PlaySpecialEffectBundle(Transform trans, string fx, string sfx, string bone, float time)
        {
            if (!trans)
                return;
            Transform binding = trans;
            if (bone != null && bone.Length > 0 && trans.name != bone)
            {
                GameObject node = ComponentUtils.FindGameObjectInChilds(trans.gameObject, bone);
                if (node)
                    binding = node.transform;
            }
            VisualEffect vfx = new VisualEffect(fx);
            vfx.asset = fx;
            vfx.binding = bone;
            vfx.valid_time = time;
            PlayVisualEffect(null, binding, vfx, VisualType.EOther);
            if (sfx != null && sfx.Length > 0)
            {
                SoundEffect sound = new SoundEffect();
                sound.asset = sfx;
                PlaySoundEffect(trans.gameObject, sound);
            }
        }

        /// <summary>
        /// Plays sfx through the AudioSource of target (added when it has none) at the sound
        /// volume of ComponentConfig.
        /// </summary>
        public void PlaySoundEffect(GameObject target, SoundEffect sfx)
        {
            if (sfx == null || sfx.asset == null || sfx.asset.Length < 1 || !target)
                return;
            PlayingVisual sound = new PlayingVisual();
            sound.asset = sfx.asset;
            sound.target = target;
            sound.start_time = Time.time + sfx.start_point;
            sounds.Add(sound);
            Request(ComponentResource.AUDIO_DIR, sfx.asset);
        }

        /// <summary>
        /// Shakes the main camera as shock says; the shake fades out over its time.
        /// </summary>
        public void PlayShockEffect(Vector3 pos, ShockEffect shock)
        {
            if (shock == null || shock.valid_time <= 0)
                return;
            PlayingVisual visual = new PlayingVisual();
            visual.start_time = Time.time + shock.start_point;
            visual.end_time = visual.start_time + shock.valid_time;
            visual.strength = shock.strength;
            shocks.Add(visual);
        }

        /// <summary>
        /// Hides the node action.hide_bone of target from hide_bone_start for hide_bone_time
        /// seconds, say a weapon put away during the action.
        /// </summary>
        public void PlayHideEffect(GameObject target, Action action)
        {
            if (!target || action.hide_bone == null || action.hide_bone.Length < 1)
                return;
            GameObject node = ComponentUtils.FindGameObjectInChilds(target, action.hide_bone);
            if (!node)
                return;
            PlayingVisual visual = new PlayingVisual();
            visual.target = node;
            visual.start_time = Time.time + action.hide_bone_start;
            visual.end_time = visual.start_time + action.hide_bone_time;
            hides.Add(visual);
        }

        /// <summary>
        /// Takes away the action effects of unit's attack attack_id.
        /// </summary>
        public void InterruptSkillVisual(DomeUnitCore unit, int attack_id)
        {
            for (int i = 0; i < effects.Count; ++i)
            {
                PlayingVisual visual = effects[i];
                if (visual.type == VisualType.EAction && visual.master == unit && visual.attack_id == attack_id)
                {
                    if (visual.instance)
                        Object.Destroy(visual.instance);
                    visual.instance = null;
                    visual.started = true;
                    visual.end_time = 0;
                }
            }
        }

        /// <summary>
        /// Starts what is due, when its asset is there, and ends what is over.
        /// </summary>
        public void Update()
        {
            float now = Time.time;
            for (int i = 0; i < effects.Count; ++i)
            {
                PlayingVisual visual = effects[i];
                if (!visual.started && now >= visual.start_time)
                {
                    Object asset;
                    if (assets.TryGetValue(ComponentResource.EFFECT_DIR + visual.asset, out asset))
                    {
                        visual.started = true;
                        GameObject model = asset as GameObject;
                        if (model && visual.bone)
                        {
                            visual.instance = Object.Instantiate(model);
                            visual.instance.transform.parent = visual.bone;
                            visual.instance.transform.localPosition = Vector3.zero;
                            visual.instance.transform.localRotation = Quaternion.identity;
                            visual.instance.transform.localScale = Vector3.one * visual.scale;
                        }
                    }
                }
            }
            effects.RemoveAll(delegate(PlayingVisual visual)
            {
                // An effect ends at its time, when its model or bone is gone (a bullet that ended),
                // or when its asset could not be had.
                bool over = (visual.end_time >= 0 && now >= visual.end_time) || !visual.bone || (visual.started && !visual.instance);
                if (over && visual.instance)
                    Object.Destroy(visual.instance);
                return over;
            });

            sounds.RemoveAll(delegate(PlayingVisual sound)
            {
                if (now < sound.start_time)
                    return false;
                Object asset;
                if (!assets.TryGetValue(ComponentResource.AUDIO_DIR + sound.asset, out asset))
                    return !sound.target;
                AudioClip clip = asset as AudioClip;
                if (clip && sound.target)
                {
                    AudioSource speaker = sound.target.GetComponent<AudioSource>();
                    if (!speaker)
                        speaker = sound.target.AddComponent<AudioSource>();
                    speaker.clip = clip;
                    speaker.volume = ComponentConfig.fSoundVolume;
                    speaker.Play();
                }
                return true;
            });

            hides.RemoveAll(delegate(PlayingVisual visual)
            {
                if (!visual.target)
                    return true;
                if (now >= visual.end_time)
                {
                    visual.target.SetActive(true);
                    return true;
                }
                if (!visual.started && now >= visual.start_time)
                {
                    visual.started = true;
                    visual.target.SetActive(false);
                }
                return false;
            });
        }

        /// <summary>
        /// Shakes the camera after it has been placed for the frame: last frame's shake is taken
        /// back and a new random one, as strong as the strongest shock running (fading to 0 at its
        /// end), is put on.
        /// </summary>
        public void LateUpdate()
        {
            float now = Time.time;
            if (shaken_camera)
                shaken_camera.position = shaken_camera.position - shake_offset;
            shaken_camera = null;
            shake_offset = Vector3.zero;
            shocks.RemoveAll(delegate(PlayingVisual shock) { return now >= shock.end_time; });
            float strength = 0;
            for (int i = 0; i < shocks.Count; ++i)
            {
                if (now < shocks[i].start_time)
                    continue;
                float left = (shocks[i].end_time - now) / (shocks[i].end_time - shocks[i].start_time);
                strength = Mathf.Max(strength, shocks[i].strength * left);
            }
            if (strength > 0 && Camera.main)
            {
                shaken_camera = Camera.main.transform;
                shake_offset = new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * (2f * strength);
                shaken_camera.position = shaken_camera.position + shake_offset;
            }
        }

        /// <summary>
        /// Takes everything away and forgets the loaded assets, which go with the scene.
        /// </summary>
        public void Free()
        {
            for (int i = 0; i < effects.Count; ++i)
            {
                if (effects[i].instance)
                    Object.Destroy(effects[i].instance);
            }
            for (int i = 0; i < hides.Count; ++i)
            {
                if (hides[i].started && hides[i].target)
                    hides[i].target.SetActive(true);
            }
            if (shaken_camera)
                shaken_camera.position = shaken_camera.position - shake_offset;
            shaken_camera = null;
            shake_offset = Vector3.zero;
            effects.Clear();
            sounds.Clear();
            shocks.Clear();
            hides.Clear();
            assets.Clear();
            loading.Clear();
        }

        /// <summary>
        /// VisualAssetEvent's answer: main_asset is the bundle's main asset, null when it could
        /// not be had.
        /// </summary>
        public void OnAssetLoad(string dir, string name, Object main_asset)
        {
            loading.Remove(dir + name);
            assets[dir + name] = main_asset;
        }

        void Request(string dir, string name)
        {
            string key = dir + name;
            if (assets.ContainsKey(key) || loading.Contains(key))
                return;
            loading.Add(key);
            ComponentUtils.LoadAsset(new VisualAssetEvent(name, dir), dir);
        }
    }
}
