/*
 * Checks the options menu: game settings, graphics, audio volumes, language and font, input
 * rebinds, credits, links, deleting saves and the log files. Each test changes values through UI
 * commands. It then reads them back from GameOptionsManager, PlayerPrefs, the engine's own
 * settings or the data folder. OpenOptions starts the program on a data folder and opens the
 * options panel. Tests that start again on the same folder check that the second start reads back
 * what the first stored. MenuParts.BuildFlags picks build variants for one start and is emptied
 * again right after.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using RensaTro;
using RensaTro.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Path prefix of the controls on the game tab of the options panel.
        /// </summary>
        private const string Game = "MainMenu/OptionsPanel/Game/";
        /// <summary>
        /// Command that accepts the confirmation dialog opened by the reset and delete buttons.
        /// </summary>
        private const string Confirm = "click Confirmation Canvas/Dialog(Clone)/Confirm";

        /// <summary>Starts on the data folder, picks English on a first start and opens the options.</summary>
        private static string OpenOptions(string data = null, params string[] buildFlags)
        {
            // The flags must be set before Engine.Start builds the menu. They are emptied after
            // the options open so that a later start in the same test uses the default build
            // unless it passes its own flags.
            MenuParts.BuildFlags = buildFlags;
            data = Engine.Start(data);
            // The language selector appears only while no LanguageSetting is stored. On a second
            // start on the same folder this click is skipped.
            if (!PlayerPrefs.HasKey("LanguageSetting"))
                Engine.Run("click LanguageSelector/Selector/English");
            Engine.Run("click MainMenu/Main/Options");
            MenuParts.BuildFlags = new string[0];
            return data;
        }

        /// <summary>
        /// Collects every message logged from this call on. Tests use it to see actions that only
        /// show in the log, such as OpenURL lines or exceptions. The handler is never unsubscribed,
        /// so each call adds one more collector.
        /// </summary>
        private static List<string> Logs()
        {
            var logs = new List<string>();
            Application.logMessageReceived += (message, stackTrace, type) => logs.Add(message);
            return logs;
        }

        [Fact]
        public void GameSettingsLandInPrefsAndTheManager_ATypoKeepsTheLastNumber_ASecondStartReadsThemBack()
        {
            var data = OpenOptions();
            Engine.Run("type " + Game + "AutoSaveInterval 120");
            Engine.Run("type " + Game + "MaxAutoSaves 3");
            Engine.Run("type " + Game + "MaxQuickSaves 7");
            foreach (var toggle in new[] { "DayNight", "AutoOpenWindow", "DeleteConfirmation", "Tutorial" })
                Engine.Run("click " + Game + toggle);
            Engine.Run("set " + Game + "GridLines Always");
            Engine.Run("set " + Game + "TimeFormat 12-hour clock (AM/PM)");
            Engine.Run("set " + Game + "WorkerYoinkIntensity 9");
            // A non-number typed last must leave AutoSaveInterval at the 120 typed before, as the
            // expected values below show.
            Engine.Run("type " + Game + "AutoSaveInterval abc");

            var options = GameOptionsManager.Instance;
            // The intensity set to 9 reads back as 5, so the slider holds the value within its
            // range. Clicking the four toggles flips the day/night and window toggles on and the
            // other two off.
            Assert.Equal(new object[] { 120f, 3, 7, true, true, false, false, GridLineSettings.PERMANENT, true, 5f },
                new object[] { options.AutoSaveInterval, options.MaxAutoSaves, options.MaxQuickSaves, options.EnableDayNight, options.AutoOpenWindow,
                    options.EnableDeleteConfirmation, options.EnableTutorial, options.GridLines, options.UseAmPm, options.YoinkIntensity });
            // PlayerPrefs stores booleans as 0 or 1 and the grid-line choice as its dropdown
            // index. Here 2 for "Always" corresponds to GridLineSettings.PERMANENT.
            Assert.Equal(new object[] { 120f, 3, 7, 1, 1, 0, 0, 2, 1, 5f },
                new object[] { PlayerPrefs.GetFloat("AutoSaveInterval"), PlayerPrefs.GetInt("MaxAutoSaves"), PlayerPrefs.GetInt("MaxQuickSaves"),
                    PlayerPrefs.GetInt("DayNightEnabled"), PlayerPrefs.GetInt("AutoOpenWindow"), PlayerPrefs.GetInt("DeleteConfirmation"),
                    PlayerPrefs.GetInt("EnableTutorial"), PlayerPrefs.GetInt("GridLineSettings"), PlayerPrefs.GetInt("UseAmPm"),
                    PlayerPrefs.GetFloat("WorkerYoinkIntensity") });

            // A second start on the same data folder. The input fields, toggles, dropdowns and
            // slider must show the stored values rather than the defaults.
            OpenOptions(data);
            Assert.Equal(new[] { "120", "3", "7" }, new[] { "AutoSaveInterval", "MaxAutoSaves", "MaxQuickSaves" }.Select(f => Engine.Find<TMP_InputField>(Game + f).text));
            Assert.Equal(new[] { true, true, false, false }, new[] { "DayNight", "AutoOpenWindow", "DeleteConfirmation", "Tutorial" }.Select(t => Engine.Find<Toggle>(Game + t).isOn));
            Assert.Equal(new[] { 2, 1 }, new[] { "GridLines", "TimeFormat" }.Select(d => Engine.Find<TMP_Dropdown>(Game + d).value));
            Assert.Equal(5f, Engine.Find<Slider>(Game + "WorkerYoinkIntensity").value);
        }

        [Fact]
        public void AFirstStartShowsTheDefaults_ResetSettingsRestoresThemAfterConfirming()
        {
            OpenOptions();
            AssertDefaults();
            Engine.Run("type " + Game + "AutoSaveInterval 60");
            Engine.Run("click " + Game + "DayNight");
            Engine.Run("click " + Game + "ResetSettings");
            // The reset button only opens the dialog, so the typed 60 is still in effect until
            // confirmation.
            Assert.Equal(60f, GameOptionsManager.Instance.AutoSaveInterval);

            Engine.Run(Confirm);
            // Confirming removes the stored keys instead of writing default values into them.
            Assert.False(PlayerPrefs.HasKey("AutoSaveInterval"));
            AssertDefaults();
        }

        /// <summary>
        /// The defaults as both GameOptionsManager and the controls show them. This includes the
        /// volumes of 0.5 and the AUTO grid lines, with day/night and AM/PM off.
        /// </summary>
        private static void AssertDefaults()
        {
            var options = GameOptionsManager.Instance;
            Assert.Equal(new object[] { 300f, 5, 5, false, false, true, true, GridLineSettings.AUTO, false, 3f, 0.5f, 0.5f },
                new object[] { options.AutoSaveInterval, options.MaxAutoSaves, options.MaxQuickSaves, options.EnableDayNight, options.AutoOpenWindow,
                    options.EnableDeleteConfirmation, options.EnableTutorial, options.GridLines, options.UseAmPm, options.YoinkIntensity,
                    options.MasterVolume, options.StationSFXVolume });
            Assert.Equal("300", Engine.Find<TMP_InputField>(Game + "AutoSaveInterval").text);
            Assert.False(Engine.Find<Toggle>(Game + "DayNight").isOn);
            Assert.Equal(0.5f, Engine.Find<Slider>("MainMenu/OptionsPanel/Audio/MasterVolume").value);
        }

        [Fact]
        public void DeleteAllSavesRemovesTheSavesFolderOnlyOnceConfirmed()
        {
            var data = Engine.NewDataFolder();
            Directory.CreateDirectory(data + "/saves/olivia");
            OpenOptions(data);

            Engine.Run("click " + Game + "ResetSaves");
            // Until the dialog is confirmed the saves folder and its profile folder stay on disk.
            Assert.True(Directory.Exists(data + "/saves"));
            Engine.Run(Confirm);
            Assert.False(Directory.Exists(data + "/saves"));
        }

        [Fact]
        public void PickingALanguageReloadsTheMenuInIt_PickingAnOSFontAppliesAndStoresIt()
        {
            OpenOptions();
            // With no build flags only these two languages are offered. Compare the non-beta test
            // below, where every language is offered.
            Assert.Equal(new[] { "English", "Nederlands" }, Engine.Find<TMP_Dropdown>(Game + "Language").options.Select(o => o.text));

            Engine.Run("set " + Game + "Language Nederlands");
            // Nederlands is stored as index 1, and the menu is rebuilt so that the New Game label
            // shows the Dutch text.
            Assert.Equal(1, PlayerPrefs.GetInt("LanguageSetting"));
            Assert.Equal("Nieuw spel", Engine.Find<TMP_Text>("MainMenu/Main/NewGame/Label").text);

            // The options are opened again because changing the language rebuilt the main menu.
            Engine.Run("click MainMenu/Main/Options");
            // Picks the third font entry by position, whatever it is called. The test then expects
            // index 2 stored and that font on a menu label.
            var font = Engine.Find<TMP_Dropdown>(Game + "Font").options[2].text;
            Engine.Run("set " + Game + "Font " + font);
            Assert.Equal(2, PlayerPrefs.GetInt("FontSetting"));
            Assert.Equal(font, Engine.Find<TMP_Text>("MainMenu/Main/NewGame/Label").font.name);
        }

        [Fact]
        public void OutsideABetaBuildEveryLanguageIsOffered()
        {
            OpenOptions(null, "BetaBuild=false");
            // Outside a beta build the dropdown lists every LocalisationSystem.Language name in
            // the enum's order.
            Assert.Equal(System.Enum.GetNames(typeof(LocalisationSystem.Language)), Engine.Find<TMP_Dropdown>(Game + "Language").options.Select(o => o.text));
        }

        [Fact]
        public void VolumeSlidersSetTheSourcesAndPrefs_TheStationVolumeReachesPlacedBuildingsInAGame()
        {
            OpenOptions();
            Engine.Run("click MainMenu/OptionsPanel/AudioTab");
            Engine.Run("set MainMenu/OptionsPanel/Audio/MasterVolume 1");
            Engine.Run("set MainMenu/OptionsPanel/Audio/UIEffectsVolume 0.25");
            Engine.Run("set MainMenu/OptionsPanel/Audio/AmbientEffectsVolume 2");
            Engine.Run("set MainMenu/OptionsPanel/Audio/MusicVolume 0");
            Engine.Run("set MainMenu/OptionsPanel/Audio/StationEffectsVolume 0.75");

            // The UI effects source plays at master times UI volume: 1 * 0.25 = 0.25.
            Assert.Equal(0.25f, SoundManager.Instance.EffectsSource.volume);
            // The ambient volume set to 2 is stored as 1, so its slider also keeps the value in
            // range.
            Assert.Equal(new[] { 1f, 0.25f, 1f, 0f, 0.75f },
                new[] { "MasterVolume", "UIEffectsVolume", "AmbientEffectsVolume", "MusicVolume", "StationEffectsVolume" }.Select(key => PlayerPrefs.GetFloat(key)));
            Engine.Run("set MainMenu/OptionsPanel/Audio/MasterVolume 0.5");
            // Halving the master volume gives 0.5 * 0.25 = 0.125 on the same source.
            Assert.Equal(0.125f, SoundManager.Instance.EffectsSource.volume);

            Engine.Run("click MainMenu/OptionsPanel/Back");
            Engine.Run("click MainMenu/Main/NewGame");
            Engine.Run("click MainMenu/NewGamePanel/Start");
            Engine.Run("frames 40");
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
            // Selects the Kiln for placement directly through the event manager. The pointer and
            // press lines that follow then place it, before the station volume is changed from the
            // in-game pause menu.
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Example.Ui.Asset<ModCore.IGridTypeDefinition>("Assets/Adressables/Buildings/Kiln.asset"), 0);
            foreach (var line in new[] { "point 99 84", "press InteractPrimary", "release InteractPrimary", "key Menu", "click UI/PauseMenu/Content/Main/Options",
                         "click UI/PauseMenu/Content/OptionsPanel/AudioTab", "set UI/PauseMenu/Content/OptionsPanel/Audio/StationEffectsVolume 0.2" })
                Engine.Run(line);
            // A placed station's source follows master times station volume: 0.5 * 0.2 = 0.1,
            // compared to three decimals.
            Assert.Equal(0.1f, Engine.Find<AudioSource>("Kiln").volume, 3);
        }

        [Fact]
        public void GraphicsLandInTheirPreferencesAndTheEngine_AndAreAppliedOnTheNextStart()
        {
            const string video = "MainMenu/OptionsPanel/Video/";
            var data = OpenOptions();
            Engine.Run("click MainMenu/OptionsPanel/VideoTab");
            Engine.Run("set " + video + "Quality Low");
            Engine.Run("set " + video + "AntiAliasing 4x");
            Engine.Run("set " + video + "Resolution 1600 x 900");
            Engine.Run("set " + video + "RefreshRate 144 Hz");
            foreach (var toggle in new[] { "FullScreen", "Vsync", "Particles", "Animations", "WeatherEffects" })
                Engine.Run("click " + video + toggle);
            // Dropdowns are stored as their indices and toggles as 0 or 1. Vsync was off by
            // default and the other four were on, so one click each gives these values.
            // TextureQualityPreference is never set here and comes out as 2.
            Assert.Equal(new[] { 1, 1, 2, 2, 4, 0, 1, 0, 0, 0 },
                new[] { "QualitySettingPreference", "ResolutionPreference", "TextureQualityPreference", "AntiAliasingPreference", "RefreshRatePreference",
                    "FullscreenPreference", "VsyncEnabled", "ParticlesEnabled", "AnimationsEnabled", "WeatherEffects" }.Select(key => PlayerPrefs.GetInt(key)));
            Assert.False(GameOptionsManager.Instance.EnableParticles || GameOptionsManager.Instance.EnableWeatherEffects);

            // The engine settings are changed by hand before the restart. The following asserts
            // can only pass if the start applies the stored preferences again.
            QualitySettings.SetQualityLevel(5);
            QualitySettings.masterTextureLimit = QualitySettings.antiAliasing = QualitySettings.vSyncCount = 0;
            Screen.SetResolution(1920, 1080, true);
            Application.targetFrameRate = -1;
            Engine.Start(data);
            // Expected after the restart: quality level 1, texture limit 2, 4x anti-aliasing,
            // vsync 1, width 1600, windowed mode and a 144 target frame rate.
            Assert.Equal(new object[] { 1, 2, 4, 1, 1600, false, 144 },
                new object[] { QualitySettings.GetQualityLevel(), QualitySettings.masterTextureLimit, QualitySettings.antiAliasing,
                    QualitySettings.vSyncCount, Screen.width, Screen.fullScreen, Application.targetFrameRate });
        }

        [Fact]
        public void BindingOverridesAreSavedOnDisableAndAppliedOnTheNextStart()
        {
            // An override in the Input System's JSON format that binds the QuickSave action to F6.
            const string overrides = "{\"bindings\":[{\"action\":\"Player/QuickSave\",\"path\":\"<Keyboard>/f6\"}]}";
            var data = OpenOptions();
            Object.FindObjectOfType<PlayerInput>().actions.LoadBindingOverridesFromJson(overrides);
            // Changing the language rebuilds the menu and disables the PlayerInput. Disabling is
            // where the overrides are written under the "rebinds" key.
            Engine.Run("set " + Game + "Language Nederlands");
            Assert.Equal(overrides, PlayerPrefs.GetString("rebinds"));

            Engine.Start(data);
            // On the next start the stored overrides must be loaded into the actions again.
            Assert.Equal(overrides, Object.FindObjectOfType<PlayerInput>().actions.SaveBindingOverridesAsJson());
        }

        [Fact]
        public void CreditsShowTheirAssetTextScrollAndClose()
        {
            OpenOptions();
            var credits = Object.FindObjectOfType<Credits>();
            Engine.Run("click " + Game + "Credits");
            Assert.Equal(Resources.Load<TextAsset>("credits").text, credits.text.text);
            var start = credits.textTrans.anchoredPosition.y;
            Engine.Run("frames 60");
            // After 60 frames the text has scrolled upward by about 100 units, allowing 10 either
            // way.
            Assert.InRange(credits.textTrans.anchoredPosition.y, start + 90, start + 110);

            Engine.Run("click MainMenu/Credits/Content/Close");
            Assert.False(credits.content.activeSelf);
            // Closing hides the content and also clears the text.
            Assert.Equal("", credits.text.text);
        }

        [Fact]
        public void LinksOpenTheirAddresses_TheLimitedBuildShowsTheWishlistAndItsLabel()
        {
            OpenOptions();
            var logs = Logs();
            Assert.Equal("Beta-2023.05.11", Engine.Find<TMP_Text>("MainMenu/Version").text);
            // In the default build the wishlist button stays hidden.
            Assert.False(Commands.Find("MainMenu/Main/Wishlist").activeSelf);
            Engine.Run("click MainMenu/Main/Discord");
            // Opened links appear in the log as "OpenURL: " followed by the address, which is how
            // the collector sees them.
            Assert.Contains("OpenURL: https://discord.gg/exampleinvite", logs);

            OpenOptions(null, "LimitedBuild=true", "BetaBuild=false", "BuildDate=2024.06.01");
            logs = Logs();
            // In the limited build the label becomes RegularName, then "-demo-", then the
            // BuildDate flag.
            Assert.Equal(Engine.Find<BuildVersionLabel>("MainMenu/Version").RegularName + "-demo-2024.06.01", Engine.Find<TMP_Text>("MainMenu/Version").text);
            Engine.Run("click MainMenu/Main/Wishlist");
            Assert.Contains(logs, log => log.StartsWith("OpenURL: https://store.steampowered.com/"));
        }

        [Fact]
        public void LogsLandInADatedFileKeepingTheNewestTen_TheLogsButtonRunsOpenLogs()
        {
            var data = Engine.NewDataFolder();
            Directory.CreateDirectory(data + "/Logs");
            for (var i = 0; i < 10; i++)
            {
                // Ten old log files with write times one minute apart. The file ending in 0 is the
                // oldest.
                File.WriteAllText(data + "/Logs/20200101000" + i + ".txt", "");
                File.SetLastWriteTime(data + "/Logs/20200101000" + i + ".txt", new System.DateTime(2020, 1, 1, 0, i, 0));
            }
            OpenOptions(data);
            Debug.Log("a message to keep");

            var files = Directory.GetFiles(data + "/Logs").Select(Path.GetFileName).ToList();
            Assert.Equal(10, files.Count);
            // Starting creates a new log, and the oldest file is removed so that the count stays
            // at ten.
            Assert.DoesNotContain("202001010000.txt", files);
            // Names are dated, so the lexically greatest file is the current log, and the message
            // logged after the start must be in it.
            Assert.Contains("a message to keep", File.ReadAllText(Directory.GetFiles(data + "/Logs").Max()));

            var logs = Logs();
            LoadingScreenManager.Instance.ShowLoadingScreen();
            LoadingScreenManager.Instance.ShowError("load failed");
            Engine.Run("click LoadingScreenManager/Error/Logs");
            // The test expects opening the logs to throw a Win32Exception in this host. That
            // logged exception is the evidence that the button ran the open-logs action.
            Assert.Contains(logs, log => log.StartsWith("Win32Exception"));
        }
    }
}
