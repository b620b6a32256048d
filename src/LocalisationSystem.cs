/*
 * Static translation lookup built from a CSV file. Init reads the saved language and font from
 * PlayerPrefs, loads the CSV, and fills the per-language dictionaries. Every public lookup calls
 * Init first if it has not run. GetLocalisedValue uses the current language's dictionary, falls
 * back to English and then to the key itself, and turns doubled quotes into single quotes. The
 * Substitute overloads fill "$PARAM$" placeholders in the result.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class LocalisationSystem
{
    private static System.Collections.Generic.Dictionary<string, string> localisedEN;
    private static System.Collections.Generic.Dictionary<string, string> localisedFR;
    private static System.Collections.Generic.Dictionary<string, string> localisedNL;
    private static System.Collections.Generic.Dictionary<string, string> localisedDE;
    private static System.Collections.Generic.Dictionary<string, string> localisedES;
    private static System.Collections.Generic.Dictionary<string, string> localisedJP;
    private static System.Collections.Generic.Dictionary<string, string> localisedCH;
    private static System.Collections.Generic.Dictionary<string, string> localisedIT;
    private static System.Collections.Generic.Dictionary<string, string> localisedPT;
    private static System.Collections.Generic.Dictionary<string, string> localisedKR;
    private static System.Collections.Generic.Dictionary<string, string> localisedRU;
    private static System.Collections.Generic.Dictionary<string, string> localisedAR;
    private static System.Collections.Generic.Dictionary<string, string> localisedDK;

    public static CSVLoader csvLoader;
    public static bool isInit;

    /// <summary>
    /// Regex.Escape makes the pattern match the literal text "$PARAM$", not regex syntax.
    /// </summary>
    private static readonly Regex Regex = new Regex(Regex.Escape("$PARAM$"));

    /// <summary>
    /// Changing this takes effect on the next lookup, because nothing is cached per language.
    /// </summary>
    public static Language language = Language.English;

    public enum Language
    {
        English,
        Nederlands,
        Francais,
        Deutsch,
        Espanol,
        Japanese,
        Chinese,
        Italian,
        Portugese,
        Korean,
        Russian,
        Arabic,
        Danish,
    }

    public static void Init()
    {
        if (PlayerPrefs.HasKey("LanguageSetting"))
        {
            // The saved int is cast straight to Language, so reordering the enum members changes
            // what stored settings mean.
            language = (Language)PlayerPrefs.GetInt("LanguageSetting");
        }

        if (PlayerPrefs.HasKey("FontSetting"))
        {
            MonoSingleton<FontManager>.Instance?.SetOSFont(PlayerPrefs.GetInt("FontSetting"));
        }

        csvLoader = new CSVLoader();
        csvLoader.LoadCSV();
        UpdateDictionaries();

        // The flag is set last, so if loading fails, the next lookup calls Init again.
        isInit = true;
    }

    /// <summary>
    /// UpdateDictionaries needs csvLoader, so it only works after Init has created it. Only seven
    /// dictionaries are filled here: en, fr, nl, de, jp, ch and dk.
    /// </summary>
    public static void UpdateDictionaries()
    {
        localisedEN = csvLoader.GetDictionairyValues("en");
        localisedFR = csvLoader.GetDictionairyValues("fr");
        localisedNL = csvLoader.GetDictionairyValues("nl");
        localisedDE = csvLoader.GetDictionairyValues("de");
        localisedJP = csvLoader.GetDictionairyValues("jp");
        localisedCH = csvLoader.GetDictionairyValues("ch");
        localisedDK = csvLoader.GetDictionairyValues("dk");
    }

    public static System.Collections.Generic.Dictionary<string, string> GetDictionaryForEditor()
    {
        if (!isInit)
        {
            Init();
        }
        // Always returns the English dictionary, whatever the current language is.
        return localisedEN;
    }

    public static bool HasKey(string key)
    {
        if (!isInit)
        {
            Init();
        }
        // Checks English only, so a key that appears only in another language's column reports
        // false.
        return localisedEN.ContainsKey(key);
    }

    public static string GetLocalisedValue(string key)
    {
        if (!isInit)
        {
            Init();
        }
        // On a miss, TryGetValue sets value to null and overwrites this start value. The two
        // checks below handle that case.
        string value = key;
        switch (language)
        {
            case Language.English:
                localisedEN.TryGetValue(key, out value);
                break;
            case Language.Francais:
                localisedFR.TryGetValue(key, out value);
                break;
            case Language.Nederlands:
                localisedNL.TryGetValue(key, out value);
                break;
            case Language.Deutsch:
                localisedDE.TryGetValue(key, out value);
                break;
            case Language.Japanese:
                localisedJP.TryGetValue(key, out value);
                break;
            case Language.Chinese:
                localisedCH.TryGetValue(key, out value);
                break;
            case Language.Danish:
                localisedDK.TryGetValue(key, out value);
                break;
            // Languages with no case above, such as Espanol or Italian, read from English.
            default:
                localisedEN.TryGetValue(key, out value);
                break;
        }

        // Empty or whitespace-only translations also fall back. For example, a key missing in
        // French becomes null, is looked up in English, and if English lacks it too, the key
        // itself is returned.
        if (string.IsNullOrWhiteSpace(value))
        {
            localisedEN.TryGetValue(key, out value);
        }
        
        if (string.IsNullOrWhiteSpace(value))
        {
            value = key;
        }

        return ParseDoubleDoubleQuotes(value);
    }

    public static string GetLocalisedValueSubstitute(string key, params string[] substitutions)
    {
        return Substitute(GetLocalisedValue(key), substitutions);
    }
    
    public static string Substitute(string localisedValue, params string[] substitutions)
    {
        // Each pass replaces only the first remaining placeholder with the next substitution. The
        // loop stops when no placeholder is left or the substitutions run out. For example,
        // "$PARAM$ of $PARAM$" with ("3", "5") becomes "3 of 5". With only ("3"), the second
        // placeholder stays. Each substitution is used as a regex replacement pattern, so "$"
        // sequences inside it are read as Regex substitution tokens.
        for (var i = 0; localisedValue.Contains("$PARAM$") && i < substitutions.Length; i++)
        {
            localisedValue = Regex.Replace(localisedValue, substitutions[i], 1);
        }

        return localisedValue;
    }

    /// <summary>
    /// A call with exactly one string argument picks this overload, not the params version.
    /// </summary>
    public static string GetLocalisedValueSubstitute(string key, string substitution)
    {
        return Substitute(GetLocalisedValue(key), substitution);
    }
    
    public static string Substitute(string localisedValue, string substitution)
    {
        // Replaces every placeholder with the same text, using a literal string replace.
        return localisedValue.Replace("$PARAM$", substitution);
    }

    private static string ParseDoubleDoubleQuotes(string value)
    {
        // Turns each CSV-escaped "" into ", so He said ""hi"" becomes He said "hi".
        return value.Replace("\"\"", "\"");
    }
}
