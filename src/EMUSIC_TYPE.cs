/// <summary>
/// The music AudioManager.PlayMusic plays.
/// </summary>
public enum EMUSIC_TYPE
{
    EMUSIC_SCENE,
    EMUSIC_FINISH,
    EMUSIC_BOSS,
    EMUSIC_LOGIN,
    EMUSIC_BACK_TO_TOWN,
    EMUSIC_ROLE,
    EMUSIC_STOP,
}
