/*
 * Plays sound effects, voice lines and background music from one GameObject. Awake adds 32 effect
 * sources plus one music source and one voice source. Each frame, Update expires timed effects,
 * runs the music-mode state machine, applies fade and voice ducking to the music volume, then
 * starts at most one queued load. Clips not yet cached are queued by LoadSound and fetched one at
 * a time by the Load coroutine, which caches them by name and then plays them on the source that
 * requested them. SetSceneMusics fills the track lists and leaves the mode at STOP until
 * PlayMusic(EMUSIC_TYPE) selects another mode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ComponentEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Size of the effect source pool; when all 32 slots are playing or reserved, PlaySound returns
    /// -1.
    /// </summary>
    public const int MAX_AUDIOSOURCE_COUNT = 32;
    public class MaterialSound {
        public byte materialType = 1;
        public string soundName = string.Empty;
        public float soundDuration = -1f;
    }
    public static Dictionary<byte, MaterialSound> materialSound = new Dictionary<byte, MaterialSound>();

    public float musicVolume
    {
        get { return musicVol; }
        set
        {
            // This writes straight to musicSource, so the source must exist before the first set;
            // Awake creates it before calling LoadSoundValue. While music plays, MusicFadeUpdate
            // rescales the source volume by this value every frame.
            musicVol = value;
            this.musicSource.volume = musicVol;
        }
    }
    public float soundVolume
    {
        get { return soundVol; }
        set
        {
            soundVol = value;
            // Applies to every AudioSource in the loaded scenes, not only this manager's pool, and
            // skips only musicSource, so the voice source gets the same value.
            AudioSource[] all_audio = UnityEngine.Object.FindObjectsOfType<AudioSource>();
            foreach (AudioSource ad in all_audio)
            {
                if (ad != musicSource)
                    ad.volume = soundVol;
            }
        }
    }


    /// <summary>
    /// One queued load request, carrying what Load needs to play the clip once it arrives. source
    /// is the reserved effect slot, or -1 for music and voice; remain follows PlaySound's
    /// convention.
    /// </summary>
    class LoadItem
    {
        public string name;
        public EAUDIO_TYPE audioType;
        public bool autoPlay;
        public float volume = 1f;
        public float start;
        public int source;
        public float remain;

        public LoadItem(string name, EAUDIO_TYPE audioType, bool autoPlay, float volume, float start = 0f, int source = 0, float remain = 0f)
        {
            this.name = name;
            this.audioType = audioType;
            this.autoPlay = autoPlay;
            this.volume = volume;
            this.start = start;
            this.source = source;
            this.remain = remain;
        }
    }
    /// <summary>
    /// Update dequeues one item only when no Load coroutine is running, so loads run strictly in
    /// queue order, one at a time.
    /// </summary>
    Queue<LoadItem> loadList = new Queue<LoadItem>();

    /// <summary>
    /// A playlist entry. A negative loopTimes means loop forever, a positive one counts the plays
    /// still owed, and zero means the entry is used up; fadeIn and fadeOut are seconds, and
    /// starting stays true until the fade-in completes.
    /// </summary>
    class MusicItem
    {
        public string name = string.Empty;

        public int loopTimes = 1;

        public float startTime;
        public float fadeIn;
        public float fadeOut;

        public bool starting = true;

        public MusicItem(string name, int loopTimes, float startTime = 0f, float fadeIn = 0f, float fadeOut = 0f)
        {
            this.name = name;
            this.loopTimes = loopTimes;
            this.startTime = startTime;
            this.fadeIn = fadeIn;
            this.fadeOut = fadeOut;
        }

        /// <summary>
        /// The copy leaves startTime at 0 and starting at true, so each pick from the scene list
        /// fades in again without altering the list's own entry.
        /// </summary>
        public MusicItem(MusicItem source)
        {
            this.name = source.name;
            this.loopTimes = source.loopTimes;
            this.fadeIn = source.fadeIn;
            this.fadeOut = source.fadeOut;
        }
    }

    List<MusicItem> bgMusicList = new List<MusicItem>();
    /// <summary>
    /// bgMusicChoose is the pool not yet picked in the current cycle; it is refilled from
    /// bgMusicList when empty, so every track is picked once before any repeats.
    /// </summary>
    List<MusicItem> bgMusicChoose = new List<MusicItem>();

    List<MusicItem> spMusicList = new List<MusicItem>();
    List<MusicItem> spMusicChoose = new List<MusicItem>();

    private EMUSIC_TYPE currentMusicMode = EMUSIC_TYPE.EMUSIC_SCENE;

    private AudioSource[] soundSources = new AudioSource[MAX_AUDIOSOURCE_COUNT];
    public AudioSource musicSource;
    public AudioSource voiceSource;

    /// <summary>
    /// Marks an effect slot reserved while its clip loads; the slot is not playing yet, so without
    /// this flag GetAudioSourceIndex could hand it out a second time.
    /// </summary>
    bool[] sourceOccupy = new bool[MAX_AUDIOSOURCE_COUNT];

    private float musicVol = 1f;
    private float soundVol = 1f;

    private EMUSIC_PLAY_MODE musicPlayMode = EMUSIC_PLAY_MODE.EMUSIC_PLAY_RANDOM;
    private float sceneMusicDelay = 0f;
    private float playMusicTime;    // 播放音乐时间
    /// <summary>
    /// Gap before the next scene track is picked: set to sceneMusicDelay whenever a music clip
    /// starts, and counted down only while scene music is stopped with its plays used up.
    /// </summary>
    private float stopMusicTime = 0f;
    private bool isSwitching = false;
    MusicItem current_music;
    MusicItem current_scene_music;
    /// <summary>
    /// Set by PlayMusic(EMUSIC_TYPE) and cleared at the end of every UpdateMusic, so a mode change
    /// is seen as dirty by at most one pass; the finish and back-to-town modes rely on this to
    /// start their clip once rather than every frame.
    /// </summary>
    bool musicDirty = false;

    private bool isLoading = false;

    private void Awake()
    {
        for (int i = 0; i < soundSources.Length; i++)
            soundSources[i] = gameObject.AddComponent<AudioSource>();
        // The music and voice sources are kept outside the pool, so GetAudioSourceIndex never
        // gives them to effects.
        musicSource = gameObject.AddComponent<AudioSource>();
        voiceSource = gameObject.AddComponent<AudioSource>();

        LoadSoundValue();
    }

    public void LoadSoundValue()
    {
        // The config flags are on/off only, so each volume becomes exactly 1 or 0, and the effect
        // value is mirrored into ComponentConfig.fSoundVolume.
        bool bMusicFlags = Config.GetIsMusic();
        bool bEffectFlags = Config.GetIsSoundEffect();
        if (bMusicFlags)
        {
            musicVolume = 1.0f;
        }
        else
        {
            musicVolume = 0f;
        }
        if (bEffectFlags)
        {
            soundVolume = 1.0f;
        }
        else
        {
            soundVolume = 0f;
        }
        ComponentConfig.fSoundVolume = soundVolume;
    }
    private void Update()
    {
        // Timed effects are expired first, then the music mode may start a clip, and the fade pass
        // then overrides musicSource.volume in the same frame.
        UpdateSound();
        UpdateMusic();
        MusicFadeUpdate();
        // At most one load starts per frame, and only when none is running; Load clears isLoading
        // as its last step.
        if(!isLoading && loadList.Count>0){
            LoadItem item = loadList.Dequeue();
            isLoading = true;
            StartCoroutine(Load(item.name, item.audioType, item.autoPlay, item.volume, item.start, item.source, item.remain));
        }
    }

    /// <summary>
    /// Timer for an effect played with a positive remain: remain counts down in seconds, and the
    /// slot is stopped once it drops below zero.
    /// </summary>
    class SoundPlayEvent
    {
        public int source = -1;
        public float remain = -1f;
        public SoundPlayEvent(int s, float t)
        {
            source = s;
            remain = t;
        }
    }
    List<SoundPlayEvent> soundItems = new List<SoundPlayEvent>();
    List<SoundPlayEvent> removeList = new List<SoundPlayEvent>();
    void UpdateSound() {
        if (soundItems.Count < 1)
            return;

        foreach (SoundPlayEvent se in soundItems) {
            // Example: remain 1.5 at 60 frames per second drops below zero after about 90 frames,
            // and StopSound then stops the slot even if the clip is looping.
            se.remain -= Time.deltaTime;
            if (se.remain < 0f) {
                StopSound(se.source);
                removeList.Add(se);
            }
        }

        // Expired entries are removed after the first loop, because removing from soundItems
        // inside its own foreach would throw.
        foreach (SoundPlayEvent se in removeList) {
            soundItems.Remove(se);
        }
        removeList.Clear();
    }
    void UpdateMusic()
    {
        // Most modes act only once musicSource has stopped, so a clip that is still playing is
        // left alone.
        switch(currentMusicMode){
            case EMUSIC_TYPE.EMUSIC_SCENE:
                if (!musicSource.isPlaying && !isSwitching)
                {
                    // A new scene track is picked only when there is none or the current one has
                    // used up its plays; otherwise the current one is replayed.
                    if (current_scene_music == null || current_scene_music.loopTimes == 0)
                    {
                        // The countdown runs only while nothing plays, so sceneMusicDelay becomes
                        // a silent gap between tracks; PlayMusic(EMUSIC_TYPE) zeroes it, so the
                        // first pick after a mode change is immediate.
                        stopMusicTime -= Time.deltaTime;
                        if (stopMusicTime <= 0f && bgMusicList.Count>0)
                        {
                            if (bgMusicChoose.Count < 1)
                                bgMusicChoose = new List<MusicItem>(bgMusicList);
                            // Index 0 is always used except in RANDOM mode, where the index is
                            // random.
                            int rIdx = 0;
                            if (musicPlayMode == EMUSIC_PLAY_MODE.EMUSIC_PLAY_RANDOM)
                                rIdx = UnityEngine.Random.Range(0, bgMusicChoose.Count);
                            // The track is only chosen here; because its loopTimes is still
                            // nonzero, it starts on a later frame through the replay branch below.
                            current_scene_music = new MusicItem(bgMusicChoose[rIdx]);
                            // Removing the pick from the pool keeps it from being chosen again
                            // until every other track has been picked.
                            bgMusicChoose.RemoveAt(rIdx);
                            if (loadFailedList.Contains(current_scene_music.name))
                                current_scene_music.loopTimes = 0;      // 这次加载失败，降级
                            else
                                UnityEngine.Debug.Log("=============选择新的音乐:" + current_scene_music.name);
                        }
                    } else {
                        if (!loadFailedList.Contains(current_scene_music.name)) {
                            UnityEngine.Debug.Log("=============播放旧的音乐:" + current_scene_music.name);
                            // Example: an entry written as name:3 plays and drops to 2, then is
                            // replayed twice more as each play ends. The third play leaves
                            // loopTimes at 0, which also lets MusicFadeUpdate fade it out. A
                            // negative count loops the clip and is never decremented.
                            if (current_scene_music.loopTimes < 0) {
                                PlayMusic(current_scene_music.name, true, 0f, 0f);
                            } else {
                                PlayMusic(current_scene_music.name, false, 0f, 0f);
                                current_scene_music.loopTimes--;
                            }
                        } else {
                            // The pick failed to load after it was chosen, so it is skipped too.
                            current_scene_music.loopTimes = 0;
                        }
                    }
                    // In scene mode, current_music is the same object as current_scene_music, so
                    // the decrements above feed the fade-out check in MusicFadeUpdate.
                    current_music = current_scene_music;
                }
                break;
            case EMUSIC_TYPE.EMUSIC_FINISH:
                if (musicDirty) {
                    current_music = new MusicItem("ui/tongguan", 1, 0f, 0f, 0f);
                    // The finish clip starts on the first pass after the mode change; musicVol is
                    // handed on as the load volume in case the clip still has to be loaded.
                    PlayMusic(current_music.name, false, 0f, musicVol);
                } else {
                    // Once a second has passed since the clip was requested and it has stopped
                    // playing, the mode returns to scene music.
                    if ((Time.time - playMusicTime) > 1f && !musicSource.isPlaying)
                        PlayMusic(EMUSIC_TYPE.EMUSIC_SCENE);
                }
                break;
            case EMUSIC_TYPE.EMUSIC_BOSS:
                if (!musicSource.isPlaying && !isSwitching)
                {
                    if (spMusicList.Count > 0)
                    {
                        // Boss tracks always loop, whatever their loopTimes. The list entry itself
                        // becomes current_music, so once its starting flag is cleared by a
                        // completed fade-in, it stays cleared on later picks.
                        current_music = spMusicList[UnityEngine.Random.Range(0, spMusicList.Count)];
                        PlayMusic(current_music.name, true, 0f, 0f);
                    }
                    else
                    {
                        // With no boss tracks nothing plays, and the fade pass is skipped.
                        current_music = null;
                    }
                }
                break;
            case EMUSIC_TYPE.EMUSIC_LOGIN:
                if (!musicSource.isPlaying && !isSwitching) {
                    // A fresh entry is built each time playback has stopped, so any restart fades
                    // in again over 3 seconds; looping keeps it from fading out.
                    current_music = new MusicItem(CommonSound.UI_LOGIN_MUSIC, -1, 0f, 3f, 3f);
                    PlayMusic(current_music.name, true, 0f, 0f);
                }
                break;
            case EMUSIC_TYPE.EMUSIC_BACK_TO_TOWN:
                if (musicDirty) {
                    // Played once when the mode is entered; after it ends, this mode leaves the
                    // source silent until another mode is chosen.
                    current_music = new MusicItem("ui/yx_huicheng", 1, 0f, 3f, 3f);
                    PlayMusic(current_music.name, false, 0f, 0f);
                }
                break;
            case EMUSIC_TYPE.EMUSIC_ROLE:
                break;
            case EMUSIC_TYPE.EMUSIC_STOP:
                // Stops and clears the music on every frame while this mode holds, so a clip
                // started by a pending music load is stopped again on the next frame.
                current_music = null;
                StopMusic();
                break;
            default:
                break;
        }
        musicDirty = false;
    }

    bool is_voice_playing = false;
    float start_switch;
    void MusicFadeUpdate() {
        // Computes a 0 to 1 factor for the music volume. It ramps up over fadeIn seconds while
        // starting, ramps down over the last fadeOut seconds once loopTimes is 0, and is 1
        // otherwise; it is then ducked toward 0.1 while a voice line plays.
        if (current_music == null || !musicSource.isPlaying)
            return;

        float percent = 1f;
        if (current_music.starting) {
            // Example: with the scene fade-in of 10 seconds, 4 seconds into the clip gives 0.4;
            // past 10 seconds the factor is clamped to 1 and starting is cleared, so later replays
            // of the same entry skip the ramp.
            percent = musicSource.time / current_music.fadeIn;
            if (percent > 1f) {
                percent = 1f;
                current_music.starting = false;
            }
        } else {
            if (current_music.loopTimes == 0) {
                // Example: fadeOut 20 with 5 seconds of clip left gives 0.25.
                float remain = musicSource.clip.length - musicSource.time;
                percent = remain / current_music.fadeOut;
                if (percent > 1f) percent = 1f;
            }
        }

        // Ducking applies only when the factor is above 0.1 and the voice is audible. start_switch
        // marks when the voice started or stopped, and the factor moves linearly between its value
        // and 0.1 over 0.3 seconds. Example: a factor of 1 with voice started 0.15 seconds ago
        // gives Lerp(1, 0.1, 0.5) = 0.55.
        if (percent > 0.1f && voiceSource.volume > 0) {
            if (voiceSource.isPlaying) {
                if (!is_voice_playing)
                    start_switch = Time.time;
                percent = Mathf.Lerp(percent, 0.1f, (Time.time - start_switch) / 0.3f);
            }
            else {
                if (is_voice_playing)
                    start_switch = Time.time;
                percent = Mathf.Lerp(0.1f, percent, (Time.time - start_switch) / 0.3f);
            }
            // Keeping last frame's state lets the next frame detect when a voice line starts or
            // ends.
            is_voice_playing = voiceSource.isPlaying;
        }

        // Scaling by musicVol means a music volume of 0 keeps the source silent through every
        // fade.
        musicSource.volume = percent * musicVol;
    }

    /// <summary>
    /// Each entry is a name or name:count. Scene entries default to 2 plays and use the name as
    /// given. Boss entries default to -1 (loop), and their name part is an integer id resolved by
    /// Resource.GetResourceName. Empty names are skipped, and non-numeric counts or ids are logged
    /// and skipped. Every entry gets a 10 second fade-in and a 20 second fade-out.
    /// </summary>
    public void SetSceneMusics(string[] bgMusics, string[] spMusics, EMUSIC_PLAY_MODE playMode = EMUSIC_PLAY_MODE.EMUSIC_PLAY_RANDOM, float playDelay = 0f)
    {
        StopMusic();

        bgMusicList.Clear(); spMusicList.Clear();
        bgMusicChoose.Clear(); spMusicChoose.Clear();

        if (bgMusics != null) {
            foreach (string music in bgMusics) {
                string[] string_items = music.Split(':');
                int loopTimes = 2;      // 默认为2,即播放2遍
                if (string_items == null || string_items.Length < 1 || string_items[0].Length <1)
                    continue;
                try {
                    if (string_items.Length > 1)
                        loopTimes = int.Parse(string_items[1]);
                    MusicItem mi = new MusicItem(string_items[0], loopTimes, 0f, 10f, 20f);
                    bgMusicList.Add(mi);
                    bgMusicChoose.Add(mi);
                } catch (FormatException fe) {
                    Debug.Log(fe.Message);
                }
            }
        }

        if (spMusics != null) {
            foreach (string music in spMusics) {
                string[] string_items = music.Split(':');
                int loopTimes = -1;
                if (string_items == null || string_items.Length < 1 || string_items[0].Length < 1)
                    continue;
                try {
                    if (string_items.Length > 1)
                        loopTimes = int.Parse(string_items[1]);
                    MusicItem mi = new MusicItem(Resource.GetResourceName(int.Parse(string_items[0])), loopTimes, 0f, 10f, 20f);
                    spMusicList.Add(mi);
                    spMusicChoose.Add(mi);
                } catch (FormatException fe) {
                    Debug.Log(fe.Message);
                }
            }
        }
        // Because PlayMusic(EMUSIC_TYPE) ignores the mode already set, leaving STOP here ensures
        // that the next request for scene or boss mode takes effect.
        currentMusicMode = EMUSIC_TYPE.EMUSIC_STOP;
        musicPlayMode = playMode;
        sceneMusicDelay = playDelay;
        current_music = null;
        current_scene_music = null;
    }

    // 播放指定音乐
    public void PlayMusic(EMUSIC_TYPE musicType)
    {
        // A request for the mode already active is ignored, so calling this every frame does not
        // restart the music.
        if(currentMusicMode == musicType){
            return;
        }
        stopMusicTime = 0f;
        StopMusic();
        musicDirty = true;
        currentMusicMode = musicType;
        // 调整音量
        if (musicSource)
        {
            // Scene and boss modes set the source silent here and take their level from
            // MusicFadeUpdate once a track plays; other modes are set to the music volume.
            if (currentMusicMode != EMUSIC_TYPE.EMUSIC_SCENE && currentMusicMode != EMUSIC_TYPE.EMUSIC_BOSS)
                musicSource.volume = musicVolume;
            else
                musicSource.volume = 0f;
        }
        UnityEngine.Debug.Log("播放音乐类型:" + musicType);
    }

    // 进入boss区,切换boss音乐
    public void OnEnterBossArea(bool is_in)
    {
        // Leaving the area (false) does not switch the mode back.
        if(is_in)
            PlayMusic(EMUSIC_TYPE.EMUSIC_BOSS);
    }

    public int PlaySound(string name, float start = 0f, float remain = 0f)
    {
        return PlaySound(name, false, start, remain);
    }
    // remain : -1f => LOOP, 0f => PLAY, > 0f => SHORT
    int PlaySound(string name, bool loop, float start = 0f, float remain = 0f)
    {
        // A timed play whose start is past remain is refused, as are names that already failed to
        // load; -1 is also returned when no slot is free, and StopSound ignores -1.
        if (name == null || name.Length < 1 || (remain>0f && start>remain) || loadFailedList.Contains(name))
            return -1;
        int sIdx = GetAudioSourceIndex();
        if (sIdx == -1)
            return -1;
        // The slot is reserved before either branch. For a cached clip it is freed as soon as the
        // clip plays; for a queued load it stays reserved until Load finishes.
        sourceOccupy[sIdx] = true;
        if (soundDictionary.ContainsKey(name))
        {
            soundSources[sIdx].volume = soundVolume;
            soundSources[sIdx].clip = soundDictionary[name].audioClip;
            // Looping is switched on when remain is negative or longer than the clip. Example: a 2
            // second clip with remain 5 loops and is stopped by UpdateSound after 5 seconds; with
            // remain 1 it is cut at 1 second.
            soundSources[sIdx].loop = remain > soundSources[sIdx].clip.length || remain < 0f;
            soundSources[sIdx].Play();
            soundSources[sIdx].time = start;
            sourceOccupy[sIdx] = false;
            if (remain == 0f) {
                // lastPlay holds when the play should end: Time.time plus the clip length or
                // remain, or the negative remain itself for a loop.
                soundDictionary[name].lastPlay = Time.time + soundSources[sIdx].clip.length;
            } else {
                if (remain > 0f) {
                    soundDictionary[name].lastPlay = Time.time + remain;
                    soundItems.Add(new SoundPlayEvent(sIdx, remain));
                }
                else {
                    soundDictionary[name].lastPlay = remain;
                }
            }
        } else {
            // An uncached clip is queued with the slot index, so Load later plays it on that slot
            // with the same start and remain.
            LoadSound(name, EAUDIO_TYPE.EAUDIO_SOUND, true, soundVolume, start, sIdx, remain);
        }
        return sIdx;
    }

    /// <summary>
    /// Returns the lowest slot that is neither playing nor reserved, or -1 when all 32 are busy.
    /// </summary>
    int GetAudioSourceIndex() {
        int idx = -1;
        for (int i = 0; i < MAX_AUDIOSOURCE_COUNT; i++)
        {
            if (!soundSources[i].isPlaying && !sourceOccupy[i])
            {
                idx = i;
                break;
            }
        }

        if (idx < 0)
            UnityEngine.Debug.Log("音源不足无法播放:" + name);
        return idx;
    }

    public void PlayVoice(string name)
    {
        // Voice clips share the effect cache but always play once from the start on the single
        // voice source, replacing any line already playing.
        if (name == null || name.Length < 1 || loadFailedList.Contains(name))
            return;

        if (soundDictionary.ContainsKey(name))
        {
            voiceSource.volume = soundVolume;
            voiceSource.clip = soundDictionary[name].audioClip;
            voiceSource.loop = false;
            voiceSource.time = 0f;
            voiceSource.Play();
        }
        else
        {
            LoadSound(name, EAUDIO_TYPE.EAUDIO_VOICE, true, soundVolume, 0f, -1, 0f);
        }
    }

    public void PlayVoice(AudioClip audio_clip)
    {
        // The supplied clip is played without being cached.
        if (audio_clip == null)
            return;

        voiceSource.volume = soundVolume;
        voiceSource.clip = audio_clip;
        voiceSource.loop = false;
        voiceSource.time = 0f;
        voiceSource.Play();
    }

    public void StopSound(int source)
    {
        // Out-of-range indexes are ignored, including the -1 that PlaySound returns on failure.
        if (source < 0 || source >= MAX_AUDIOSOURCE_COUNT)
            return;
        soundSources[source].Stop();
    }

    void PlayMusic(string name, bool loop, float start, float volume)
    {
        UnityEngine.Debug.Log("播放音乐 : " + name + "时间偏移:" + start);
        if (name == null || name.Length < 1)
            return;

        if (isSwitching)      // 正在切换背景音乐
            return;

        isSwitching = true;
        StopMusic();

        if(musicDictionary.ContainsKey(name))
        {
            switch (musicDictionary[name].audioClip.loadState)
            {
                case AudioDataLoadState.Loaded:
                    musicSource.volume = musicVolume;
                    musicSource.clip = musicDictionary[name].audioClip;
                    musicSource.loop = loop;
                    musicSource.Play();
                    musicSource.time = start;
                    // Starting a track resets the scene gap, so the next pick waits
                    // sceneMusicDelay after this track ends.
                    stopMusicTime = sceneMusicDelay;
                    isSwitching = false;
                    break;
                case AudioDataLoadState.Unloaded:
                    musicDictionary.Remove(name);
                    LoadSound(name, EAUDIO_TYPE.EAUDIO_MUSIC, true, volume, start, -1, loop ? -1f : 0f);
                    break;
            }
        }
        else
        {
            LoadSound(name, EAUDIO_TYPE.EAUDIO_MUSIC, true, volume, start, -1, loop ? -1f : 0f);
        }
        // playMusicTime is set even when the clip is only queued; the finish mode measures its one
        // second from here.
        playMusicTime = Time.time;
    }

    public float CurrentMusicTime()
    {
        // Returns 0 rather than a stale position when no clip is assigned, as after StopMusic.
        if (!musicSource || !musicSource.clip)
            return 0f;
        return musicSource.time;
    }

    public void StopMusic()
    {
        musicSource.Stop();
        musicSource.clip = null;
        this.isSwitching = false;
    }

    public void UnLoadSound(string name)
    {
        if (name == null || name.Length < 1)
            return;

        foreach (AudioSource audio in soundSources)
        {
            // Matching by clip name works because Load renames each clip to its cache key.
            if (audio.clip && audio.clip.name == name)
            {
                audio.Stop();
                audio.clip = null;
            }
        }

        if (soundDictionary.ContainsKey(name))
        {
            // The bundle was unloaded when the clip loaded, so the clip itself is released; the
            // sources are detached from it first.
            Resources.UnloadAsset(soundDictionary[name].audioClip);
            soundDictionary[name].audioClip = null;
            soundDictionary.Remove(name);
        }
        UnityEngine.Debug.Log("audio unload : " + name);
    }

    /// <summary>
    /// The voice source is muted but not stopped. Names in loadFailedList stay refused, and every
    /// other name has to be loaded again afterwards.
    /// </summary>
    public void ClearAllAudio()
    {
        AudioSource[] all_audio = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        foreach (AudioSource audio in all_audio)
        {
            if (audio != musicSource)
                audio.volume = 0f;
        }
        // The slots reserved by the dropped sound loads are freed with them.
        foreach (LoadItem item in loadList)
        {
            if (item.source != -1)
                sourceOccupy[item.source] = false;
        }
        loadList.Clear();
        foreach (AudioSource audio in soundSources)
        {
            audio.Stop();
            audio.clip = null;
        }

        musicSource.Stop();
        musicSource.clip = null;

        // Only the cache references are dropped here; unlike UnLoadSound, no clip is unloaded
        // explicitly.
        foreach (AudioInfo ai in soundDictionary.Values)
        {
            ai.audioClip = null;
        }
        soundDictionary.Clear();
        foreach (AudioInfo ai in musicDictionary.Values)
        {
            ai.audioClip = null;
        }
        musicDictionary.Clear();
    }

    void OnApplicationQuit()
    {
        ClearAllAudio();
    }

    /// <summary>
    /// Cache entry; the bundle is unloaded with false right after the clip is taken, which keeps
    /// the loaded clip usable.
    /// </summary>
    public class AudioInfo
    {
        public string name = string.Empty;
        public AudioClip audioClip;
        public AssetBundle assetBundle;
        public float lastPlay;
    }
    Dictionary<string, AudioInfo> soundDictionary = new Dictionary<string, AudioInfo>();
    Dictionary<string, AudioInfo> musicDictionary = new Dictionary<string, AudioInfo>();
    /// <summary>
    /// Names that failed once. PlaySound, PlayVoice, LoadSound and scene track picks all check it,
    /// and nothing in this class removes entries, so a failure holds for the manager's lifetime.
    /// </summary>
    List<string> loadFailedList = new List<string>();

    void LoadSound(string name, EAUDIO_TYPE audioType, bool autoPlay, float volume, float start = 0f, int source = 0, float remain = 0f)
    {
        // This only queues the request and does not merge duplicates; Load skips the fetch when
        // the name is already cached by the time it runs.
        if (loadFailedList.Contains(name))
            return;
        loadList.Enqueue(new LoadItem(name, audioType, autoPlay, volume, start, source, remain));
    }
    IEnumerator Load(string name, EAUDIO_TYPE audioType, bool autoPlay, float volume, float start, int source = 0, float remain = 0f)
    {
        Dictionary<string, AudioInfo> audioDictionarys = null;
        // Music goes to musicDictionary, while sound and voice share soundDictionary.
        switch (audioType)
        {
            case EAUDIO_TYPE.EAUDIO_SOUND: audioDictionarys = soundDictionary; break;
            case EAUDIO_TYPE.EAUDIO_MUSIC: audioDictionarys = musicDictionary; break;
            case EAUDIO_TYPE.EAUDIO_VOICE: audioDictionarys = soundDictionary; break;
        }
        Debuger.Log("==== "+name);
        if (!audioDictionarys.ContainsKey(name))
        {
            string fileUrl = Resource.R_DIR + "au/" + name;
            // With EXTERNAL_RES the bundle is fetched through WWW from the resource path;
            // otherwise the same path is loaded from Resources as a TextAsset whose bytes hold the
            // bundle.
            if (Config.EXTERNAL_RES) {
                WWW www = new WWW(fileUrl);
                yield return www;
                if (www.error == null)
                {
                    try {
                        AssetBundle ab = www.assetBundle;
                        AudioInfo audioInfo = new AudioInfo();
                        audioInfo.assetBundle = ab;
                        audioInfo.audioClip = ab.mainAsset as AudioClip;
                        audioInfo.name = name;
                        audioInfo.audioClip.name = audioInfo.name;
                        audioDictionarys.Add(name, audioInfo);
                        // Unload(false) frees the bundle but keeps the clip just taken from it.
                        audioInfo.assetBundle.Unload(false);
                    }
                    catch (Exception ex) {
                        // Any failure while reading the bundle, such as a main asset that is not
                        // an AudioClip, marks the name as failed.
                        Debug.LogError(ex);
                        loadFailedList.Add(name);
                    }
                }
                else
                {
                    Debug.Log("音频文件 : " + name + " 加载错误!" + (www.error==null? string.Empty : www.error));
                    loadFailedList.Add(name);
                }
                www.Dispose();
            }
            else {
                TextAsset data = (TextAsset)Resources.Load(fileUrl, typeof(TextAsset));
                if (data == null) {
                    Debuger.LogWarning("空资源=" + fileUrl);
                    loadFailedList.Add(name);
                }
                else {
                    AssetBundleCreateRequest abRequest = AssetBundle.LoadFromMemoryAsync(data.bytes);
                    yield return abRequest;
                    if (abRequest.assetBundle != null && abRequest.assetBundle.mainAsset is AudioClip) {
                        AssetBundle ab = abRequest.assetBundle;
                        AudioInfo audioInfo = new AudioInfo();
                        audioInfo.assetBundle = ab;
                        audioInfo.audioClip = ab.mainAsset as AudioClip;
                        audioInfo.name = name;
                        audioInfo.audioClip.name = audioInfo.name;
                        audioDictionarys.Add(name, audioInfo);
                        audioInfo.assetBundle.Unload(false);
                    }
                    else {
                        loadFailedList.Add(name);
                    }
                }
                // The TextAsset is released on both success and failure once its bytes have been
                // read.
                if (data != null)
                    Resources.UnloadAsset(data);
                data = null;
            }
        }

        // Playback happens whether the clip was fetched now or was already cached; a failed load
        // plays nothing but still frees its slot below.
        if (autoPlay)
        {
            if (audioDictionarys.ContainsKey(name))
            {
                AudioInfo audioInfo = audioDictionarys[name];
                if (audioType == EAUDIO_TYPE.EAUDIO_SOUND)
                {
                    // This follows the same loop and lastPlay rules as the cached branch of
                    // PlaySound.
                    soundSources[source].volume = volume;
                    soundSources[source].clip = audioInfo.audioClip;
                    soundSources[source].loop = remain > soundSources[source].clip.length || remain < 0f;
                    soundSources[source].Play();
                    soundSources[source].time = start;
                    if (remain == 0f) {
                        audioInfo.lastPlay = Time.time + soundSources[source].clip.length;
                    } else {
                        if (remain > 0f) {
                            soundItems.Add(new SoundPlayEvent(source, remain));
                            audioInfo.lastPlay = Time.time + remain;
                        }
                        else {
                            audioInfo.lastPlay = remain;
                        }
                    }
                }
                else if (audioType == EAUDIO_TYPE.EAUDIO_MUSIC)
                {
                    // Plays whatever music was queued, even if the mode has changed since;
                    // UpdateMusic acts on that mode on the next frame.
                    musicSource.volume = volume;
                    musicSource.clip = musicDictionary[name].audioClip;
                    musicSource.loop = remain > musicSource.clip.length || remain < 0f;
                    musicSource.Play();
                    musicSource.time = start;
                    stopMusicTime = sceneMusicDelay;
                }
                else
                {
                    voiceSource.volume = volume;
                    voiceSource.clip = audioInfo.audioClip;
                    voiceSource.loop = false;
                    voiceSource.time = 0f;
                    voiceSource.Play();
                }
            }
        }

        // Freeing the slot and clearing isLoading last lets Update start the next queued load on a
        // later frame.
        if (source != -1)
            sourceOccupy[source] = false;
        isSwitching = false;
        this.isLoading = false;
    }
}
