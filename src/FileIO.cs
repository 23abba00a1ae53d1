using System.IO;
using UnityEngine;

/// <summary>
/// Reads one binary data table: little-endian numbers, strings as BinaryReader writes them
/// (a 7-bit encoded length, then UTF-8). Tables are TextAssets under Resources
/// (AllRes/d/&lt;name&gt;), or files under the external folder when config "extra_res" is 1.
/// Use: new FileIO(name, true), CheckFile(), the Get* reads in the table's order, Close().
/// </summary>
public class FileIO
{
    string path;
    TextAsset asset;
    Stream stream;
    BinaryReader reader;

    /// <param name="inDatDir">true: fileName is a table in Resource.DAT_DIR; false: fileName is
    /// the whole path.</param>
    public FileIO(string fileName, bool inDatDir)
    {
        path = inDatDir ? Resource.DAT_DIR + fileName : fileName;
    }

    /// <summary>
    /// Opens the table; false when it does not exist.
    /// </summary>
    public bool CheckFile()
    {
        if (Config.EXTERNAL_RES)
        {
            if (!File.Exists(path))
            {
                Debuger.LogError("FileIO: no file " + path);
                return false;
            }
            stream = File.OpenRead(path);
        }
        else
        {
            asset = (TextAsset)Resources.Load(path, typeof(TextAsset));
            if (asset == null)
            {
                Debuger.LogError("FileIO: no table " + path);
                return false;
            }
            stream = new MemoryStream(asset.bytes);
        }
        reader = new BinaryReader(stream);
        return true;
    }

    public short GetShort()
    {
        return reader.ReadInt16();
    }

    public int GetInt()
    {
        return reader.ReadInt32();
    }

    public byte GetByte()
    {
        return reader.ReadByte();
    }

    public float GetFloat()
    {
        return reader.ReadSingle();
    }

    public string GetString()
    {
        return reader.ReadString();
    }

    /// <summary>
    /// Safe to call when CheckFile failed.
    /// </summary>
    public void Close()
    {
        if (reader != null)
        {
            reader.Close();
            reader = null;
        }
        stream = null;
        if (asset != null)
        {
            Resources.UnloadAsset(asset);
            asset = null;
        }
    }
}
