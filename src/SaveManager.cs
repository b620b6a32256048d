/*
 * Writes, lists, continues and deletes game saves under Application.persistentDataPath plus
 * SavePath, with one folder per profile. SaveGame starts a coroutine that pauses ticks and waits
 * for end of frame. It then copies each subsystem's OnSave result into SaveData.Current, writes
 * the data and the profile overview through SerializationManager, captures a screenshot and trims
 * old auto and quick saves. The timestamp, gold and save name are packed into the save file name,
 * and FileNameToSaveEntry parses them back for the load list and for cleanup. currentPlayer is
 * shared state: saving, listing and continuing all read or replace it, so it decides which profile
 * folder the next save uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RensaTro;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Items;
using RensaTro.SaveSystem;
using RensaTro.Tasks;
using RensaTro.Utils;
using Events;
using DefaultNamespace;
using Marriage;
using Tasks;
using Utils;
using UnityEngine;
using WorldEvent;

/// <summary>
/// Manages saving the game with the current game state.
/// </summary>
public class SaveManager : MonoSingleton<SaveManager>
{
    /// <summary>
    /// Only used to spot the per-profile "Overview.save" file so it is left out of save lists.
    /// </summary>
    private readonly string SaveExtension = ".save";
    /// <summary>
    /// Replaced on every GetProfiles call with the profile folder paths, newest save first.
    /// </summary>
    public string[] saveFiles;
    public string currentPlayer;
    public Texture2D defaultImage;

    public bool TakeScreenshot { get; set; } = true;

    /// <summary>
    /// The text is appended to persistentDataPath with no separator, so limited builds get a
    /// sibling folder whose name ends in " Demo" and keep their saves apart.
    /// </summary>
    public string SavePath =>
        !MonoSingleton<BuildFeatureManager>.Instance.LimitedBuild
            ? "/saves/"
            : " Demo/saves/";

    /// <summary>
    /// Saves the current game
    /// </summary>
    /// <param name="saveType"></param>
    /// <param name="saveName"></param>
    public void SaveGame(GameOptions options, SaveType saveType = SaveType.Manual, string saveName = "")
    {
        // Prevents saving while your dead
        if (MonoSingleton<UIManager>.Instance.gameOverPanel.activeInHierarchy)
        {
            return;
        }

        // A coroutine is needed because the save waits for the end of the frame before gathering
        // state.
        StartCoroutine(SaveGameCoroutine(options, saveType, saveName));
    }

    public IEnumerator SaveGameCoroutine(GameOptions options, SaveType saveType = SaveType.Manual,
        string saveName = "")
    {
        MonoSingleton<UIManager>.Instance.ShowSaving();
        MonoSingleton<TickManager>.Instance.Paused = true;
        // Ticks are paused before the wait, so the rest of the coroutine runs at the end of this
        // frame with the tick-driven state held still.
        yield return new WaitForEndOfFrame();
        // An empty player name keeps the previous currentPlayer, so the save goes into the last
        // used profile folder.
        if (!string.IsNullOrEmpty(options.PlayerName))
        {
            currentPlayer = options.PlayerName;
        }

        PlayerProfile profile = new PlayerProfile()
        {
            playerName = currentPlayer,
            gold = GoldHelper.GetGold(),
            saveType = saveType,
            gameOptions = options,
        };
        SaveData.Current.profile = profile;
        // Each AttemptNullSafeSaving call lets a subsystem that is absent from the scene
        // contribute an empty default value instead of stopping the save.
        SaveData.Current.globalInventory = AttemptNullSafeSaving<List<ResourceRequirement>>(MonoSingleton<GlobalResourceManager>.Instance);
        SaveData.Current.terraformedPositions = TerraformHelper.OnSave();

        // The mouse's world position at save time is stored as lastPosition.
        SaveData.Current.lastPosition = MouseAccessor.Get().GetMouseWorldPosition_Instance(true).ToVector3Int();
        // Grid Save
        SaveData.Current.gridObjects = AttemptNullSafeSaving <List< GridObjectPreset >> (GridManager.GridBuilder);
        // Workers
        SaveData.Current.workers = AttemptNullSafeSaving<List<WorkerControllerPreset>>(MonoSingleton<WorkerManager>.Instance);
        // routes
        SaveData.Current.routes = MonoSingleton<WorkerManager>.Instance != null
            ? (List<Route>)MonoSingleton<WorkerManager>.Instance.OnSaveRoutes()
            : new List<Route>();
        // Active routes come from WorkerManager (empty list if it is absent); paused routes come
        // from RouteManager.
        SaveData.Current.pausedRoutes = AttemptNullSafeSaving<List<Route>>(MonoSingleton<RouteManager>.Instance);
        // Milestones
        SaveData.Current.milestones = AttemptNullSafeSaving<MilestoneSaveData>(MonoSingleton<MilestoneManager>.Instance);
        // buyorders
        SaveData.Current.buyorders = AttemptNullSafeSaving<BuyOrderSaveData>(MonoSingleton<BuyOrderManager>.Instance);
        SaveData.Current.buyHistory = AttemptNullSafeSaving<BuyHistorySaveData>(BuyHistoryManager.Instance);
        // DayNight
        SaveData.Current.dayNight = AttemptNullSafeSaving<DayNightSaveData>(MonoSingleton<DayNightManager>.Instance);
        // TimeBasedTask
        SaveData.Current.timeBasedTasks = AttemptNullSafeSaving<List<TimeBasedTaskSaveData>>(MonoSingleton<TimeBasedTaskManager>.Instance);
        // ItemSalesAndPrices
        SaveData.Current.itemStats = AttemptNullSafeSaving<ItemStatsSaveData>(MonoSingleton<ItemStatsManager>.Instance);
        // Unlockables
        SaveData.Current.unlockablesSaveData =
            AttemptNullSafeSaving<UnlockablesSaveData>(MonoSingleton<UnlockablesManager>.Instance);
        // Factions
        SaveData.Current.factionSaveData = AttemptNullSafeSaving<FactionSaveData>(MonoSingleton<FactionManager>.Instance);
        // Tutorial
        SaveData.Current.currentTutorialName = AttemptNullSafeStringSaving(MonoSingleton<TutorialManager>.Instance);
        // current tick
        SaveData.Current.currentTick = AttemptNullSafeSaving<int>(MonoSingleton<TickManager>.Instance);

        SaveData.Current.materialFoundryData = AttemptNullSafeSaving<List<MaterialFoundrySaveData>>(MonoSingleton<MaterialResearchManager>.Instance);

        SaveData.Current.marriageSaveData =
            AttemptNullSafeSaving<MarriageSaveData>(MonoSingleton<MarriageManager>.Instance);
        SaveData.Current.factionRequestSaveData =
            AttemptNullSafeSaving<FactionRequestSaveData>(MonoSingleton<FactionRequestManager>.Instance);
        SaveData.Current.gridManagerSaveData =
            AttemptNullSafeSaving<GridManagerSaveData>(GridManager.Instance);
        // With no WorldEventManager, new T() for this value tuple gives (null, 0f, 0, default
        // BuyHistoryType, null, null).
        SaveData.Current.currentEvent =
            AttemptNullSafeSaving<(List<ResourceBase>, float, int, BuyHistoryType, string, string)>(MonoSingleton<WorldEventManager>.Instance);

        SaveData.Current.LoadedModNames = MonoSingleton<FIModManager>.Instance.GetLoadedModNames();
        
        // Camera state is written only when a CameraController sits on the main camera or one of
        // its parents; otherwise cameraSaveData keeps whatever SaveData.Current already held.
        var cameraController = Camera.main!.GetComponentInParent<CameraController>();
        if (cameraController != null)
        {
            SaveData.Current.cameraSaveData = (CameraSaveData)cameraController.OnSave();
        }
        // The entry name is built as ToBinary timestamp, then gold, then the optional name.
        // Timestamp 638000, gold 250 and name "Base" give "638000_250__Base"; with no name the
        // result is "638000_250_". The doubled underscore leaves the third field empty, so the
        // name lands in the fourth.
        string saveEntryName = DateTime.Now.ToBinary().ToString()
                               + "_" + profile.gold.ToString()
                               + "_" + (string.IsNullOrEmpty(saveName) ? "" : "_" + saveName);
        Debug.Log("Saving game...");
        SerializationManager.Save(saveType, currentPlayer, saveEntryName, SaveData.Current);
        // The overview holds the profile that GetProfiles later reads back with LoadOverview.
        SerializationManager.SaveOverview(currentPlayer, SaveData.Current.profile);

        //Save Screenshot
        if (TakeScreenshot)
        {
            // There is one Screenshot.png per profile, overwritten by each save; GetProfiles loads
            // it from this same path.
            ScreenCapture.CaptureScreenshot(Application.persistentDataPath + SavePath + profile.playerName
                                            + "/Screenshot.png");
        }

        // Clean up
        CleanUpSaves(profile.playerName);
        // Ticks resume and the indicator hides only after cleanup, so the whole save runs with the
        // game paused.
        MonoSingleton<TickManager>.Instance.Paused = false;
        MonoSingleton<UIManager>.Instance.HideSaving();
    }

    /// <summary>
    /// A null entity yields new T(): an empty list, a default struct or 0. Otherwise the object
    /// returned by OnSave is cast to T, so the type argument must match what that entity returns or
    /// the cast throws InvalidCastException.
    /// </summary>
    private T AttemptNullSafeSaving<T>(ISaveSystemEntity entity) where T : new()
    {
        if (entity == null)
        {
            return new T();
        }
        else
        {
            return (T)entity.OnSave();
        }
    }

    /// <summary>
    /// Kept separate because string has no parameterless constructor and cannot meet the new()
    /// constraint; a missing entity yields "".
    /// </summary>
    private string AttemptNullSafeStringSaving(ISaveSystemEntity entity)
    {
        if (entity == null)
        {
            return "";
        }
        else
        {
            return (string)entity.OnSave();
        }
    }

    /// <summary>
    /// Raised after the whole save tree or a profile folder is removed. It is not raised by
    /// DeleteSave, or when the folder did not exist.
    /// </summary>
    public event EventHandler ProfileDeleted;

    public void DeleteAllSaves()
    {
        if (Directory.Exists(Application.persistentDataPath + SavePath))
        {
            Directory.Delete(Application.persistentDataPath + SavePath,
                true);
            ProfileDeleted?.Invoke(this, EventArgs.Empty);
        }
    }

    public void DeleteSave(string fullPath)
    {
        File.Delete(fullPath);
    }

    public void DeleteProfile(string profileName)
    {
        if (Directory.Exists(Application.persistentDataPath + SavePath + profileName))
        {
            Directory.Delete(Application.persistentDataPath + SavePath + profileName,
                true);
            ProfileDeleted?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Names are checked against the profiles read by GetProfiles, which also creates the save root
    /// if it is missing.
    /// </summary>
    internal string GetValidProfileName(string profileName)
    {
        List<PlayerProfile> names = GetProfiles();
        if (names.Any(x => x.playerName == profileName))
        {
            // Takes the lowest free suffix, so "Bob" with "Bob" and
            // "Bob(1)" present gives "Bob(2)".
            int count = 1;
            while (names.Any(x => x.playerName == $"{profileName}({count})"))
            {
                count++;
            }
            return $"{profileName}({count})";
        }

        return profileName;
    }

    /// <summary>
    /// Cleanup manual saves and quick saves
    /// </summary>
    /// <param name="playerName"></param>
    private void CleanUpSaves(string playerName)
    {
        // GetLoadFilesForProfile also sets currentPlayer to this name, and manual saves are never
        // removed here.
        List<SaveEntryData> loadFiles = GetLoadFilesForProfile(playerName);
        //Autosaves
        IEnumerable<SaveEntryData> autoSaves = loadFiles.Where(x => x.SaveType == SaveType.AutoSave);
        int maxAutoSaves = MonoSingleton<GameOptionsManager>.Instance.MaxAutoSaves;
        // A limit of 0 or less turns trimming off. Example: limit 3 with five autosaves deletes
        // the two oldest.
        if (autoSaves.Count() > maxAutoSaves && maxAutoSaves > 0)
        {
            // Age comes from the timestamp parsed out of each file name, not from file-system
            // times.
            List<SaveEntryData> sortedList = autoSaves.OrderBy(x => x.TimeStamp).ToList();
            while (sortedList.Count() > maxAutoSaves)
            {
                // Delete old date
                File.Delete(sortedList.First().FullName);
                sortedList.Remove(sortedList.First());
            }
        }

        IEnumerable<SaveEntryData> quickSaves = loadFiles.Where(x => x.SaveType == SaveType.QuickSave);
        int maxQuickSaves = MonoSingleton<GameOptionsManager>.Instance.MaxQuickSaves;
        // Quick saves follow the same rule with their own limit.
        if (quickSaves.Count() > maxQuickSaves && maxQuickSaves > 0)
        {
            List<SaveEntryData> sortedList = quickSaves.OrderBy(x => x.TimeStamp).ToList();
            while (sortedList.Count() > maxQuickSaves)
            {
                // Delete old date
                File.Delete(sortedList.First().FullName);
                sortedList.Remove(sortedList.First());
            }
        }
    }

    /// <summary>
    /// Returns all profiles saved into save file Psrsistent data path.
    /// </summary>
    /// <returns></returns>
    public List<PlayerProfile> GetProfiles(bool withScreenshots = false)
    {
        // Creating the root means a first run returns an empty list instead of throwing.
        if (!Directory.Exists(Application.persistentDataPath + SavePath))
        {
            Directory.CreateDirectory(Application.persistentDataPath + SavePath);
        }

        saveFiles = Directory.GetDirectories(Application.persistentDataPath + SavePath);

        // Each profile folder is paired with its most recently accessed file that is neither the
        // overview nor a PNG. Folders with no such file are dropped, and the rest are ordered by
        // that file's access time, newest first.
        saveFiles = saveFiles.ToDictionary(k => k, f =>
                new DirectoryInfo(f).GetFiles().OrderByDescending(f => f.LastAccessTimeUtc)
                    .FirstOrDefault(f =>
                        !f.FullName.EndsWith($"Overview{SaveExtension}") && !f.FullName.EndsWith($".png")) // Ignore screenshots and overview files
            ).Where(d => d.Value != null)
            .OrderByDescending(d => d.Value.LastAccessTimeUtc)
            .Select(d => d.Key)
            .ToArray();
        
        List<PlayerProfile> profiles = new List<PlayerProfile>();
        foreach (string saveFileLocation in saveFiles)
        {
            // Profiles whose overview loads as null are skipped.
            PlayerProfile profile = SerializationManager.LoadOverview(saveFileLocation);
            if (withScreenshots && profile != null)
            {
                Texture2D texture = LoadPNG(Application.persistentDataPath + SavePath + profile.playerName
                    + "/Screenshot.png");
                // A missing or unreadable screenshot leaves LoadPNG returning null, so
                // defaultImage is shown instead.
                profile.screenshot = texture ?? defaultImage;
            }

            if (profile != null)
            {
                profiles.Add(profile);
            }
        }

        return profiles;
    }

    /// <summary>
    /// Returns null when the file is missing or when reading or decoding throws.
    /// </summary>
    private static Texture2D LoadPNG(string filePath)
    {
        try
        {
            Texture2D tex = null;
            if (!File.Exists(filePath))
            {
                return tex;
            }

            byte[] fileData = File.ReadAllBytes(filePath);
            // LoadImage resizes the texture to the decoded image, so the 2x2 size is only a
            // placeholder.
            tex = new Texture2D(2, 2); //We need to create a new texture for this to work.
            tex.LoadImage(fileData);
            return tex;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// Loads save from the most recent date.
    /// </summary>
    /// <returns></returns>
    public SaveData ContinueLastSaveForProfile(string profileName)
    {
        // Setting currentPlayer here makes later saves go to the continued profile.
        currentPlayer = profileName;

        string path = Application.persistentDataPath + SavePath + profileName;

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        DirectoryInfo directory = new DirectoryInfo(path);
        // "Latest" is judged by file-system last-access time, not by the timestamp in the file
        // name.
        FileInfo file = directory.GetFiles().OrderByDescending(f => f.LastAccessTimeUtc)
            .FirstOrDefault(f => !f.FullName.EndsWith($"Overview{SaveExtension}") && !f.FullName.EndsWith($".png"));

        // This also covers a profile folder that was just created empty; callers must handle the
        // null.
        if (file == null)
        {
            Debug.LogErrorFormat("Error loading latest save file at {0}", path);
            return null;
        }

        return (SaveData)SerializationManager.Load(file.FullName);
    }

    public SaveData GetSaveData(string path)
    {
        return (SaveData)SerializationManager.Load(path);
    }

    public SaveData ContinueLastSave()
    {
        string path = Application.persistentDataPath + SavePath;

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // Selects the most recently accessed profile folder, then its newest save file. Unlike
        // ContinueLastSaveForProfile, it leaves currentPlayer unchanged.
        DirectoryInfo lastDirectory =
            new DirectoryInfo(path).GetDirectories().OrderByDescending(f => f.LastAccessTimeUtc)
                .FirstOrDefault(f =>
                    !f.FullName.EndsWith($"Overview{SaveExtension}") && !f.FullName.EndsWith($"DS_Store") &&
                    !f.FullName.EndsWith($".png"));

        if (lastDirectory == null)
        {
            Debug.LogErrorFormat("Error loading latest save directory at {0}", path);
            return null;
        }
        
        FileInfo file = lastDirectory.GetFiles().OrderByDescending(f => f.LastAccessTimeUtc)
            .FirstOrDefault(f => !f.FullName.EndsWith($"Overview{SaveExtension}") && !f.FullName.EndsWith($"DS_Store") &&
                                 !f.FullName.EndsWith($".png"));

        if (file == null)
        {
            Debug.LogErrorFormat("Error loading latest save file at {0}", path);
            return null;
        }

        return (SaveData)SerializationManager.Load(file.FullName);
    }

    public List<SaveEntryData> GetLoadFilesForProfile(string profileName)
    {
        // A null or empty name keeps the current profile.
        if (!string.IsNullOrEmpty(profileName))
        {
            currentPlayer = profileName;
        }

        // Creating the folder lets a new profile list as empty.
        if (!Directory.Exists(Application.persistentDataPath + SavePath + currentPlayer))
        {
            Directory.CreateDirectory(Application.persistentDataPath + SavePath + currentPlayer);
        }

        print("saves for " + Application.persistentDataPath + SavePath + profileName);

        // Non-save files map to null in FileNameToSaveEntry and are filtered out here.
        return Directory.GetFiles(Application.persistentDataPath + SavePath + currentPlayer)
            .Select(saveEntry => FileNameToSaveEntry(saveEntry)).Where(entry => entry != null).ToList();
    }

    public SaveEntryData FileNameToSaveEntry(string saveEntry)
    {
        if (saveEntry.EndsWith($"Overview{SaveExtension}") || saveEntry.EndsWith($"DS_Store") ||
            saveEntry.EndsWith($".png"))
        {
            return null;
        }

        string saveName = Path.GetFileName(saveEntry);
        // The split keeps at most four parts, so a name with underscores stays whole.
        // "638000_250__My_Base.save" becomes ["638000", "250", "", "My_Base.save"], giving type
        // text "My_Base", which is not a SaveType, so the entry is Manual and named "My_Base".
        string[] nameParts = saveName.Split(new[] { '_' }, 4);
        // The file name must have at least four '_'-separated fields; the first is the
        // DateTime.ToBinary value written by SaveGameCoroutine.
        DateTime timeStamp = DateTime.FromBinary((long)Convert.ToDouble(nameParts[0]));
        string gold = nameParts[1];
        string typePart = nameParts[3].Split('.')[0];
        SaveType saveType = Enum.IsDefined(typeof(SaveType), typePart)
            ? (SaveType)Enum.Parse(typeof(SaveType), typePart)
            : SaveType.Manual;
        // Only manual saves carry a display name; typed saves get "".
        string manualSaveName = saveType == SaveType.Manual ? typePart : "";
        return new SaveEntryData(saveEntry, saveName, timeStamp, saveType, manualSaveName, gold);
    }

    private void Start()
    {
        MonoSingleton<EventManager>.Instance.InputAction += OnInputAction;
    }

    private void OnInputAction(object sender, InputActionEventArgs eventArgs)
    {
        // Quick saves are ignored while loading, or when no loading screen manager exists.
        if (MonoSingleton<LoadingScreenManager>.Instance == null ||
            MonoSingleton<LoadingScreenManager>.Instance.IsActive)
        {
            return;
        }

        if (!eventArgs.MatchesButtonDown(InputAction.QuickSave)) { return; }
        // Only a QuickSave button-down triggers a save, and not after GameOptionsManager reports
        // HasFailed.
        if (!MonoSingleton<GameOptionsManager>.Instance.HasFailed)
            SaveGame(SaveData.Current.profile.gameOptions, SaveType.QuickSave);
    }

    public bool HasSaveData()
    {
        string path = Application.persistentDataPath + SavePath;

        if (!Directory.Exists(path))
        {
            return false;
        }

        // "*.save" also matches Overview.save, so a profile holding only its overview still counts
        // as save data.
        return Directory.GetFiles(path, "*.save", SearchOption.AllDirectories).Length > 0;
    }
}
