/*
 * Keeps one GameData in memory, saved as XML to a fixed file name under a per-platform folder and
 * loaded back in Awake.
 */
using UnityEngine;

public class GameDataManager : MonoBehaviour
{
    public GameData gameData = null;

    private string dataFileName = "tankyWarData.dat";
    private XmlSaver xs = new XmlSaver();

    public void Awake()
    {
        gameData = new GameData();
        // The device identifier set here is what Load compares with the saved key.
        gameData.key = SystemInfo.deviceUniqueIdentifier;

        Load();

    }

    public void Save()
    {
        string path = GetDataPath() + "/" + dataFileName;

        string dataAsXml = xs.SerializeObject(gameData, typeof(GameData));

        xs.CreateXML(path, dataAsXml);
    }

    public void Load()
    {
        string path = GetDataPath() + "/" + dataFileName;

        if (xs.hasFile(path)) //如果存在本地数据
        {
            string dataAsXml = xs.LoadXML(path);
            GameData loadData = xs.DeserializeObject(dataAsXml, typeof(GameData)) as GameData;

            // Saved data replaces the defaults only when its key matches this device's identifier;
            // otherwise the defaults stay and the file is left as is.
            if (loadData.key == gameData.key)
            {
                gameData = loadData;
            }
        }
        else //读取失败，重新生成本地数据
        {
            // With no file yet, the defaults are written so later loads find one.
            if (gameData != null)
            {
                Save();
            }
        }
    }

    static string GetDataPath()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //如果是苹果机备份到document文件夹
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);

            path = path.Substring(0, path.LastIndexOf('/'));

            return path + "/Documents";
        }

        return Application.persistentDataPath;
    }
}
