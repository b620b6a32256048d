/*
 * Fills in the main menu's scene from code and shares the options panel with the pause menu. Build
 * adds the log writer, gives the scene's PlayerInput a fresh action asset that the rebind store
 * shares, adds the Discord, wishlist and version parts, calls Options with the menu's own
 * transform as the credits parent, and last copies the command-line build flags onto the
 * BuildFeatureManager. Options creates the tab buttons and four panels and fills the game, audio
 * and video panels through the Dropdown, Toggle and Slider helpers, which only create a control
 * and set its starting state.
 */
using System;
using System.Linq;
using RensaTro;
using RensaTro.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The main menu's other parts, as its scene holds them: the options panel's tabs and controls, the credits, the
    /// Discord and wishlist buttons, the version label, the log file writer and the store of input rebinds.
    /// </summary>
    public static class MenuParts
    {
        /// <summary>The BuildFeatureManager values the build was made with, as Name=value (e.g. LimitedBuild=true).</summary>
        public static string[] BuildFlags = new string[0];

        public static void Build(MainMenu menu)
        {
            Ui.Add<CustomLog>("CustomLog").gameObject.AddComponent<DontDestroyOnLoad>();
            // Build needs the scene to hold a PlayerInput already; the action asset created here
            // is the same object RebindSaveLoad is given, so rebinds are stored against the asset
            // the player uses.
            var input = UnityEngine.Object.FindObjectOfType<PlayerInput>();
            input.actions = ScriptableObject.CreateInstance<InputActionAsset>();
            input.gameObject.AddComponent<RebindSaveLoad>().actions = input.actions;

            var main = menu.mainPanel.transform;
            Ui.Button("Discord", main, "btn_discord").gameObject.AddComponent<DiscordButton>();
            menu.wishlistButton.AddComponent<WishlistButton>();
            Ui.Label("Label", menu.wishlistButton.transform, "btn_wishlist");
            Ui.Text("Version", menu.transform, "").gameObject.AddComponent<BuildVersionLabel>();

            // The main menu passes its own transform, so the credits sit beside the panels rather
            // than inside the options panel.
            Options(menu.optionsPanel.GetComponent<MenuOptions>(), menu.graphicOptions, menu.transform);

            var features = UnityEngine.Object.FindObjectOfType<BuildFeatureManager>();
            // Each flag is split at '=', so LimitedBuild=true gives the name LimitedBuild and the
            // text true, which Convert.ChangeType turns into the property's type, here the bool
            // true. A name with no public property on BuildFeatureManager, or text the type cannot
            // take, throws here; for A=b=c only b is used.
            foreach (var flag in BuildFlags.Select(flag => flag.Split('=')))
            {
                var property = typeof(BuildFeatureManager).GetProperty(flag[0]);
                property.SetValue(features, Convert.ChangeType(flag[1], property.PropertyType));
            }
        }

        /// <summary>The options panel's tabs and controls, as the main menu and the pause menu hold them; the credits under the parent given.</summary>
        public static void Options(MenuOptions options, GraphicOptions graphics, Transform creditsParent)
        {
            // Options serves both menus, so it only fills the fields of the components it is given
            // and leaves where the panel sits to the caller.
            var panel = options.transform;
            options.optionsBackButton = Ui.Button("Back", panel, "btn_back");
            options.optionsGameButton = Ui.Button("GameTab", panel, "options_tab_game");
            options.optionsControlsButton = Ui.Button("ControlsTab", panel, "options_tab_controls");
            options.optionsVideoButton = Ui.Button("VideoTab", panel, "options_tab_video");
            options.optionsAudioButton = Ui.Button("AudioTab", panel, "options_tab_audio");
            // Only the game panel is left active; the other three start hidden, so the game tab is
            // the one shown first.
            options.optionsGamePanel = Ui.Object("Game", panel);
            options.optionsControlPanel = Ui.Object("Controls", panel, false);
            options.optionsVideoPanel = Ui.Object("Video", panel, false);
            options.optionsAudioPanel = Ui.Object("Audio", panel, false);

            var game = options.optionsGamePanel.transform;
            options.languageDropdown = Ui.Add<TMP_Dropdown>("Language", game);
            options.fontDropDown = Ui.Add<TMP_Dropdown>("Font", game);
            // Option order fixes the index: 24-hour is option 0 and 12-hour option 1; the grid
            // lines dropdown runs disabled, auto, permanent.
            options.timeFormatDropdown = Dropdown("TimeFormat", game, "options_time_24h", "options_time_12h");
            options.gridlineSettingsDropdown = Dropdown("GridLines", game, "options_gridlines_disabled", "options_gridlines_auto", "options_gridlines_permanent");
            options.autoSaveInterval = Ui.Add<TMP_InputField>("AutoSaveInterval", game);
            options.maxAutoSaves = Ui.Add<TMP_InputField>("MaxAutoSaves", game);
            options.maxQuickSaves = Ui.Add<TMP_InputField>("MaxQuickSaves", game);
            options.enableDayNight = Toggle("DayNight", game, false);
            options.autoOpenWindow = Toggle("AutoOpenWindow", game, false);
            options.enableDeleteConfirmation = Toggle("DeleteConfirmation", game, true);
            options.enableTutorial = Toggle("Tutorial", game, true);
            options.workerYoinkIntensity = Slider("WorkerYoinkIntensity", game, 1, 5, 3);
            options.resetSaves = Ui.Button("ResetSaves", game, "btn_reset_saves");
            options.resetPlayerPrefs = Ui.Button("ResetSettings", game, "btn_reset_settings");
            options.showCreditsButton = Ui.Button("Credits", game, "btn_credits");
            options.creditsScript = Credits(creditsParent);

            var audio = options.optionsAudioPanel.transform;
            // Every volume slider spans 0 to 1 and starts halfway.
            options.masterVolumeSlider = Slider("MasterVolume", audio, 0, 1, 0.5f);
            options.musicVolumeSlider = Slider("MusicVolume", audio, 0, 1, 0.5f);
            options.uiEffectsVolumeSlider = Slider("UIEffectsVolume", audio, 0, 1, 0.5f);
            options.stationEffectsVolumeSlider = Slider("StationEffectsVolume", audio, 0, 1, 0.5f);
            options.ambientEffectsVolumeSlider = Slider("AmbientEffectsVolume", audio, 0, 1, 0.5f);

            var video = options.optionsVideoPanel.transform;
            // The video controls go on GraphicOptions, not MenuOptions, though they sit in the
            // options panel's video tab.
            graphics.qualityDropdown = Ui.Add<TMP_Dropdown>("Quality", video);
            graphics.resolutionDropdown = Ui.Add<TMP_Dropdown>("Resolution", video);
            graphics.renderResolutionDropdown = Ui.Add<TMP_Dropdown>("TextureQuality", video);
            graphics.antiAliasDropdown = Ui.Add<TMP_Dropdown>("AntiAliasing", video);
            graphics.refreshRateDropdown = Ui.Add<TMP_Dropdown>("RefreshRate", video);
            graphics.fullScreen = Toggle("FullScreen", video, true);
            graphics.enableVsync = Toggle("Vsync", video, false);
            graphics.enableParticles = Toggle("Particles", video, true);
            graphics.enableAnimations = Toggle("Animations", video, true);
            graphics.enableWeatherEffects = Toggle("WeatherEffects", video, true);
        }

        /// <summary>The credits: hidden content with the text from the credits asset, scrolled while shown.</summary>
        private static Credits Credits(Transform parent)
        {
            var credits = Ui.Add<Credits>("Credits", parent);
            // The content is created hidden, so the credits show nothing until it is turned on;
            // the close button lives inside it and hides with it.
            credits.content = Ui.Object("Content", credits.transform, false);
            credits.text = Ui.Text("Text", credits.content.transform, "");
            // The size fitter lets the text's rect follow the loaded text; textTrans is that same
            // rect.
            credits.text.gameObject.AddComponent<ContentSizeFitter>();
            credits.textTrans = credits.text.GetComponent<RectTransform>();
            // Loaded from a Resources asset named credits; Resources.Load returns null when none
            // exists.
            credits.creditsFile = Resources.Load<TextAsset>("credits");
            credits.closeButton = Ui.Button("Close", credits.content.transform, "btn_close");
            credits.scrollSpeed = 100;
            return credits;
        }

        /// <summary>A dropdown whose option texts are localisation keys, as the scene holds them.</summary>
        private static TMP_Dropdown Dropdown(string name, Transform parent, params string[] keys)
        {
            var dropdown = Ui.Add<TMP_Dropdown>(name, parent);
            // Keys are added in the order passed, so the first key becomes option 0.
            dropdown.AddOptions(keys.ToList());
            return dropdown;
        }

        private static Toggle Toggle(string name, Transform parent, bool isOn)
        {
            var toggle = Ui.Add<Toggle>(name, parent);
            toggle.isOn = isOn;
            return toggle;
        }

        private static Slider Slider(string name, Transform parent, float min, float max, float value)
        {
            var slider = Ui.Add<Slider>(name, parent);
            // Range comes before value because a Unity slider clamps its value to the current
            // range: with the default 0 to 1, setting 3 first would store 1.
            slider.minValue = min;
            slider.maxValue = max;
            slider.value = value;
            return slider;
        }
    }
}
