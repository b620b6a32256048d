/*
 * SaveEntryData describes one save file, built from its path and the fields packed into its file
 * name. PlayerProfile is the serializable per-profile summary that saves store and the profile
 * list reads back.
 */
using System;

public class SaveEntryData
{
    public string FullName { get; set; }
    public string FileName { get; set; }
    public DateTime TimeStamp { get; set; }
    public SaveType SaveType { get; set; }
    public string SaveName { get; set; }
    /// <summary>
    /// Gold stays a string because it is the text of the second '_'-separated field of the file
    /// name.
    /// </summary>
    public string Gold { get; set; }

    public SaveEntryData(string fullName, string fileName, DateTime timeStamp, SaveType saveType, string saveName,
        string gold)
    {
        FullName = fullName;
        FileName = fileName;
        TimeStamp = timeStamp;
        SaveType = saveType;
        SaveName = saveName;
        Gold = gold;
    }
}

[Serializable]
public class PlayerProfile
{
    public string playerName;
    public SaveType saveType;

    public int gold;
    public GameOptions gameOptions;

    /// <summary>
    /// Filled in only when profiles are listed with screenshots; the NonSerialized attribute makes
    /// serializers that honour it skip the texture.
    /// </summary>
    [NonSerialized]
    public UnityEngine.Texture2D screenshot;
}
