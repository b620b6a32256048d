/*
 * Serializable wrapper around a translation key. Its value is looked up again on every read, and
 * strings convert to it implicitly.
 */
using System;

[Serializable]
public struct LocalisedString
{
    public string key;
    
    public LocalisedString(string key)
    {
        this.key = key;
    }

    public string value => LocalisationSystem.GetLocalisedValue(key);
    
    public static implicit operator LocalisedString(string key) => new LocalisedString(key);
}
