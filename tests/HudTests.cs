/*
 * These tests start a new game and check the HUD and the screens around it. They cover the cheat
 * console and its commands, the minimap, the wiki window, the debug overlay, window dragging,
 * tooltips, toasts, dialogs, the cursor, the loading screen, and the music and button sounds.
 * Input goes through Engine's command lines, and results are read from the scene objects and
 * manager singletons. Console opens the console, types a line and enters it, which leaves the game
 * back in the overworld unless the command fails to parse.
 */
using System.Linq;
using Example;
using RensaTro;
using RensaTro.Audio;
using RensaTro.Enums;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HudTests
    {
        private const string Wiki = "UI/Windows/WikiWindow(Clone)";

        /// <summary>Opens the console, types the line and enters it.</summary>
        private static void Console(string line)
        {
            Engine.Run("key Console");
            Engine.Run("type CheatConsole " + line);
            Engine.Run("key ConsoleEnter");
        }

        /// <summary>
        /// Unlike the harbor helper, this keeps empty texts; it still drops inactive ones.
        /// </summary>
        private static string[] Texts(string path) =>
            Commands.Find(path).GetComponentsInChildren<TMP_Text>(true).Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToArray();

        [Fact]
        public void TheConsoleOpensIntoItsStateRunsTheTypedCommandAndShowsItsHelp()
        {
            Engine.NewGame();
            Engine.Run("key Console");
            Assert.Equal(GameState.CHEAT_CONSOLE, StateManager.Instance().CurrentState);
            // The typed line appears in brackets in the console's GUI text before it is entered.
            Engine.Run("type CheatConsole add_worker 3");
            Assert.Contains("[add_worker 3]", EngineHost.GuiTexts(Commands.Find("CheatConsole")));
            Engine.Run("key ConsoleEnter");
            // A new game has 5 workers, so adding 3 gives 8.
            Assert.Equal((8, 8), WorkerManager.Instance.GetWorkers());
            Assert.Equal(GameState.OVERWORLD, StateManager.Instance().CurrentState);
            Assert.Empty(EngineHost.GuiTexts(Commands.Find("CheatConsole")));

            Console("help");
            Engine.Run("key Console");
            // After a command the console closes, so it is reopened to read the help output.
            Assert.Contains("set_time <hour> - Changes the current time of the daynight system.", EngineHost.GuiTexts(Commands.Find("CheatConsole")));
        }

        [Fact]
        public void ConsoleCommandsMatchByNameTakeTheirArgumentsAndAMissingNumberLeavesTheConsoleOpen()
        {
            Engine.NewGame();
            var inventory = GlobalResourceManager.Instance.inventory;
            var items = inventory.GetTotalCount();

            Console("set_gamespeed 4");
            Console("add_resource Coal 50");
            Console("set_time 18");
            Console("toggle_ui");
            Console("toggle_daynight_cycle");
            Console("unlock_buildings");
            // Seventy frames let the speed, time and toggles take effect before the checks.
            Engine.Run("frames 70");
            Assert.Equal(4, TickManager.Instance.TicksPerSecond);
            Assert.Equal(items + 50, inventory.GetTotalCount());
            // 18 o'clock is 18/24 = 0.75 of the day; the time stays near there because the
            // day-night cycle was paused.
            Assert.InRange(DayNightManager.Instance.TimeOfDay, 0.74f, 0.76f);
            Assert.False(Commands.Find("UI/HUD").activeSelf);
            Assert.True(DayNightManager.Instance.pause);

            // An unknown command still closes the console.
            Console("no_such_command 5");
            Assert.Equal(GameState.OVERWORLD, StateManager.Instance().CurrentState);
            // add_worker without its number is not run: the workers stay at 5 and the console
            // stays open with the line still shown.
            Console("add_worker");
            Assert.Equal((5, 5), WorkerManager.Instance.GetWorkers());
            Assert.Equal(GameState.CHEAT_CONSOLE, StateManager.Instance().CurrentState);
            Assert.Contains("[add_worker]", EngineHost.GuiTexts(Commands.Find("CheatConsole")));
        }

        [Fact]
        public void TheMinimapZoomsInStepsMovesTheCameraWhereClickedAndTogglesTheHeatMap()
        {
            Engine.NewGame();
            var camera = Engine.Find<Camera>("CameraRig/MiniMap Camera");
            Engine.Run("click UI/MiniMap/ZoomIn");
            Engine.Run("click UI/MiniMap/ZoomIn");
            // Each zoom step changes the orthographic size by 2, so two steps in reach 6 and one
            // step out brings it back to 8.
            Assert.Equal(6, camera.orthographicSize);
            Engine.Run("click UI/MiniMap/ZoomOut");
            Assert.Equal(8, camera.orthographicSize);

            var rig = Commands.Find("CameraRig").transform.position;
            // The hover is at the map's right edge, halfway up.
            Engine.Run("hover UI/MiniMap/Map 1 0.5");
            // A click without the primary button held does not move the camera.
            Engine.Run("click UI/MiniMap");
            Assert.Equal(rig.x, Commands.Find("CameraRig").transform.position.x);
            Engine.Run("press InteractPrimary");
            Engine.Run("click UI/MiniMap");
            Engine.Run("release InteractPrimary");
            var moved = Commands.Find("CameraRig").transform.position - rig;
            // At size 8 and 1920 by 1080, half the view is 8 × 1920 / 1080, about 14.22 world
            // units, and that is how far the edge click moves the rig.
            Assert.InRange(moved.x, 8 * 1920f / 1080 - 0.1f, 8 * 1920f / 1080 + 0.1f);

            Engine.Run("click UI/MiniMap/HeatMap");
            Assert.True(MiniMapController.heatMap);
            Engine.Run("click UI/MiniMap/HeatMap");
            Assert.False(MiniMapController.heatMap);
        }

        [Fact]
        public void TheWikiOpensFromTheHudAndItsHotkeyItsTabsListPagesBuildingsItemsAndTipsAndLinksOpenTheirEntry()
        {
            Engine.NewGame();
            Engine.Run("click UI/HUD/Wiki");
            Assert.Equal(new[] { "Getting started", "Workers", "Trade" }, Texts(Wiki + "/General/Pages"));
            Assert.Equal(GameState.IN_MENU, StateManager.Instance().CurrentState);

            Engine.Run("click " + Wiki + "/Tabs/Tips");
            Assert.Equal(new[] { "Roads", "Game speed" }, Texts(Wiki + "/General/Pages"));
            Engine.Run("click " + Wiki + "/Tabs/Buildings");
            var buildings = Texts(Wiki + "/Buildings/List");
            Assert.Contains("Abandoned Harbor", buildings);
            Assert.Contains("Recreation Area", buildings);
            Assert.DoesNotContain("Abandoned Bazaar", buildings);
            // Option clones are counted from 1, hence the index plus one.
            Engine.Run("click " + Wiki + "/Buildings/List/Option(Clone)[" + (System.Array.IndexOf(buildings, "Bench") + 1) + "]");
            // The Bench page shows only its name, with no recipes and no accepted items.
            Assert.Equal(new[] { "Bench" }, Texts(Wiki + "/Buildings/Name").Concat(Texts(Wiki + "/Buildings/Recipes")).Concat(Texts(Wiki + "/Buildings/Accepted")));
            Engine.Run("click " + Wiki + "/Tabs/Items");
            Assert.Contains("Coal", Texts(Wiki + "/Items/List"));

            Engine.Run("click " + Wiki + "/Tabs/Buildings");
            var linked = Engine.Find<TMP_Text>(Wiki + "/Buildings/Accepted/Recipe(Clone)/Name").text;
            Engine.Run("click " + Wiki + "/Buildings/Accepted/Recipe(Clone)/Open");
            Assert.True(Commands.Find(Wiki + "/Items").activeSelf);
            Assert.Equal(linked, Engine.Find<TMP_Text>(Wiki + "/Items/Name").text);

            Engine.Run("click " + Wiki + "/Handle/Close");
            // The closed window needs frames to go before the hotkey opens it again on the General
            // tab.
            Engine.Run("frames 40");
            Engine.Run("key QuickOpenWiki");
            Assert.Equal("Getting started", Engine.Find<TMP_Text>(Wiki + "/General/Name").text);
        }

        [Fact]
        public void WithDebuggingAllowedTheOverlayShowsTheMouseCellAndTheWorkers_OtherwiseItsButtonIsHidden()
        {
            // The flags must be set before the game starts, and the finally block clears them even
            // if the start throws, so the second game below and later tests run without debugging.
            MenuParts.BuildFlags = new[] { "DebugAllowed=true" };
            try
            {
                Engine.NewGame();
            }
            finally
            {
                MenuParts.BuildFlags = new string[0];
            }
            Engine.Run("point 98 90");
            Assert.StartsWith("[98|90|", Engine.Find<TMP_Text>("UI/Debug/Mouse").text);
            Assert.StartsWith("ID: ", Engine.Find<TMP_Text>("UI/Debug/Worker5").text);
            Assert.True(Commands.Find("UI/Debug/AddItemsToHarbor").activeSelf);

            Engine.NewGame();
            Engine.Run("point 98 90");
            Assert.False(Engine.Find<TMP_Text>("UI/Debug/Mouse").enabled);
            Assert.Equal("", Engine.Find<TMP_Text>("UI/Debug/Worker1").text);
            Assert.False(Commands.Find("UI/Debug/AddItemsToHarbor").activeSelf);
        }

        [Fact]
        public void WindowsDragWithinTheScreenAndCloseTooltipsShowOnHoverToastsGoDialogsAnswerAndTheCursorFollowsTheState()
        {
            Engine.NewGame();
            Assert.Equal("hoverBuildingCursorTexture", EngineHost.CursorTexture.name);
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Decline");
            Engine.Run("click UI/HUD/Wiki");
            Engine.Run("drag " + Wiki + "/Handle 300 -200");
            Assert.Equal(new Vector2(300, -200), Commands.Find(Wiki).GetComponent<RectTransform>().anchoredPosition);
            Engine.Run("drag " + Wiki + "/Handle 5000 5000");
            // A drag far past the edge is held at (960, 490), within the screen.
            Assert.Equal(new Vector2(960, 490), Commands.Find(Wiki).GetComponent<RectTransform>().anchoredPosition);
            Engine.Run("click " + Wiki + "/Handle/Close");
            // Closing takes frames; only then are no windows open and the state back in the
            // overworld.
            Engine.Run("frames 40");
            Assert.Empty(WindowManager.Instance.GetOpenWindows());
            Assert.Equal(GameState.OVERWORLD, StateManager.Instance().CurrentState);

            Engine.Run("hover UI/HUD/Gold");
            Engine.Run("frames 40");
            Assert.Equal("Gold", Engine.Find<TMP_Text>("Managers/TooltipManager/TextTooltip/Header").text);
            Assert.True(Commands.Find("Managers/TooltipManager/TextTooltip").activeSelf);
            Assert.Equal("defaultCursorTexture", EngineHost.CursorTexture.name);
            // Pointing at a grid cell moves the pointer off the HUD, and the tooltip hides.
            Engine.Run("point 98 81");
            Assert.False(Commands.Find("Managers/TooltipManager/TextTooltip").activeSelf);

            ToastManager.Instance.ShowToast(ToastType.INFO, "Hello", 2f);
            Assert.Contains("Hello", Texts("Managers/ToastManager"));
            // 200 frames outlast the 2-second toast, which is gone by then.
            Engine.Run("frames 200");
            Assert.DoesNotContain("Hello", Texts("Managers/ToastManager"));

            var answers = "";
            ConfirmationDialogManager.Instance.ShowSimpleConfirmationDialog("game_dialog_confirm_save_delete", () => answers += "yes", () => answers += "no");
            // Confirm runs the first callback and Decline the second; each dialog fires one answer
            // only.
            Engine.Run("click Confirmation Canvas/Dialog(Clone)/Confirm");
            ConfirmationDialogManager.Instance.ShowSimpleConfirmationDialog("game_dialog_confirm_save_delete", () => answers += "yes", () => answers += "no");
            Engine.Run("click Confirmation Canvas/Dialog(Clone)/Decline");
            Assert.Equal("yesno", answers);
        }

        [Fact]
        public void TheLoadingScreenShowsItsProgressAndCyclesItsTipsWhileANewGameLoads()
        {
            Engine.Start();
            Engine.Run("click LanguageSelector/Selector/English");
            Engine.Run("click MainMenu/Main/NewGame");
            Engine.Run("type MainMenu/NewGamePanel/PlayerName Bob");
            Engine.Run("click MainMenu/NewGamePanel/Start");
            var screen = LoadingScreenManager.Instance;
            // The tip and bar value are read just after Start; 16 frames later the tip has changed
            // and the bar moved on.
            var tip = screen.tipsText.text;
            var progress = screen.bar.value;
            Assert.True(screen.loadingScreen.activeSelf);
            Engine.Run("frames 16");
            Assert.NotEqual(tip, screen.tipsText.text);
            Assert.True(screen.bar.value > progress);
            Assert.Equal(1f, screen.alphaCanvas.alpha);
            // Forty more frames finish loading and the screen hides.
            Engine.Run("frames 40");
            Assert.False(screen.loadingScreen.activeSelf);
        }

        [Fact]
        public void TheLevelMusicStartsAfterLoadingCrossfadesAndFollowsTheTimeOfDay_ButtonsPlayTheirClickAtTheEffectsVolume()
        {
            Engine.NewGame();
            var music = SoundManager.Instance.musicSourceArray;
            Assert.Equal("PlainsDay", music[0].clip.name);
            Assert.True(music[0].isPlaying);
            Engine.Run("frames 120");
            // After the fade-in the day track plays at 0.25 on source 0, with source 1 silent.
            Assert.Equal(0.25f, music[0].volume, 3);
            Assert.Equal(0f, music[1].volume);

            Console("set_time 17");
            // From 17 o'clock, 3600 frames reach the evening: the evening track crossfades in on
            // source 1 and source 0 falls to silence.
            Engine.Run("frames 3600");
            Assert.Equal("PlainsEvening", music[1].clip.name);
            Assert.Equal(0.25f, music[1].volume, 3);
            Assert.Equal(0f, music[0].volume);

            Engine.Run("click UI/HUD/Hire");
            Assert.Equal("Click", SoundManager.Instance.EffectsSource.clip.name);
            Assert.True(SoundManager.Instance.EffectsSource.isPlaying);
            // A button click plays its sound on the effects source at the same 0.25 volume.
            Assert.Equal(0.25f, SoundManager.Instance.EffectsSource.volume, 3);
        }
    }
}
