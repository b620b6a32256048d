/*
 * Covers the pause menu, saving, loading and profiles. Tests start a game, act through menu
 * commands and the QuickSave key, then check the save files under the data folder (parsed with
 * Json.NET), the loaded scenes, the game state and the time scale. The helpers wrap repeated menu
 * routes: saving by name, returning to the main menu, finding a save's row in a load panel and
 * waiting for a level load to finish. Some tests write or edit save files before a start to drive
 * the continue and error paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RensaTro;
using RensaTro.Enums;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SaveLoadTests
    {
        private const string Pause = "UI/PauseMenu/Content/";
        private const string Confirm = "click Confirmation Canvas/Dialog(Clone)/Confirm";

        /// <summary>
        /// Every save of a profile except Overview.save, the profile summary kept beside the saves.
        /// </summary>
        private static string[] Saves(string data, string player = "Bob") =>
            Directory.GetFiles(Path.Combine(data, "saves", player), "*.save").Where(f => !f.EndsWith("Overview.save")).ToArray();

        /// <summary>Runs frame by frame until the level load has hidden the loading screen.</summary>
        private static void UntilLoaded()
        {
            // The do-while always runs at least one frame before checking the loading screen.
            do
                Engine.Run("frames 1");
            while (LoadingScreenManager.Instance.loadingScreen.activeSelf);
        }

        private static void SaveFromThePauseMenu(string name)
        {
            Engine.Run("key Menu");
            Engine.Run("click " + Pause + "Main/SaveGame");
            Engine.Run("type " + Pause + "SavePanel/SaveName " + name);
            Engine.Run("click " + Pause + "SavePanel/Save");
        }

        private static void BackToTheMenu()
        {
            Engine.Run("key Menu");
            Engine.Run("click " + Pause + "Main/MainMenu");
        }

        /// <summary>The number (from 1) of the save entry with that name in the load panel's list.</summary>
        private static int Numbered(string panel, string name) =>
            Example.Commands.Find(panel + "LoadPanel/Saves/List").GetComponentsInChildren<SaveEntry>().Select(entry => entry.FileNameLabel.text).ToList().IndexOf(name) + 1;

        private static bool Open() => Example.Commands.Find("UI/PauseMenu/Content").activeSelf;

        private static bool Interactable(string path) => Engine.Find<Button>(path).interactable;

        [Fact]
        public void TheMenuKeyOpensThePauseMenuAndStopsTime_ContinueAndTheKeyAgainResume()
        {
            Engine.NewGame();
            Engine.Run("key Menu");
            // Opening the pause menu sets the time scale to 0 and the state to PAUSE_MENU.
            Assert.Equal((0f, GameState.PAUSE_MENU, true), (Time.timeScale, StateManager.Instance().CurrentState, Open()));
            Assert.Equal("Bob's Forge", Engine.Find<TMPro.TMP_Text>(Pause + "PlayerName").text);

            Engine.Run("click " + Pause + "Main/Continue");
            Assert.Equal((1f, GameState.OVERWORLD, false), (Time.timeScale, StateManager.Instance().CurrentState, Open()));

            Engine.Run("key Menu");
            // Pressing the key twice opens and closes the menu again, leaving time running.
            Engine.Run("key Menu");
            Assert.Equal((1f, GameState.OVERWORLD, false), (Time.timeScale, StateManager.Instance().CurrentState, Open()));
        }

        [Fact]
        public void ASaveFromThePauseMenuWritesTheSaveUnderItsNameWithTheOverviewAndScreenshot()
        {
            var data = Engine.NewGame();
            Engine.Run("click UI/HUD/Hire");
            Engine.Run("key Menu");
            Engine.Run("click " + Pause + "Main/SaveGame");
            // The Save button stays disabled until a name is typed.
            Assert.False(Interactable(Pause + "SavePanel/Save"));

            Engine.Run("type " + Pause + "SavePanel/SaveName first");
            Engine.Run("click " + Pause + "SavePanel/Save");

            // One hire leaves 14825 of the 15000 gold. The file name carries that gold between a
            // leading number and the save name.
            Assert.Contains(Saves(data), save => save.EndsWith("_14825__first.save"));
            Assert.Equal(14825, (int)JObject.Parse(File.ReadAllText(data + "/saves/Bob/Overview.save"))["gold"]);
            Assert.True(File.Exists(data + "/saves/Bob/Screenshot.png"));
            Assert.Equal((1f, GameState.OVERWORLD), (Time.timeScale, StateManager.Instance().CurrentState));
        }

        /// <summary>
        /// The save written right after loading holds what the loaded one held, entity by entity. Loading re-homes the
        /// workers to their recreation area and keeps the requests a new world creates beside the loaded ones.
        /// </summary>
        [Fact]
        public void ContinueRestoresEveryEntityOfTheNewestSaveOfTheNewestProfile()
        {
            var data = Engine.NewGame();
            // A second profile holding copies of the autosave and overview, so Continue has to
            // choose between two profiles.
            var older = Directory.CreateDirectory(data + "/saves/Older").FullName;
            File.Copy(Saves(data).Single(), older + "/1_15000__AutoSave.save");
            File.Copy(data + "/saves/Bob/Overview.save", older + "/Overview.save");
            // A folder read since its last change keeps its access time (relatime), so it stays older than Bob's.
            Directory.GetFiles(older);
            Engine.Run("click UI/HUD/Hire");
            // Moving for 100 frames changes the game from the autosave before the quick save is
            // taken.
            Engine.Run("press Move 1 0");
            Engine.Run("frames 100");
            Engine.Run("release Move");
            Engine.Run("key QuickSave");
            var saved = Saves(data).Single(f => f.EndsWith("QuickSave.save"));
            JObject Read(string file) => JObject.Parse(File.ReadAllText(file));
            var before = Read(saved);

            BackToTheMenu();
            Engine.Run("click MainMenu/Main/Continue");
            UntilLoaded();
            Engine.Run("click UI/HUD/Pause");
            // Pausing right after the load keeps the tick equal to the saved one for this
            // comparison and for the next save.
            Assert.Equal((14825, (int)before["currentTick"]), (GoldHelper.GetGold(), TickManager.Instance.CurrentTick));
            Engine.Run("key QuickSave");

            // The second quick save is the one file ending in QuickSave.save that is not the
            // first.
            var after = Read(Saves(data).Except(new[] { saved }).Single(f => f.EndsWith("QuickSave.save")));
            // The recreation-area target is dropped from both sides before comparing.
            foreach (var worker in before["workers"].Concat(after["workers"]))
                ((JObject)worker).Remove("TargetRecreationArea");
            var savedTasks = before["timeBasedTasks"].Select(task => (string)task["id"]).ToList();
            // Keeps only tasks whose ids the first save had. The count check below then shows that
            // every saved task came back.
            after["timeBasedTasks"] = new JArray(after["timeBasedTasks"].Where(task => savedTasks.Contains((string)task["id"])));
            // Every top-level member except profile must match deeply. A mismatch reports the
            // member's name.
            Assert.All(before.Properties().Where(member => member.Name != "profile"), member => Assert.True(JToken.DeepEquals(member.Value, after[member.Name]), member.Name));
            Assert.Equal(savedTasks.Count, after["timeBasedTasks"].Count());
        }

        [Fact]
        public void QuickSavesBeyondTheLimitArePrunedOldestFirst_AutosavesFollowTheInterval()
        {
            // The main-menu options set a limit of 2 quick saves and an autosave interval of 5
            // before the new game starts.
            var data = Engine.NewGame("Bob", "click MainMenu/Main/Options", "type MainMenu/OptionsPanel/Game/MaxQuickSaves 2",
                "type MainMenu/OptionsPanel/Game/AutoSaveInterval 5", "click MainMenu/Main/NewGame");
            var quickSaves = new List<string>();
            for (var i = 0; i < 3; i++)
            {
                Engine.Run("key QuickSave");
                // Each new quick save is the only QuickSave file not already recorded.
                quickSaves.Add(Saves(data).Except(quickSaves).Single(f => f.EndsWith("QuickSave.save")));
            }
            // After three saves with a limit of 2, only the second and third remain, in creation
            // order.
            Assert.Equal(quickSaves.Skip(1), Saves(data).Where(f => f.EndsWith("QuickSave.save")).OrderBy(quickSaves.IndexOf));

            var autosaves = Saves(data).Count(f => f.EndsWith("AutoSave.save"));
            Engine.Run("frames 300");
            // The 300 frames are expected to bring exactly one more autosave.
            Assert.Equal(autosaves + 1, Saves(data).Count(f => f.EndsWith("AutoSave.save")));
        }

        [Fact]
        public void TheLoadPanelListsProfilesAndSaves_DeletingASaveThenTheProfileRemovesThemAndDisablesContinueAndLoad()
        {
            var data = Engine.NewGame();
            Engine.Run("key QuickSave");
            BackToTheMenu();
            Engine.Run("click MainMenu/Main/LoadGame");
            Assert.Equal("Bob's Forge", Engine.Find<TMPro.TMP_Text>("MainMenu/LoadPanel/Profiles/Profile(Clone)/Name").text);

            Engine.Run("click MainMenu/LoadPanel/Profiles/Profile(Clone)/Saves");
            // The autosave from the start plus the quick save.
            Assert.Equal(2, Example.Commands.Find("MainMenu/LoadPanel/Saves/List").transform.childCount);
            Engine.Run("click MainMenu/LoadPanel/Saves/List/Save(Clone)[1]/Delete");
            Engine.Run(Confirm);
            // Deleting the first row leaves one save on disk.
            Assert.Single(Saves(data));

            Engine.Run("click MainMenu/Main/LoadGame");
            Engine.Run("click MainMenu/LoadPanel/Profiles/Profile(Clone)/Delete");
            Engine.Run(Confirm);
            Assert.False(Directory.Exists(data + "/saves/Bob"));
            // With no profile left, both Continue and Load are disabled.
            Assert.False(Interactable("MainMenu/Main/Continue") || Interactable("MainMenu/Main/LoadGame"));
        }

        [Fact]
        public void ThePauseMenusLoadPanelLoadsTheChosenSaveThroughTheLoadAgainScene()
        {
            Engine.NewGame();
            Engine.Run("click UI/HUD/Hire");
            SaveFromThePauseMenu("hired");
            Engine.Run("click UI/HUD/Hire");
            Engine.Run("key Menu");
            Engine.Run("click " + Pause + "Main/LoadGame");
            // The second hire happened after the save, so loading must bring back 14825 gold and 6
            // workers.
            Engine.Run($"click {Pause}LoadPanel/Saves/List/Save(Clone)[{Numbered(Pause, "hired")}]/Load");
            UntilLoaded();

            Assert.Equal((14825, (6, 6)), (GoldHelper.GetGold(), WorkerManager.Instance.GetWorkers()));
            Assert.Equal(14825, LoadHelper.lastSaveData.profile.gold);
            // The intermediate LoadAgain scene is unloaded once the level is back.
            Assert.False(SceneManager.GetSceneByBuildIndex((int)Scenes.LoadAgain).IsValid());
            Assert.Equal((1f, GameState.OVERWORLD), (Time.timeScale, StateManager.Instance().CurrentState));
        }

        [Fact]
        public void TheMenuButtonsOfThePauseMenuAndTheGameOverBringTheMenuBackWhereANewGameStarts_QuitEndsTheProgram()
        {
            Engine.NewGame();
            GoldHelper.RemoveGold(GoldHelper.GetGold());
            DayNightManager.Instance.SetHour(23);
            // With the gold removed and the clock at 23, the 800 frames are expected to bring up
            // the game over screen whose MainMenu button is clicked next.
            Engine.Run("frames 800");
            Engine.Run("click UI/GameOver/MainMenu");
            Assert.True(SceneManager.GetSceneByBuildIndex((int)Scenes.MainMenu).IsValid());

            Engine.Run("click MainMenu/Main/NewGame");
            Engine.Run("type MainMenu/NewGamePanel/PlayerName Ann");
            Engine.Run("click MainMenu/NewGamePanel/Start");
            Engine.Run("frames 40");
            Assert.Equal((15000, GameState.OVERWORLD), (GoldHelper.GetGold(), StateManager.Instance().CurrentState));

            BackToTheMenu();
            // After returning to the menu, only the LoadingScreen and MainMenu scenes of these
            // five are still loaded.
            Assert.Equal(new[] { "LoadingScreen", "MainMenu" }, new[] { Scenes.LoadingScreen, Scenes.MainMenu, Scenes.GameScene, Scenes.UIScene, Scenes.Plains }
                .Where(scene => SceneManager.GetSceneByBuildIndex((int)scene).IsValid()).Select(scene => scene.ToString()).OrderBy(name => name));
            Assert.False(EngineHost.QuitRequested);
            Engine.Run("click MainMenu/Main/Quit");
            // Quit only sets the host's flag, so the test process keeps running.
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void ASaveNamingAModThatIsNotLoadedAsksFirst_DeclineStaysInTheMenu_ConfirmLoadsIt()
        {
            var data = Engine.NewGame();
            BackToTheMenu();
            var save = JObject.Parse(File.ReadAllText(Saves(data).Single()));
            // Records a mod name that is not loaded, so loading this save asks first.
            save["LoadedModNames"] = new JArray("Tests - Gone");
            File.WriteAllText(Saves(data).Single(), save.ToString());

            Engine.Run("click MainMenu/Main/Continue");
            Assert.Contains("Tests - Gone", Engine.Find<TMPro.TMP_Text>("Confirmation Canvas/Dialog(Clone)/Text").text);
            Engine.Run("click Confirmation Canvas/Dialog(Clone)/Decline");
            Assert.Equal(Scenes.MainMenu, (Scenes)SceneManager.GetActiveScene().buildIndex);

            Engine.Run("click MainMenu/Main/Continue");
            Engine.Run(Confirm);
            UntilLoaded();
            // After confirming, the save loads anyway into the Plains level.
            Assert.Equal(Scenes.Plains, (Scenes)SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void ACutShortSaveFailsInTheClickAndTheMenuGoesOn_ASaveWithoutItsDayShowsTheLoadErrorWhoseButtonLeadsBack()
        {
            var data = Engine.NewDataFolder();
            Directory.CreateDirectory(data + "/saves/Bob");
            // The shared profile part. The whole save adds terraformed positions and a last
            // position but no day data.
            const string profile = "{\"profile\":{\"playerName\":\"Bob\",\"gold\":1,\"gameOptions\":{\"PlayerName\":\"Bob\",\"Level\":5}}";
            File.WriteAllText(data + "/saves/Bob/Overview.save", "{\"playerName\":\"Bob\",\"gold\":1}");
            File.WriteAllText(data + "/saves/Bob/1_1__whole.save", profile + ",\"terraformedPositions\":[],\"lastPosition\":{\"x\":0,\"y\":0,\"z\":0}}");
            // The first 40 characters only, which do not form complete JSON.
            File.WriteAllText(data + "/saves/Bob/2_1__cut.save", profile.Substring(0, 40));
            // The whole save's access time is moved an hour back, so Continue is expected to pick
            // the cut save.
            File.SetLastAccessTimeUtc(data + "/saves/Bob/1_1__whole.save", DateTime.UtcNow.AddHours(-1));
            Engine.Start(data);
            Engine.Run("click LanguageSelector/Selector/English");
            var logs = new List<string>();
            Application.logMessageReceived += (message, stackTrace, type) => logs.Add(message);

            Engine.Run("click MainMenu/Main/Continue");
            // The parse failure is logged with "Json" in its message, and the menu stays active.
            Assert.Contains(logs, log => log.Contains("Json"));
            Assert.Equal(Scenes.MainMenu, (Scenes)SceneManager.GetActiveScene().buildIndex);

            Engine.Run("click MainMenu/Main/LoadGame");
            Engine.Run("click MainMenu/LoadPanel/Profiles/Profile(Clone)/Saves");
            Engine.Run($"click MainMenu/LoadPanel/Saves/List/Save(Clone)[{Numbered("MainMenu/", "whole")}]/Load");
            Engine.Run("frames 40");
            // Loading the whole save from the panel shows the loading screen's error panel.
            Assert.True(Example.Commands.Find("LoadingScreenManager/Error").activeInHierarchy);

            Engine.Run("click LoadingScreenManager/Error/MainMenu");
            Assert.Equal(Scenes.MainMenu, (Scenes)SceneManager.GetActiveScene().buildIndex);
            // The error's MainMenu button returns to the menu and hides the error panel.
            Assert.False(Example.Commands.Find("LoadingScreenManager/Error").activeInHierarchy);
        }
    }
}
