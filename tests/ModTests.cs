/*
 * Tests the add-ons menu, the workshop, loading mods into a game and the Steam session, each
 * against a fresh data folder. OpenAddons can add mod folders that hold only an .info file, then
 * starts the engine on the folder and opens the add-ons panel. Upload and Search drive the panel's
 * tabs, so the workshop tests upload first and then search. SampleMod is found by checking the
 * tests' folder and up to seven parent folders. Tests that change static state, BuildFlags or
 * Console.Error, restore it in finally.
 */
using System;
using Example;
using System.IO;
using System.Linq;
using ModTool;
using Newtonsoft.Json.Linq;
using RensaTro.UI;
using RensaTro.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ModTests
    {
        private const string Panel = "MainMenu/AddonsPanel/";
        /// <summary>
        /// Names no index, so it refers to the first entry in the download list.
        /// </summary>
        private const string Entry = Panel + "DownloadTab/List/Entry(Clone)/";

        /// <summary>The sample mod that ships in example/, found upwards from the tests' folder.</summary>
        private static readonly string SampleMod = Enumerable.Range(0, 8)
            .Select(up => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Concat(Enumerable.Repeat("../", up)), "example/SampleMod")))
            .First(Directory.Exists);

        /// <summary>
        /// Returns the data folder it used, so callers can check or change files in it afterwards.
        /// </summary>
        private static string OpenAddons(string data = null, params string[] mods)
        {
            data ??= Engine.NewDataFolder();
            foreach (var mod in mods)
                Mod(data + "/Mods/" + mod, mod);
            Engine.Start(data);
            // English is chosen so the displayed texts match the English strings in the
            // assertions.
            Engine.Run("click LanguageSelector/Selector/English");
            Engine.Run("click MainMenu/Main/Addons");
            return data;
        }

        /// <summary>A mod folder with only its .info file.</summary>
        private static string Mod(string folder, string name)
        {
            Directory.CreateDirectory(folder);
            // The .info file takes its name from the folder, while the name inside it can differ,
            // as in the "../Escape" case.
            File.WriteAllText(Path.Combine(folder, Path.GetFileName(folder) + ".info"), new JObject { ["name"] = name, ["author"] = "Tests" }.ToString());
            return folder;
        }

        /// <summary>
        /// Each pick line gives a path ahead of the click that asks for it. The preview image
        /// always comes from the sample mod.
        /// </summary>
        private static void Upload(string folder)
        {
            Engine.Run("click " + Panel + "Tabs/Upload");
            Engine.Run("pick " + folder);
            Engine.Run("click " + Panel + "UploadTab/SelectFolder");
            Engine.Run("pick " + SampleMod + "/preview.jpg");
            Engine.Run("click " + Panel + "UploadTab/Step2/SelectImage");
            Engine.Run("click " + Panel + "UploadTab/Step2/Submit");
        }

        private static void Search(string text)
        {
            Engine.Run("click " + Panel + "Tabs/Download");
            Engine.Run("type " + Panel + "DownloadTab/Search " + text);
            Engine.Run("click " + Panel + "DownloadTab/SearchButton");
        }

        /// <summary>
        /// Returns the Name and Title texts in their order in the hierarchy.
        /// </summary>
        private static string[] Listed(string list) =>
            Example.Commands.Find(Panel + list).GetComponentsInChildren<TMP_Text>().Where(t => t.name == "Name" || t.name == "Title").Select(t => t.text).ToArray();

        [Fact]
        public void AddonsListsTheInstalledMods_AToggleDisablesOne_TheListFollowsTheModsFolder_ALimitedBuildHasNoAddons()
        {
            var data = Engine.NewDataFolder();
            CopyFolder(SampleMod, data + "/Mods/SampleMod");
            OpenAddons(data, "Empty");
            // Empty, added by OpenAddons, is listed before SampleMod, which is copied in directly.
            Assert.Equal(new[] { "Empty", "SampleMod" }, Listed("InstalledTab/List"));

            Assert.Single(FIModManager.Instance.GetLoadedModNames());
            // The toggle on the first row is clicked, and the loaded mod list becomes empty.
            Engine.Run("click " + Panel + "InstalledTab/List/Mod(Clone)/Enabled");
            Assert.Empty(FIModManager.Instance.GetLoadedModNames());

            Directory.Delete(data + "/Mods/Empty", true);
            Mod(data + "/Mods/Added", "Added");
            // After 120 frames the list follows the folder: Empty is gone and Added comes after
            // SampleMod.
            Engine.Run("frames 120");
            Assert.Equal(new[] { "SampleMod", "Added" }, Listed("InstalledTab/List"));

            // BuildFlags is static, so it is reset in finally to keep the flag from reaching later
            // tests.
            MenuParts.BuildFlags = new[] { "LimitedBuild=true" };
            try
            {
                Engine.Start(data);
                Assert.False(Engine.Find<Button>("MainMenu/Main/Addons").interactable);
            }
            finally
            {
                MenuParts.BuildFlags = new string[0];
            }
        }

        [Fact]
        public void WorkshopModsAreSearchedDownloadedVotedUninstalledAndRemoved()
        {
            var data = OpenAddons();
            Upload(Mod(data + "/Source/Other", "Other"));
            Upload(SampleMod);

            // A search with no match shows NoMods instead of entries.
            Search("zzz");
            Assert.True(Example.Commands.Find(Panel + "DownloadTab/NoMods").activeSelf);
            Search("");
            Assert.Equal(new[] { "SampleMod", "Other" }, Listed("DownloadTab/List"));
            // The lowercase "sample" still matches SampleMod.
            Search("sample");
            Assert.Equal(new[] { "SampleMod" }, Listed("DownloadTab/List"));

            Engine.Run("click " + Entry + "Download");
            Engine.Run("frames 120");
            // The downloaded mod appears in ModManager.mods with content type Assets.
            Assert.Contains(ModManager.mods, mod => mod.name == "SampleMod" && mod.contentType.ToString() == "Assets");
            Engine.Run("click " + Entry + "Upvote");
            // The search is run again so the entry shows the new vote count.
            Search("sample");
            Assert.Equal("1", Engine.Find<TMP_Text>(Entry + "Upvotes").text);

            Engine.Run("click " + Entry + "Uninstall");
            // Uninstall deletes the mod's folder under Mods.
            Assert.False(Directory.Exists(data + "/Mods/SampleMod"));
            Engine.Run("click " + Entry + "Remove");
            // Remove takes effect only after the confirmation dialog is confirmed, after which
            // only Other is found.
            Engine.Run("click Confirmation Canvas/Dialog(Clone)/Confirm");
            Search("");
            Assert.Equal(new[] { "Other" }, Listed("DownloadTab/List"));
        }

        [Fact]
        public void UploadReadsTheModInfoAndPublishesTheFolderWithProgressAndAToast()
        {
            var data = OpenAddons();
            Engine.Run("click " + Panel + "Tabs/Upload");
            Engine.Run("pick " + Directory.CreateDirectory(data + "/NoInfo").FullName);
            Engine.Run("click " + Panel + "UploadTab/SelectFolder");
            // A folder without an .info file is rejected, and the second upload step stays hidden.
            Assert.False(Example.Commands.Find(Panel + "UploadTab/Step2").activeSelf);

            Upload(SampleMod);

            Assert.Equal("One building, one road and one resource", Engine.Find<TMP_Text>(Panel + "UploadTab/Step2/Details/Description").text);
            // The progress text is still set after the upload, but the progress content is hidden.
            Assert.StartsWith("Loading, please wait: ", ProgressClass.Instance.progressText.text);
            Assert.False(ProgressClass.Instance.content.activeSelf);
            Assert.Equal("Uploaded succesfully", Engine.Find<TMP_Text>("Managers/ToastManager/info(Clone)/Text").text);
            // The upload is published as item 1, with its files under Workshop/1 and the preview
            // image beside it as 1.jpg.
            Assert.True(File.Exists(data + "/Workshop/1/SampleWorkshop.json"));
            Assert.True(File.Exists(data + "/Workshop/1.jpg"));
        }

        [Fact]
        public void ANewGameWithTheSampleModOffersPlacesAndOpensItsBuilding_ItsSaveLoadsInTheSameRun_AndAsksForTheModOnceItIsOff()
        {
            var data = Engine.NewDataFolder();
            CopyFolder(SampleMod, data + "/Mods/SampleMod");
            Engine.Start(data);
            Engine.Run("click LanguageSelector/Selector/English");
            Engine.Run("click MainMenu/Main/NewGame");
            Engine.Run("click MainMenu/NewGamePanel/Start");
            Engine.Run("frames 40");
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
            // The sample mod's ids resolve to its workshop, road and resource names.
            Assert.Equal(("SampleWorkshop", "SampleRoad"), (IdTranslator.Instance.GetNameForId(9001), IdTranslator.Instance.GetNameForId(9002)));
            Assert.Equal("SampleResource", FIModManager.Instance.GetName(9003, null));
            Engine.Run("key QuickSelectBuildings");
            Assert.Contains(Object.FindObjectsOfType<UI.BuildingMenu.BuildingGroupEntry>(), entry => entry.name == "Group(Clone)" && entry.isActiveAndEnabled &&
                entry.GetComponent<GridObjectTooltipTrigger>().header == "workstation_sampleworkshop");

            RensaTro.EventManager.Instance.CallSelectedGridItemForPlacementEvent(FIModManager.Instance.ModBuildings.Single(), 0);
            // The first press and release places the building. The second, at the same point,
            // opens its window.
            foreach (var line in new[] { "point 99 84", "press InteractPrimary", "release InteractPrimary", "press InteractPrimary", "release InteractPrimary" })
                Engine.Run(line);
            Assert.IsType<RensaTro.Buildings.ModBaseBuilding>(GridManager.GridBuilder.grid.GetGridObjectBuilding(99, 84).Instance.GetComponent<RensaTro.Buildings.BaseBuilding>());
            Assert.NotNull(Object.FindObjectOfType<UI.Windows.ModBaseBuilding.ModBaseBuildingWindow>());

            // The scale is recorded before saving so it can be compared after the reload.
            var scale = GridManager.GridBuilder.grid.GetGridObjectBuilding(99, 84).Instance.transform.localScale;
            Engine.Run("key QuickSave");
            // The save records the names of the mods that were loaded.
            Assert.Equal(new[] { "Example - SampleMod" }, RensaTro.SaveSystem.SaveData.Current.LoadedModNames);
            RensaTro.FISceneManager.Instance.CallLoadMainMenu();
            Engine.Run("frames 30");
            Engine.Run("click MainMenu/Main/Continue");
            Engine.Run("frames 30");
            Assert.Equal(scale, GridManager.GridBuilder.grid.GetGridObjectBuilding(99, 84).Instance.transform.localScale);
            RensaTro.FISceneManager.Instance.CallLoadMainMenu();
            Engine.Run("frames 30");
            // With the mod disabled, Continue shows a dialog naming the missing mod.
            ModManager.mods.Single().isEnabled = false;
            Engine.Run("click MainMenu/Main/Continue");
            Assert.Contains("Example - SampleMod", Engine.Find<TMP_Text>("Confirmation Canvas/Dialog(Clone)/Text").text);
        }

        [Fact]
        public void SteamSessionSignsInKeepsStatsTheOverlayPausesTheGameAndTheSessionEndsWhenTheManagerIsDestroyed()
        {
            // Console.Error is redirected to capture the rich presence lines. It is restored in
            // finally, before the log is checked.
            var log = new StringWriter();
            var error = Console.Error;
            Console.SetError(log);
            try
            {
                var data = Engine.NewGame();
                // The player name is read from the Steam/user.json file in the data folder.
                Assert.Equal((string)JObject.Parse(File.ReadAllText(data + "/Steam/user.json"))["name"], SteamManager.Instance.PlayerName);
                Engine.Run("overlay open");
                Assert.Equal(RensaTro.Enums.GameState.PAUSE_MENU, RensaTro.StateManager.Instance().CurrentState);
                Engine.Run("overlay close");
                Assert.Equal(RensaTro.Enums.GameState.OVERWORLD, RensaTro.StateManager.Instance().CurrentState);
                SteamManager.Instance.UnlockAchievement("FIRST_BUILD");
                // Unlocking the achievement writes its stat into stats.json.
                Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(data + "/Steam/stats.json"))["FIRST_BUILD_STAT"]);

                Object.Destroy(SteamManager.Instance.gameObject);
                // The session ends one frame after its manager is destroyed, so SteamClient.Name
                // becomes null.
                Engine.Run("frames 1");
                Assert.Null(Steamworks.SteamClient.Name);
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("rich presence steam_display = Developing the future #1 hit game", log.ToString());
            Assert.Contains("rich presence cleared", log.ToString());
        }

        [Fact]
        public void DownloadRefusesATitleThatLeavesTheModsFolder_RemoveIsOfferedOnlyToTheCreator()
        {
            var data = OpenAddons();
            // The title "../Escape" would place the download outside the Mods folder, so it is
            // refused and no Escape folder appears in the data folder.
            Upload(Mod(data + "/Source/Escape", "../Escape"));
            Search("");
            Assert.True(Example.Commands.Find(Entry + "Remove").activeSelf);
            Engine.Run("click " + Entry + "Download");
            Assert.False(Directory.Exists(data + "/Escape"));

            // Without user.json the restarted session isn't the uploader, so Remove is hidden.
            File.Delete(data + "/Steam/user.json");
            Engine.Start(data);
            Engine.Run("click MainMenu/Main/Addons");
            Search("");
            Assert.False(Example.Commands.Find(Entry + "Remove").activeSelf);
        }

        /// <summary>
        /// Copies only the files at the top level. Subfolders are not copied.
        /// </summary>
        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        }
    }
}
