/*
 * Maps each scene value to the action that fills it, and holds the builders for the language, main
 * menu and loading scenes. Each of these builders creates objects through Ui, adds the game's
 * components to them and writes their fields, either directly or by name through Set. MainMenu
 * depends on order: the managers, including the confirmation and toast managers, are made first,
 * then the menu's own fields, and last the panel builders, which receive the menu and those
 * managers. Roots that must outlive a scene change carry the DontDestroyOnLoad component.
 */
using System;
using System.Collections.Generic;
using RensaTro;
using RensaTro.Audio;
using RensaTro.GridMap.Scripts;
using RensaTro.UI;
using RensaTro.UI.Tooltip;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Creates each scene's objects with the game's own components when the game loads that scene. Fields left
    /// unset get the engine stand-in's blank placeholders.
    /// </summary>
    public static partial class SceneBuilders
    {
        /// <summary>
        /// Returns the builder instead of running it, so the caller decides when the objects are
        /// made; any scene value not listed gets an action that does nothing, so such a scene loads
        /// empty instead of throwing.
        /// </summary>
        public static Action For(Scenes scene)
        {
            switch (scene)
            {
                case Scenes.LanguageSelector:
                    return LanguageSelector;
                case Scenes.MainMenu:
                    return MainMenu;
                case Scenes.LoadingScreen:
                    return LoadingScreen;
                case Scenes.GameScene:
                    return GameScene;
                case Scenes.UIScene:
                    return UIScene;
                case Scenes.Plains:
                case Scenes.SnowyPeaks:
                case Scenes.Islands:
                case Scenes.Desert:
                    // The four level scenes share one builder, and the lambda captures the scene
                    // value so that Level knows which of the four it is building.
                    return () => Level(scene);
                case Scenes.GridTestScene:
                    return GridTestScene;
                case Scenes.LoadAgain:
                    // This scene holds only a root object carrying a LoadLastSave component.
                    return () => Ui.Add<LoadLastSave>("LoadAgain");
                default:
                    return () => { };
            }
        }

        /// <summary>Scene 0: the language buttons, shown only while no language is stored.</summary>
        private static void LanguageSelector()
        {
            var canvas = Ui.Add<Canvas>("LanguageSelector");
            // The selector starts inactive; the component added next gets it as its
            // languageSelector.
            var selector = Ui.Object("Selector", canvas.transform, false);
            canvas.gameObject.AddComponent<LoadMainMenuIfLanguageSet>().languageSelector = selector;
            // One button per Language enum value, named after the value and labelled with that
            // name as plain text through Ui.Text instead of a localisation key.
            foreach (LocalisationSystem.Language language in Enum.GetValues(typeof(LocalisationSystem.Language)))
            {
                var button = Ui.Add<LanguageSelectionButton>(language.ToString(), selector.transform);
                button.languageToSet = language;
                Ui.Text("Label", button.transform, language.ToString());
            }
        }

        /// <summary>Scene 1: the managers the menu calls and the menu with its panels.</summary>
        private static void MainMenu()
        {
            // Ui.Asset blocks on WaitForCompletion, so both starting buildings and the welcome
            // prefab are loaded before this method goes on.
            var sceneManager = Ui.Add<FISceneManager>("FISceneManager");
            sceneManager.gameObject.AddComponent<DontDestroyOnLoad>();
            sceneManager.startingBuildings = new List<BuildingDefinition>
            {
                Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/RecreationArea.asset"),
                Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/ArchitectAtelierAbandoned.asset")
            };
            sceneManager.welcomePrefab = Ui.Asset<GameObject>("Assets/Adressables/Prefabs/UI/WelcomeDialog.prefab");
            // Kept into the game: mods load there and the Steam session runs until the menu comes back.
            Ui.Add<FIModManager>("FIModManager").gameObject.AddComponent<DontDestroyOnLoad>();
            Ui.Add<SteamManager>("SteamManager").gameObject.AddComponent<DontDestroyOnLoad>();
            var sound = Ui.Add<SoundManager>("SoundManager");
            sound.gameObject.AddComponent<DontDestroyOnLoad>();
            // Both music sources sit on the manager's own object, in this order.
            sound.musicSourceArray = new[] { sound.gameObject.AddComponent<AudioSource>(), sound.gameObject.AddComponent<AudioSource>() };
            // A null value goes through EngineHost.KeepEmpty before the assignment; Set throws
            // ArgumentException when neither the type nor its base types declare the field.
            sound.Set("cameraController", null);
            // Kept for AddonsPanel.Build at the end of this method.
            var dialogs = Ui.Add<ConfirmationDialogManager>("Confirmation Canvas");
            Ui.Add<EventSystem>("EventSystem");

            // Every manager below is parented under this root, and only the root carries the
            // DontDestroyOnLoad component.
            var managers = Ui.Object("Managers").transform;
            managers.gameObject.AddComponent<DontDestroyOnLoad>();
            Ui.Add<BuildFeatureManager>("BuildFeatureManager", managers);
            Ui.Add<GameOptionsManager>("GameOptionsManager", managers);
            Ui.Add<SaveManager>("SaveManager", managers);
            Ui.Add<EventManager>("EventManager", managers);
            Ui.Add<FontManager>("FontManager", managers);
            // The toast manager is also passed to AddonsPanel.Build below.
            var toasts = Ui.Add<ToastManager>("ToastManager", managers);
            Ui.Add<TooltipManager>("TooltipManager", managers);
            Ui.Add<CursorManager>("CursorManager", managers);
            // Set returns the component it writes, and here it writes ControlsManager's "player"
            // field with a PlayerInput made under the same root.
            Ui.Add<ControlsManager>("ControlsManager", managers).Set("player", Ui.Add<PlayerInput>("PlayerInput", managers));

            // Only the Main panel starts active; the new game, options and wishlist objects are
            // created inactive.
            var menu = Ui.Add<MainMenu>("MainMenu");
            var main = Ui.Object("Main", menu.transform);
            menu.mainPanel = main;
            menu.continueButton = Ui.Button("Continue", main.transform, "btn_continue");
            menu.newGameButton = Ui.Button("NewGame", main.transform, "btn_new_game");
            menu.loadGameButton = Ui.Button("LoadGame", main.transform, "btn_load_game");
            menu.optionsButton = Ui.Button("Options", main.transform, "btn_options");
            menu.addonsButton = Ui.Button("Addons", main.transform, "btn_addons");
            menu.quitButton = Ui.Button("Quit", main.transform, "btn_quit");
            // wishlistButton holds a plain GameObject, not a Button, and it starts hidden.
            menu.wishlistButton = Ui.Object("Wishlist", main.transform, false);

            var newGame = Ui.Object("NewGamePanel", menu.transform, false);
            menu.gameOptionsPanel = newGame;
            Ui.Label("PlayerNameLabel", newGame.transform, "lbl_player_name");
            menu.playerNameInput = Ui.Add<TMP_InputField>("PlayerName", newGame.transform);
            menu.levelSelector = Ui.Add<LevelSelector>("Level", newGame.transform);
            // FramedButton returns the inner button, so the image frame is two levels above it:
            // frame, then Holder, then button.
            menu.levelSelector.plainsButton = Ui.FramedButton("Plains", menu.levelSelector.transform, "level_plains");
            menu.levelSelector.snowyPeaksButton = Ui.FramedButton("SnowyPeaks", menu.levelSelector.transform, "level_snowy_peaks");
            menu.levelSelector.islandButton = Ui.FramedButton("Islands", menu.levelSelector.transform, "level_islands");
            menu.levelSelector.desertButton = Ui.FramedButton("Desert", menu.levelSelector.transform, "level_desert");
            menu.difficultySelector = Ui.Add<DifficultySelector>("Difficulty", newGame.transform);
            menu.difficultySelector.easyButton = Ui.FramedButton("Easy", menu.difficultySelector.transform, "difficulty_easy");
            menu.difficultySelector.normalButton = Ui.FramedButton("Normal", menu.difficultySelector.transform, "difficulty_normal");
            menu.difficultySelector.hardButton = Ui.FramedButton("Hard", menu.difficultySelector.transform, "difficulty_hard");
            menu.eventsToggle = Ui.Add<Toggle>("Events", newGame.transform);
            // Events start switched on for a new game.
            menu.eventsToggle.isOn = true;
            menu.frequencySelectorParent = Ui.Object("Frequency", newGame.transform);
            var frequency = menu.frequencySelectorParent.AddComponent<EventFrequencySelector>();
            frequency.rareButton = Ui.FramedButton("Rare", frequency.transform, "frequency_rare");
            frequency.normalButton = Ui.FramedButton("Normal", frequency.transform, "frequency_normal");
            frequency.commonButton = Ui.FramedButton("Common", frequency.transform, "frequency_common");
            menu.randomizeToggle = Ui.Add<Toggle>("Randomize", newGame.transform);
            menu.seedInputParent = Ui.Object("Seed", newGame.transform);
            // Only the seed input's parent goes into a menu field; the input itself is reached
            // through that parent.
            Ui.Add<TMP_InputField>("SeedInput", menu.seedInputParent.transform);
            menu.newGameStart = Ui.Button("Start", newGame.transform, "btn_start");

            var options = Ui.Object("OptionsPanel", menu.transform, false);
            menu.optionsPanel = options;
            options.AddComponent<MenuOptions>();
            menu.graphicOptions = options.AddComponent<GraphicOptions>();
            // These builders run after every menu field above is set, and AddonsPanel also gets
            // the toast and dialog managers made at the start.
            menu.loadPanel = LoadPanel.Build(menu.transform);
            menu.addonsPanel = AddonsPanel.Build(menu, toasts, dialogs);
            MenuParts.Build(menu);
            HudParts.Services();
        }

        /// <summary>Scene 2: the loading screen, kept across scene loads by its manager.</summary>
        private static void LoadingScreen()
        {
            // The loading screen is a child of its manager and starts active, while the error
            // window starts inactive.
            var manager = Ui.Add<LoadingScreenManager>("LoadingScreenManager");
            var screen = Ui.Object("LoadingScreen", manager.transform);
            manager.loadingScreen = screen;
            manager.camera = Ui.Object("Camera", manager.transform);
            manager.camera.AddComponent<Camera>();
            // The only background is a sprite cut from a new 1×1 texture.
            manager.backgrounds = new[] { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) };
            manager.tipKeys = new[] { "loading_tip_1", "loading_tip_2" };
            manager.tipDuration = 0.25f; // a load takes well under a second here
            // The one loading clip is loaded by its key through Ui.Asset.
            manager.loadingScreenClips = new[] { new ClipInfo { Audio = Ui.Asset<AudioClip>("Audio/Music/Loading") } };
            manager.backgroundImage = Ui.Add<Image>("Background", screen.transform);
            manager.progressText = Ui.Text("Progress", screen.transform, "");
            manager.tipsText = Ui.Text("Tip", screen.transform, "");
            // The CanvasGroup goes on the screen object itself and is kept as the manager's
            // alphaCanvas.
            manager.alphaCanvas = screen.AddComponent<CanvasGroup>();
            manager.bar = Ui.Add<Slider>("Bar", screen.transform);
            manager.errorWindow = Ui.Object("Error", manager.transform, false);
            manager.errorText = Ui.Text("ErrorText", manager.errorWindow.transform, "");
            manager.mainMenuButton = Ui.Button("MainMenu", manager.errorWindow.transform, "btn_main_menu");
            manager.logsButton = Ui.Button("Logs", manager.errorWindow.transform, "btn_logs");
        }
    }
}
