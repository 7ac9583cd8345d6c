using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads cells of the CSV sheets in Resources; each sheet is parsed once. Row 0 is the header.
/// </summary>
public static class GoogleDocAPI
{
    static Dictionary<string, List<string[]>> sheets = new Dictionary<string, List<string[]>>();

    static List<string[]> Load(string doc)
    {
        List<string[]> rows;
        if (sheets.TryGetValue(doc, out rows))
            return rows;

        rows = new List<string[]>();
        TextAsset asset = Resources.Load<TextAsset>(doc);
        if (asset == null)
            Debug.LogError("Sheet not found: " + doc);
        else
        {
            StringBuilder field = new StringBuilder();
            foreach (string text in asset.text.Split('\n'))
            {
                string line = text.TrimEnd('\r');
                if (line.Length == 0)
                    continue;

                // Commas inside double quotes stay in the field; "" is a quote.
                List<string> fields = new List<string>();
                bool quoted = false;
                for (int i = 0; i < line.Length; i++)
                {
                    char c = line[i];
                    if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                        field.Append(line[++i]);
                    else if (c == '"')
                        quoted = !quoted;
                    else if (c == ',' && !quoted)
                    {
                        fields.Add(field.ToString());
                        field.Length = 0;
                    }
                    else
                        field.Append(c);
                }
                fields.Add(field.ToString());
                field.Length = 0;
                rows.Add(fields.ToArray());
            }
        }
        sheets[doc] = rows;
        return rows;
    }

    /// <summary>
    /// Number of data rows, the header not counted.
    /// </summary>
    public static int GetCount(string doc)
    {
        return Math.Max(0, Load(doc).Count - 1);
    }

    /// <summary>
    /// The cell as T; a missing cell or one that does not parse gives defaultValue. Enums take
    /// their number or name.
    /// </summary>
    public static T GetValue<T>(string doc, int row, int column, T defaultValue)
    {
        List<string[]> rows = Load(doc);
        if (row < 0 || row >= rows.Count || column < 0 || column >= rows[row].Length)
            return defaultValue;

        string cell = rows[row][column].Trim();
        Type type = typeof(T);
        if (type == typeof(string))
            return (T)(object)cell;
        try
        {
            if (type.IsEnum)
                return (T)Enum.Parse(type, cell, true);
            return (T)Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }
}
