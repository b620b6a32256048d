using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Reads the localisation table: a header row of language codes after "key", then one row per key.
/// Quoted values may hold commas; their doubled quotes are left for LocalisationSystem to undo.
/// </summary>
public class CSVLoader
{
    /// <summary>
    /// A comma followed by an even number of quotes up to the end of the line, so not inside quotes.
    /// </summary>
    private static readonly Regex FieldSeparator = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

    private TextAsset _csvFile;

    public void LoadCSV()
    {
        _csvFile = Resources.Load<TextAsset>("localisation");
    }

    public Dictionary<string, string> GetDictionairyValues(string attributeId)
    {
        var dictionary = new Dictionary<string, string>();
        string[] lines = _csvFile.text.Split('\n');
        int column = Array.IndexOf(FieldSeparator.Split(lines[0].TrimEnd('\r')), attributeId);

        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            if (line.Length == 0)
            {
                continue;
            }

            string[] fields = FieldSeparator.Split(line);
            dictionary[Unquote(fields[0])] = Unquote(fields[column]);
        }

        return dictionary;
    }

    private static string Unquote(string field)
    {
        return field.Length >= 2 && field[0] == '"' && field[field.Length - 1] == '"'
            ? field.Substring(1, field.Length - 2)
            : field;
    }
}
