/// <summary>
/// How the scene's tracks follow each other (cast from DomeSceneCore.bMusicMode).
/// </summary>
public enum EMUSIC_PLAY_MODE
{
    EMUSIC_PLAY_RANDOM,
    EMUSIC_PLAY_ODER,
}
