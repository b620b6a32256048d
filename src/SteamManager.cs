/*
 * Wraps the Steamworks client: Start initializes it and records the player, Update pumps its
 * callbacks every frame, and OnDestroy shuts it down. On top of that it sets achievement stats and
 * pauses the game while the Steam overlay is open. It also handles workshop mods: uploading with
 * progress shown by ProgressClass, searching, subscribing, copying downloads into a Mods folder
 * beside the game data, and checking installation.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Steamworks;
using Steamworks.Data;
using Steamworks.Ugc;
using UnityEngine;
using MessageBox = System.Windows.Forms.MessageBox;
using Object = UnityEngine.Object;

public class SteamManager : MonoSingleton<SteamManager>
{
    private const uint SteamAppIdPlaceholder = 0;

    public string PlayerName { get; private set; } = "Username";
    private SteamId steamId { get; set; }

    private void Start()
    {
        try
        {
            // Any failure here is caught below and leaves PlayerName at "Username" and steamId at
            // its default.
            SteamClient.Init(SteamAppIdPlaceholder);

            var achievements = SteamUserStats.Achievements.ToList();
            steamId = SteamClient.SteamId;
            SteamFriends.SetRichPresence("steam_display", "Developing the future #1 hit game");
            // Opening the overlay opens the pause menu and closing it continues the game; this
            // only fires while Update runs the callbacks.
            SteamFriends.OnGameOverlayActivated += PauseGame;

            SteamUserStats.RequestCurrentStats();
            SteamUserStats.StoreStats();

            PlayerName = SteamClient.Name;
        }
        catch (System.Exception)
        {
            print("Steam just died");
        }
    }

    private void PauseGame(bool pause)
    {
        if (pause)
        {
            var pauseMenu = FindObjectOfType<PauseMenu>();
            pauseMenu?.OpenPauseMenu();
        }
        else
        {
            var pauseMenu = FindObjectOfType<PauseMenu>();
            pauseMenu?.OnContinue();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Steam callbacks, including the overlay event, are delivered only when this is pumped.
        SteamClient.RunCallbacks();
    }


    public void UnlockAchievement(string key)
    {
        try
        {
            SteamUserStats.RequestCurrentStats();
            // The achievement key is turned into a stat name; for example, FIRST_WIN sets
            // FIRST_WIN_STAT to 1, and then the stats are stored.
            SteamUserStats.SetStat(key + "_STAT", 1);
            SteamUserStats.StoreStats();
        }
        catch (System.Exception)
        {
            print("Couldn't unlock achievement: " + key);
        }
    }

    public bool IsPlayerCreatorOfMod(Item mod)
    {
        try
        {
            // Compares the mod owner's id with the id stored in Start; any exception gives false.
            var localSteamId = mod.Owner.Id;
            var steamAppId = steamId;
            return Equals(localSteamId, steamAppId);
        }
        catch (System.Exception e)
        {
            print($"Couldn't check if current player is the owner info {e}");
        }

        return false;
    }

    public async Task UploadMod(string modName, string modDescription, string modFolderPath,
        string previewImagePath)
    {
        print("Uploading...");
        // ProgressClass receives the upload progress, so the loading overlay tracks it and hides
        // once 1 is reported.
        var publishResult = await Editor.NewCommunityFile
            .WithTitle(modName)
            .WithDescription(modDescription)
            .WithTag("Mod")
            .WithContent(modFolderPath)
            .WithPreviewFile(previewImagePath)
            .WithPublicVisibility()
            .SubmitAsync(ProgressClass.Instance);
        print("Succesfullly uploaded: " + publishResult.Success);
        if (!publishResult.Success)
        {
            ToastManager.Instance.ShowToast(ToastType.WARNING, "Unable to upload to the steam workshop.", 10f);
        }
        else
        {
            ToastManager.Instance.ShowToast(ToastType.INFO, "Uploaded succesfully", 10f);
        }
    }

    public async Task<ResultPage?> SearchMods(WorkshopSearchOptions searchOptions, int page = 1)
    {
        try
        {
            var query = Query.Items
                .WithTag("Mod")
                .MatchAnyTag();
            // Search text also switches ranking to text relevance; the flags below are applied in
            // this order when set.
            if (!string.IsNullOrWhiteSpace(searchOptions.searchTerm))
            {
                query = query
                    .WhereSearchText(searchOptions.searchTerm)
                    .RankedByTextSearch();
            }

            if (searchOptions.sortByVote)
            {
                query = query.SortByVoteScore();
            }

            if (searchOptions.sortByDate)
            {
                query = query.RankedByPublicationDate();
            }

            if (searchOptions.madeByFriends)
            {
                query = query.CreatedByFriends();
            }

            if (searchOptions.mostPlayed)
            {
                query = query.RankedByTotalPlaytime();
            }

            if (searchOptions.trending)
            {
                query = query.RankedByTrend();
            }

            return await query.GetPageAsync(page);
        }
        catch (System.Exception)
        {
            // Any failure yields a default ResultPage instead of throwing.
            return default(ResultPage);
        }
    }

    public bool DownloadMod(Item steamItem)
    {
        // Subscribes before asking Steam to download; if Download reports false, nothing is copied
        // and false is returned.
        steamItem.Subscribe();

        var success = SteamUGC.Download(steamItem.Id);
        if (!success) return false;

        ProgressClass.Instance.ShowLoading(0);

        // Polls until the item is neither downloading nor pending, updating the percentage on each
        // pass; for example, a DownloadAmount of 0.374 shows 37%.
        while (steamItem.IsDownloading || steamItem.IsDownloadPending)
        {
            var percent = (int)Math.Round(steamItem.DownloadAmount * 100);
            ProgressClass.Instance.ShowLoading(percent);
        }


        var absoluteSteamPath = steamItem.Directory;
        // Mods go in a Mods folder next to the data folder, with one subfolder per item title.
        var modsDirectoryPath = Path.Combine(Path.GetDirectoryName(Application.dataPath), "Mods");
        var targetDirectoryPath = Path.Combine(modsDirectoryPath, steamItem.Title);

        // A title that would resolve outside Mods, such as one containing "..", is refused.
        if (!IsInsideDirectory(targetDirectoryPath, modsDirectoryPath))
        {
            ProgressClass.Instance.HideLoading();
            return false;
        }

        CopyFilesRecursively(absoluteSteamPath, targetDirectoryPath);

        ProgressClass.Instance.HideLoading();

        // This is always true here, since a failed download returned earlier.
        return success;
    }

    public async Task<bool> DeleteMod(Item steamItem)
    {
        return await SteamUGC.DeleteFileAsync(steamItem.Id);
    }

    public bool IsModInstalled(Item mod)
    {
        var modsDirectoryPath = Path.Combine(Path.GetDirectoryName(Application.dataPath), "Mods");
        var targetDirectoryPath = Path.Combine(modsDirectoryPath, mod.Title);
        // Uses the same title-to-folder rule as DownloadMod, so a mod counts as installed when
        // that folder exists.
        if (!IsInsideDirectory(targetDirectoryPath, modsDirectoryPath)) return false;
        return Directory.Exists(targetDirectoryPath);
    }

    private static bool IsInsideDirectory(string path, string baseDirectory)
    {
        // The base is normalized to end in exactly one separator, so /game/Mods becomes
        // /game/Mods/, and the prefix check ignores case. This keeps a sibling like Mods2 from
        // matching, and an empty title, which resolves to the Mods folder itself, fails too.
        var fullBase = Path.GetFullPath(baseDirectory)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
    }


    private void OnDestroy()
    {
        try
        {
            SteamFriends.ClearRichPresence();
            SteamClient.Shutdown();
        }
        catch (System.Exception)
        {
            print("Couldn't clean up steam");
        }
    }

    /// <summary>
    /// Mirrors the source tree into the target: each subdirectory and file path has the source path
    /// replaced by the target path, and existing files are overwritten.
    /// </summary>
    private void CopyFilesRecursively(string sourcePath, string targetPath)
    {
        Directory.CreateDirectory(targetPath);
        foreach (var directory in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(directory.Replace(sourcePath, targetPath));

        foreach (string file in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(sourcePath, targetPath), true);
    }
}
