using UnityEngine;

/// <summary>
/// The game's settings: those from config.txt (set by Resource.ReadConfig) and the player's own
/// switches of the setting tab, which are kept in PlayerPrefs.
/// </summary>
public class Config
{
    //------------config.txt
    public static bool isDebugLog;
    public static string ver;
    public static string resourceVer;
    public static string buildTime;
    public static string CHANNEL_ID;
    public static string CHANNEL_NAME;
    /// <summary>Data and bundles come from the external folder instead of Resources.</summary>
    public static bool EXTERNAL_RES;
    public static string DEVICE_ID;
    public static bool enablePay;
    public static bool EnableGuide;
    /// <summary>Subfolder of the localised UI, layouts and icons; also the language of S._.</summary>
    public static string language;

    //------------the player's settings (setting tab)
    public static bool isMusic = true;
    public static bool isSoundEffect = true;
    /// <summary>Ask before entering the next layer of a dungeon.</summary>
    public static bool isShowQuestionWhenGoToNext = true;

    /// <summary>Units cast shadows; off on phones.</summary>
    public static bool isCastShadow = false;

    /// <summary>Effect bundles played on the player when a potion is used.</summary>
    public const string EFFECT_ADD_HP = "jiaxue";
    public const string EFFECT_ADD_ENERGY = "jianeng";

    const string KEY_MUSIC = "SET_MUSIC";
    const string KEY_SOUND_EFFECT = "SET_SOUND_EFFECT";
    const string KEY_QUESTION_NEXT = "SET_QUESTION_NEXT";

    /// <summary>
    /// Runs once at start, after the screen scale is known: reads the player's settings and loads
    /// the common font and text styles (their sizes follow Utils.scaleX).
    /// </summary>
    public static void InitSystem()
    {
        isMusic = PlayerPrefs.GetInt(KEY_MUSIC, 1) == 1;
        isSoundEffect = PlayerPrefs.GetInt(KEY_SOUND_EFFECT, 1) == 1;
        isShowQuestionWhenGoToNext = PlayerPrefs.GetInt(KEY_QUESTION_NEXT, 1) == 1;

        CommonFont.Load(true);
        CommonText.Load(true);
    }

    public static bool GetIsMusic()
    {
        return isMusic;
    }

    public static bool GetIsSoundEffect()
    {
        return isSoundEffect;
    }

    public static void SetIsMusic(bool on)
    {
        isMusic = on;
        PlayerPrefs.SetInt(KEY_MUSIC, on ? 1 : 0);
        ApplySound();
    }

    public static void SetIsSoundEffect(bool on)
    {
        isSoundEffect = on;
        PlayerPrefs.SetInt(KEY_SOUND_EFFECT, on ? 1 : 0);
        ApplySound();
    }

    public static void SetIsShowQuestionWhenGoToNext(bool on)
    {
        isShowQuestionWhenGoToNext = on;
        PlayerPrefs.SetInt(KEY_QUESTION_NEXT, on ? 1 : 0);
    }

    /// <summary>
    /// The audio manager takes its volumes from these settings.
    /// </summary>
    static void ApplySound()
    {
        if (Control.audioManager != null)
        {
            Control.audioManager.LoadSoundValue();
        }
    }
}
