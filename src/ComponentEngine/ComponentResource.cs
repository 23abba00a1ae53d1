//全局函数或公共数据类
namespace ComponentEngine
{
    public class ComponentResource
    {
        public static string R_DIR = ("AllRes/");
        /// <summary>
        /// Computed once, when the class is first initialized, from Application.dataPath, so it
        /// points inside the running player's data folder.
        /// </summary>
        public static string S_DIR = (UnityEngine.Application.dataPath + "/pc_data/");

        /// <summary>
        /// Each of these ends with '/', so joining one onto another directory string needs no extra
        /// separator.
        /// </summary>
        public static string IMAGE_DIR = ("i/");
        public static string AUDIO_DIR = ("au/");
        public static string DAT_DIR = ("d/");
        public static string ACTOR_DIR = ("a/");
        public static string SCENE_DIR = ("sc/");
        public static string SKILL_DIR = ("sk/");
        public static string EFFECT_DIR = "ef/sk/";
        //ai
        public static string AI_DIR = ("bt/");
        public static string GUIDE_DIR = ("st/");
        
        /// <summary>
        /// I_DIR and the members below have no initializer and keep their defaults until assigned.
        /// </summary>
        public static string I_DIR;

        public static ResourceName GetResourceName;
        public static GetIcon GetIcon;
        public static FreeIcon FreeIcon;
        public static LoadUI LoadUI;
        public static GetPrefab GetPrefab;
    }
}
