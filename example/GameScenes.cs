/*
 * Holds two scene builders of the partial SceneBuilders class. GameScene creates the grid builder,
 * grid manager and 3D mouse at scene root, then the gameplay managers under one "GameManagers"
 * object, filling a few of their members by name. UIScene builds a canvas with the window layer,
 * the HUD, the clock and the paused indicator, then fills UIManager's fields. It hands the canvas,
 * side bar, HUD and UIManager to BuildMenuParts, ProductionParts, PauseMenuParts and HudParts. The
 * order matters: the side bar and UIManager's fields must exist before the helpers that take them
 * are called.
 */
using Economy;
using Pathfinding;
using Pathfinding.CooperativePathfinding;
using RensaTro;
using RensaTro.GridMap.Scripts;
using RensaTro.Pathfinding;
using RensaTro.UI.Tooltip;
using RensaTro.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilders
    {
        /// <summary>Scene 3: the grid and the gameplay managers.</summary>
        private static void GameScene()
        {
            var gridBuilder = Ui.Add<GridBuilder>("GridBuilder");
            gridBuilder.tag = "GridBuilder";
            // GridManager receives the builder created just above, so the builder has to be made
            // first.
            Ui.Add<GridManager>("GridManager").Set("_gridBuilder", gridBuilder);
            var mouse = Ui.Add<Mouse3D>("Mouse");
            mouse.tag = "Mouse";
            // A layer mask is a bit field; 1 has only bit 0 set, so the mouse includes layer 0
            // alone.
            mouse.Set("mouseColliderLayerMask", (LayerMask)1);

            // Every manager below is a child of this one object.
            var managers = Ui.Object("GameManagers").transform;
            Ui.Add<TickManager>("TickManager", managers);
            Ui.Add<WorkerManager>("WorkerManager", managers);
            Ui.Add<RouteManager>("RouteManager", managers);
            Ui.Add<TimeBasedTaskManager>("TimeBasedTaskManager", managers);
            Ui.Add<GlobalResourceManager>("GlobalResourceManager", managers).Set("ui", null);
            // These member names are strings, so they must match EconomyService exactly as
            // written. The values go in as given: for example, desertModifer 1.3, easyBuyModifier
            // 0.8 and hardSellModifer 0.8.
            Ui.Add<EconomyService>("EconomyService", managers)
                .Set("snowyPëaksModifier", 1.2f).Set("islandsModifier", 1.1f).Set("desertModifer", 1.3f)
                .Set("easyBuyModifier", 0.8f).Set("hardBuyModifer", 1.25f)
                .Set("easySellModifier", 1.2f).Set("hardSellModifer", 0.8f);
            Ui.Add<ResourceDefinitionManager>("ResourceDefinitionManager", managers);
            Ui.Add<IdTranslator>("IdTranslator", managers);
            Ui.Add<UnlockablesManager>("UnlockablesManager", managers);
            Ui.Add<MilestoneManager>("MilestoneManager", managers);
            Ui.Add<ItemStatsManager>("ItemStatsManager", managers);
            Ui.Add<BuyOrderManager>("BuyOrderManager", managers);
            Ui.Add<BuyHistoryManager>("BuyHistoryManager", managers);
            Ui.Add<FactionManager>("FactionManager", managers);
            Ui.Add<FactionRequestManager>("FactionRequestManager", managers);
            // Sets currentCandidate to null explicitly, and GlobalResourceManager's ui above is
            // set the same way.
            Ui.Add<Marriage.MarriageManager>("MarriageManager", managers).Set("currentCandidate", null);
            // The definition is loaded by asset path; the path must match the asset's location
            // under assets/.
            Ui.Add<DefaultNamespace.MaterialResearchManager>("MaterialResearchManager", managers)
                .Set("unknownResearchDefinition", Ui.Asset<DefaultNamespace.MaterialResearchDefinition>("Assets/Adressables/Research/Material/Unknown.asset"));
            Ui.Add<WorldEvent.WorldEventManager>("WorldEventManager", managers);
            Ui.Add<RecreationAreaManager>("RecreationAreaManager", managers);
            Ui.Add<WorkerDistributor>("WorkerDistributor", managers);
            Ui.Add<TrafficManager>("TrafficManager", managers);
            Ui.Add<GridCache>("GridCache", managers);
            Ui.Add<SpaceMap>("SpaceMap", managers);
            Ui.Add<SpaceTimeMap>("SpaceTimeMap", managers);
            Ui.Add<RensaTro.dto.SpaceTimePathFinder>("SpaceTimePathFinder", managers);
            Ui.Add<UnitController>("UnitController", managers);
            Ui.Add<AutoSaveManager>("AutoSaveManager", managers);
        }

        /// <summary>Scene 4: the HUD (gold, workers, clock, speed, pause) and the UI managers.</summary>
        private static void UIScene()
        {
            var canvas = Ui.Add<Canvas>("UI");
            var windows = Ui.Add<RectTransform>("Windows", canvas.transform);
            // WindowManager sits at scene root but is given the canvas's Windows rect as its
            // parent member.
            Ui.Add<WindowManager>("WindowManager").Set("parent", windows);

            var hud = Ui.Add<GlobalResourcesUIController>("HUD", canvas.transform);
            var gold = Ui.Add<GoldUISlot>("Gold", hud.transform);
            // Gold and Workers are built the same way: a slot with a tooltip trigger and an empty
            // Amount text.
            gold.gameObject.AddComponent<TextTooltipTrigger>();
            gold.amount = Ui.Text("Amount", gold.transform, "");
            var workers = Ui.Add<WorkersUISlot>("Workers", hud.transform);
            workers.gameObject.AddComponent<TextTooltipTrigger>();
            workers.amount = Ui.Text("Amount", workers.transform, "");
            var speed = Ui.Add<GUIClickController>("Speed", hud.transform);
            var pause = Ui.Add<Button>("Pause", hud.transform);
            // pauseImage is an Image added to the Pause button's own object. Hire is made with
            // Ui.Button and a key, while the other buttons are bare Button components.
            hud.Set("speedButton", speed)
                .Set("speedText", Ui.Text("Label", speed.transform, "x1"))
                .Set("pauseButton", pause)
                .Set("pauseImage", pause.gameObject.AddComponent<Image>())
                .Set("hireButton", Ui.Button("Hire", hud.transform, "btn_hire"))
                .Set("toggleGridButton", Ui.Add<Button>("Grid", hud.transform))
                .Set("destroyRoadButton", Ui.Add<Button>("DestroyRoad", hud.transform))
                .Set("openWikiButton", Ui.Add<Button>("Wiki", hud.transform))
                .Set("deleteRoadDefinition", Ui.Asset<RoadDefinition>("Assets/Adressables/Roads/DeleteRoad.asset"));
            var clock = Ui.Add<ClockUIManager>("Clock", canvas.transform);
            clock.Set("clockText", Ui.Text("Time", clock.transform, ""));
            var paused = Ui.Add<PausedGameVisualizer>("Paused", canvas.transform);
            paused.indicator = Ui.Text("Indicator", paused.transform, "II").gameObject;
            // The "II" indicator starts hidden and is left to PausedGameVisualizer.
            paused.indicator.SetActive(false);

            var ui = Ui.Add<UIManager>("UIManager");
            ui.sideBar = Ui.Add<RectTransform>("SideBar", canvas.transform).gameObject;
            // The side bar must already exist here, because the build menu is nested under it.
            BuildMenuParts.Build(canvas, ui.sideBar.transform);
            ui.globalResources = hud.gameObject;
            ui.minimap = Ui.Add<RectTransform>("MiniMap", canvas.transform).gameObject;
            ui.SaveVisualizer = Ui.Text("Saving", canvas.transform, "...").gameObject;
            ui.SaveVisualizer.SetActive(false);
            // The game-over panel starts inactive with its two buttons inside.
            ui.gameOverPanel = Ui.Object("GameOver", canvas.transform, false);
            ui.mainMenuButton = Ui.Button("MainMenu", ui.gameOverPanel.transform, "btn_main_menu");
            ui.lastSaveButton = Ui.Button("LastSave", ui.gameOverPanel.transform, "btn_load_last_save");
            // Called after sideBar, globalResources, minimap, SaveVisualizer and the game-over
            // fields are set, so ProductionParts sees them all.
            ProductionParts.Build(ui);

            var tutorial = Ui.Add<TutorialManager>("Tutorial", canvas.transform);
            ui.tutorial = tutorial.gameObject;
            var window = Ui.Object("Window", tutorial.transform);
            var popout = Ui.Object("Popout", tutorial.transform);
            // The first tutorial is a fixed asset; toggleImage is an Image added to the Toggle
            // button in the popout.
            tutorial.Set("_currentTutorial", Ui.Asset<MilestoneDefinition>("Assets/Adressables/Tutorial/Demo/Tutorial01.asset"))
                .Set("window", window)
                .Set("popout", popout)
                .Set("title", Ui.Text("Title", window.transform, ""))
                .Set("description", Ui.Text("Description", window.transform, ""))
                .Set("goToBuilding", Ui.Add<Button>("GoTo", window.transform))
                .Set("icon", Ui.Add<Image>("Icon", window.transform))
                .Set("toggleImage", Ui.Add<Button>("Toggle", popout.transform).gameObject.AddComponent<Image>());
            PauseMenuParts.Build(canvas.transform);
            // HudParts gets the same HUD controller and UIManager that were filled above.
            HudParts.Build(canvas.transform, hud, ui);
        }
    }
}
