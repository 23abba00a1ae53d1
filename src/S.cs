using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts are written in Chinese in the code; S._ gives the text in Config.language.
/// The translations are the TextAsset "Lang/&lt;language&gt;", one "source&lt;TAB&gt;translation" a
/// line. A language without that file, or a text it does not hold, keeps the source text, as
/// does any call made before the config has set a language (static initialisers).
/// </summary>
public class S
{
    static string loadedLanguage;
    static Dictionary<string, string> texts;

    public static string _(string text)
    {
        if (text == null || Config.language == null)
        {
            return text;
        }
        if (loadedLanguage != Config.language)
        {
            Load(Config.language);
        }
        string translated;
        if (texts != null && texts.TryGetValue(text, out translated))
        {
            return translated;
        }
        return text;
    }

    static void Load(string language)
    {
        loadedLanguage = language;
        texts = null;
        TextAsset asset = (TextAsset)Resources.Load("Lang/" + language, typeof(TextAsset));
        if (asset == null)
        {
            return;
        }
        texts = new Dictionary<string, string>();
        string[] lines = asset.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string[] pair = lines[i].TrimEnd('\r').Split('\t');
            if (pair.Length == 2 && !texts.ContainsKey(pair[0]))
            {
                texts.Add(pair[0], pair[1].Replace("\\n", "\n"));
            }
        }
        Resources.UnloadAsset(asset);
    }
}
