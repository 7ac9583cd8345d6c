using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key from the Localization sheet (key, English, Korean), in the system language.
/// </summary>
public class GoogleDocsLocalization
{
    const string DOC = "Localization";
    const int INDEX_ENGLISH = 1;
    const int INDEX_KOREAN = 2;

    static GoogleDocsLocalization instance;
    public static GoogleDocsLocalization Instance
    {
        get
        {
            if (instance == null)
                instance = new GoogleDocsLocalization();
            return instance;
        }
    }

    Dictionary<string, int> rows = new Dictionary<string, int>();

    GoogleDocsLocalization()
    {
        int count = GoogleDocAPI.GetCount(DOC);
        for (int i = 1; i <= count; i++)
            rows[GoogleDocAPI.GetValue<string>(DOC, i, 0, string.Empty)] = i;
    }

    public bool IsKorean
    {
        get { return Application.systemLanguage == SystemLanguage.Korean; }
    }

    /// <summary>
    /// The key itself when the sheet has no text for it.
    /// </summary>
    public string Get(string key)
    {
        int row;
        if (key == null || !rows.TryGetValue(key, out row))
            return key;
        string text = GoogleDocAPI.GetValue<string>(DOC, row, IsKorean ? INDEX_KOREAN : INDEX_ENGLISH, string.Empty);
        return text.Length > 0 ? text : key;
    }

    public string Format(string key, params object[] args)
    {
        return string.Format(Get(key), args);
    }
}
