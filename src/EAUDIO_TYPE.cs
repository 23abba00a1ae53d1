/// <summary>
/// Kind of a clip AudioManager loads: sounds and voices share the sound pool, music has its own.
/// </summary>
public enum EAUDIO_TYPE
{
    EAUDIO_SOUND,
    EAUDIO_MUSIC,
    EAUDIO_VOICE,
}
