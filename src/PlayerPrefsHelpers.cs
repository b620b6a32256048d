/*
 * Reads PlayerPrefs values with a fallback default and passes the result to an optional callback.
 * It also offers Toggle and TMP_Dropdown extensions that store each change as an int before
 * running an action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class PlayerPrefsHelpers
{
    public static bool LoadBool(string key, bool defaultValue = true, Action<bool> action = null)
    {
        // Booleans are stored as ints. Only a stored 1 reads as true, so a stored 2 gives false;
        // the default applies only when the key is missing.
        var value = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : defaultValue;

        // The callback gets the same value that is returned, whether it was stored or the default.
        action?.Invoke(value);
        return value;
    }
    
    public static int LoadInt(string key, int defaultValue = 0, Action<int> action = null)
    {
        var value = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : defaultValue;

        action?.Invoke(value);
        return value;
    }
    
    public static float LoadFloat(string key, float defaultValue = 0.5f, Action<float> action = null)
    {
        var value = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key) : defaultValue;

        action?.Invoke(value);
        return value;
    }
    
    public static void SaveToggleValueOnChange(this Toggle toggle, string key, Action<bool> action)
    {
        // The lambda parameter is a bool, so this calls the bool overload of SaveAndCall.
        toggle.onValueChanged.AddListener(index =>
        {
            SaveAndCall(key, index, action);
        });
    }

    public static void SaveDropdownValueOnChange(this TMP_Dropdown dropdown, string key, Action<int> action)
    {
        dropdown.onValueChanged.AddListener(index =>
        {
            SaveAndCall(key, index, action);
        });
    }

    private static void SaveAndCall(string key, int value, Action<int> action)
    {
        // The value is written before the action runs. Since the action is called without a null
        // check, a null action throws only after the write.
        PlayerPrefs.SetInt(key, value);
        action(value);
    }

    private static void SaveAndCall(string key, bool value, Action<bool> action)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        action(value);
    }
}
