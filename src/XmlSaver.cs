/*
 * Turns objects into indented XML text and back with XmlSerializer, and writes and reads such text
 * as UTF-8 files; SerializeObject's text can go to CreateXML, and LoadXML's result back through
 * DeserializeObject with the same type.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Saves objects as XML files (GameDataManager's settings file): XmlSerializer text in UTF-8.
/// </summary>
public class XmlSaver
{
    public string SerializeObject(object obj, Type type)
    {
        XmlSerializer xs = new XmlSerializer(type);
        using (MemoryStream ms = new MemoryStream())
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF8Encoding(false) writes no byte-order mark, so the string returned below starts
            // with the XML declaration and not a BOM character.
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                xs.Serialize(writer, obj);
            }
            // This runs after the writer's using block has closed it, so everything the writer
            // buffered is already in ms.
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }

    public object DeserializeObject(string xml, Type type)
    {
        XmlSerializer xs = new XmlSerializer(type);
        using (StringReader reader = new StringReader(xml))
        {
            return xs.Deserialize(reader);
        }
    }

    public void CreateXML(string path, string data)
    {
        // Replaces any file already at path.
        File.WriteAllText(path, data, new UTF8Encoding(false));
    }

    public string LoadXML(string path)
    {
        return File.ReadAllText(path, Encoding.UTF8);
    }

    public bool hasFile(string path)
    {
        return File.Exists(path);
    }
}
