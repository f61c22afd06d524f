// Stand-in for the Localization library: Language.Get reads the strings file (a flat JSON object key -> text).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class Language
{
    static Dictionary<string, string> mStrings;

    public static string FilePath
    {
        get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Strings.json"); }
    }

    // The text for the key, or the key itself when the file has none.
    public static string Get(string key)
    {
        if (key == null) return null;
        if (mStrings == null) mStrings = Load();
        string text;
        return mStrings.TryGetValue(key, out text) ? text : key;
    }

    static Dictionary<string, string> Load()
    {
        if (!File.Exists(FilePath))
        {
            Debug.LogWarning("Language: no strings file at " + FilePath);
            return new Dictionary<string, string>();
        }
        return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            ?? new Dictionary<string, string>();
    }
}
