/*
 * Drives scene transitions as coroutines on a singleton. On start it adds the loading screen
 * scene. LoadLevelAsync unloads every scene except the loading screen and LoadAgain, then loads
 * the level, GameScene and UIScene additively and waits for enabled mods. It then generates world
 * data and either restores each manager from a SaveData or places the starting buildings, gold and
 * workers. LoadSave checks the save's mod list first, or hands the save to the LoadAgain scene
 * when a game is already running. Returning to the main menu clears event subscribers, sound state
 * and most DontDestroyOnLoad objects before loading the menu scene alone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RensaTro.Audio;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Pathfinding;
using RensaTro.SaveSystem;
using RensaTro.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Utils;
using RensaTro.Buildings;
using ModTool;
using Pathfinding.CooperativePathfinding;
using WorldGeneration.PostProcessing;

namespace RensaTro
{
    //This class is used to handle Unitys SceneManagement
    //Helps to transition between scenes smoothly.  
    public class FISceneManager : MonoSingleton<FISceneManager>
    {
        /// <summary>
        /// Shown in a confirmation dialog at the end of LoadLevelAsync when a new game is started
        /// without save data.
        /// </summary>
        [Header("Extra")]
        public GameObject welcomePrefab;
        
        
        //adds these buildings after extra "initials" stuff is spawned in the game
        [SerializeField] public List<BuildingDefinition> startingBuildings;
        /// <summary>
        /// Added through GoldHelper.AddGold only when a new game is created on the server; a load
        /// from save data does not apply it.
        /// </summary>
        public int goldStartAmount = 15000;
        //Returning worker for the starting building (recreation area)
        public int workerStartAmount = 5;
        
        // Start is called before the first frame update
        void Start()
        {
            //Loads the loading screen scene async. 
            StartCoroutine(Init());
        }

        /// <summary>
        /// Adds the loading screen scene on top of the scenes already loaded and yields one frame
        /// at a time until the async load reports done.
        /// </summary>
        private IEnumerator Init()
        {
            AsyncOperation loadScreen = SceneManager.LoadSceneAsync(Scenes.LoadingScreen.ToString(), LoadSceneMode.Additive);

            while (!loadScreen.isDone)
            {
                yield return null;
            }
        }

        //Loads main menu...
        public void CallLoadMainMenu()
        {
            // Subscribers and sound state are reset before the coroutine starts, so handlers from
            // the finished game are not invoked while the menu loads.
            MonoSingleton<EventManager>.Instance.ResetEvents();
            MonoSingleton<SoundManager>.Instance.Reset();
            StartCoroutine(LoadMainMenu());
        }

        public IEnumerator LoadMainMenu()
        {
            // Runs first, before the loading screen is shown and the menu scene replaces
            // everything else; only the five names excluded in DestroyAllDontDestroyOnLoadObjects
            // survive.
            DestroyAllDontDestroyOnLoadObjects();

            MonoSingleton<LoadingScreenManager>.Instance.ShowLoadingScreen();

            // LoadLevelAsync and TickManager.StopTime can leave timeScale at 0, so it is reset
            // here and the menu does not start frozen.
            UnityEngine.Time.timeScale = 1.0f;

            // Single mode replaces every loaded scene with the menu; the coroutine resumes only
            // once that load has completed, then hides the loading screen.
            yield return SceneManager.LoadSceneAsync((int) Scenes.MainMenu, LoadSceneMode.Single);


            MonoSingleton<LoadingScreenManager>.Instance.HideLoadingScreen();
        }

        /// <summary>
        /// A null saveData starts a new game; otherwise each manager is restored from it. save
        /// requests an autosave at the end unless a load step failed. With isServer false, the
        /// level scene is not loaded and no starting buildings, gold or workers are created.
        /// </summary>
        public IEnumerator LoadLevelAsync(Scenes selectedScene, GameOptions options, SaveData saveData = null,
            bool save = false, bool isServer = true)
        {
            var stopwatch = Stopwatch.StartNew();
            bool hasFailed = false;
            MonoSingleton<GameOptionsManager>.Instance.LoadGameOptions(options);
            
            // This unload is started but not awaited; the loop below walks whatever scenes remain
            // loaded.
            if (SceneManager.GetActiveScene() == SceneManager.GetSceneByBuildIndex((int) Scenes.MainMenu))
            {
                //Unloads the current active scene...
                SceneManager.UnloadSceneAsync(Scenes.MainMenu.ToString());
            }

            // Unloading removes a scene from SceneManager's list and shifts the rest down, so the
            // index only advances past scenes that are kept. For example, with [LoadingScreen,
            // Level, Other]: index 0 is kept and actual becomes 1, Level at index 1 is unloaded,
            // and Other then moves to index 1 and is unloaded on the next pass.
            var actual = 0;

            //UnLoads all scenes...
            for (int s = SceneManager.sceneCount, i = 0; i < s; i++)
            {
                Scene scene = SceneManager.GetSceneAt(actual);
                if (scene.name != Scenes.LoadingScreen.ToString() && scene.name != Scenes.LoadAgain.ToString())
                {
                    AsyncOperation asyncUnLoadLevel =
                        SceneManager.UnloadSceneAsync(scene);
                    // Waiting for each unload to finish makes sure the next GetSceneAt call sees
                    // the shifted list.
                    yield return asyncUnLoadLevel;
                }
                else
                {
                    actual++;
                }
            }

            // Stays zero when a save is loaded; only the new-game branch sets it, and the camera
            // moves there at the end.
            var spawnPosition = Vector3Int.zero;
            
            if (isServer)
            {
                AsyncOperation asyncLoadLevel =
                    SceneManager.LoadSceneAsync(selectedScene.ToString(), LoadSceneMode.Additive);
                Debug.Log("Loading Scene: " + selectedScene + "...");
                MonoSingleton<LoadingScreenManager>.Instance
                    .SetProgressText(LocalisationSystem.GetLocalisedValue("loading_level"));
                while (!asyncLoadLevel.isDone)
                {
                    yield return null;
                    // First of three loading stages; the UpdateSceneProgress calls below report
                    // stages 1 and 2 of the same three.
                    MonoSingleton<LoadingScreenManager>.Instance.UpdateSceneProgress(0, 3, asyncLoadLevel.progress);
                }

                Debug.Log("Finished loading Scene: " + selectedScene);
                // Making the level the active scene means GameObjects created afterwards without
                // an explicit scene are placed in it.
                SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex((int) selectedScene));
            }

            // Loading the main menu through this method skips all world, grid and manager setup.
            if (selectedScene != Scenes.MainMenu)
            {
                // Copies the sea height and the chosen scene into static helper fields before the
                // world data is generated.
                WorldDataHelper.seaHeight = MonoSingleton<World>.Instance.seaHeight;
                WorldDataHelper.selectedScene = selectedScene;
                
                //loading screen 
                MonoSingleton<LoadingScreenManager>.Instance.ShowLoadingScreen();
                
                
                //loads game scene (required systems for the game like pathfinding, walker, grid building, etc...)
                Debug.Log("Loading Scene: GameScene...");
                AsyncOperation asyncLoadLevel =
                    SceneManager.LoadSceneAsync(Scenes.GameScene.ToString(), LoadSceneMode.Additive);
                while (!asyncLoadLevel.isDone)
                {
                    yield return null;
                    MonoSingleton<LoadingScreenManager>.Instance.UpdateSceneProgress(1, 3, asyncLoadLevel.progress);
                }

                Debug.Log("Finished loading Scene: GameScene");
                
                //have to wait for end of frame, because a gameobject only gets identified by Unity's framework when the scene is fully loaded.
                //if actual instead of this there are any null references in UI because of this wait. Hence have to wait till end of frame.
                yield return new WaitForEndOfFrame();
                //load mods here...
                MonoSingleton<FIModManager>.Instance.Load();

               
                // Polls each frame until every enabled mod reports LoadState.Loaded; disabled mods
                // are not waited for.
                while (ModManager.mods.Any(x => x.isEnabled && !x.loadState.Equals(LoadState.Loaded)))
                {
                    yield return null;
                }

                //loads some UI...but not all
                AsyncOperation asyncLoadUI =
                    SceneManager.LoadSceneAsync(Scenes.UIScene.ToString(), LoadSceneMode.Additive);
                Debug.Log("Loading Scene: UIScene...");
                while (!asyncLoadUI.isDone)
                {
                    yield return null;
                    MonoSingleton<LoadingScreenManager>.Instance.UpdateSceneProgress(2, 3, asyncLoadUI.progress);
                }
                
                Debug.Log("Finished loading Scene: UIScene");
                
                MonoSingleton<LoadingScreenManager>.Instance
                    .SetProgressText(LocalisationSystem.GetLocalisedValue("generating_world_data"));

                yield return new WaitForEndOfFrame();
                var world = MonoSingleton<World>.Instance;
                
                var worldGenerator = GameObject.FindGameObjectWithTag("WorldGenerator")?.GetComponentInChildren<GameManager>();
                // The GridBuilder is found by tag in the scenes loaded above.
                var gridBuilder = GameObject.FindGameObjectWithTag("GridBuilder").GetComponent<GridBuilder>();
                
                //clear these caches
                SharedSpacePathFinder.ClearCache();

                // Without a World instance, no world data is generated, and the grid falls back to
                // a fixed 50 by 50 area starting at the origin.
                if (world != null)
                {
                    //if the world needs to be generated based on a random seed.
                    if (options.Randomize)
                    {
                        // Derives the map offset from the seed's characters: x is the first
                        // character's code minus the rest, and z is their sum. For example, "AB"
                        // (65, 66) gives x = -1 and z = 131. An empty seed gives an offset of
                        // (0, 0).
                        var x = options.Seed.ToCharArray().Select(x => (int)x).DefaultIfEmpty().Aggregate((a, b) => a - b);
                        var z = options.Seed.ToCharArray().Select(x => (int)x).DefaultIfEmpty().Aggregate((a, b) => a + b);
                        world.mapSeedOffset = new Vector2Int(x, z); 
                    }

                    //generate the world
                    world.GenerateWorldData();

                    // Forwards the world's chunk counters to the loading screen once per frame
                    // until all world data is generated.
                    while (!world.IsWorldDataGenerated)
                    {
                        MonoSingleton<LoadingScreenManager>.Instance.UpdateWorldProgress(world.chunksLoaded, world.chunkDataCreatedCount,
                            world.chunksToCreate);
                        yield return new WaitForEndOfFrame();
                    }
                    
                    //while loading the world, initialize the grid dimensions...
                    var dimension = world.chunkSize * world.mapSizeInChunks;
                    // Centres the grid on the origin. For example, a chunk size of 16 and a map of
                    // 10 chunks give a dimension of 160, so the grid starts at (-80, -80) and
                    // spans 160 by 160. Integer division rounds an odd dimension such as 15 to a
                    // start of -7.
                    gridBuilder.Initialize(-dimension / 2, -dimension / 2, dimension, dimension, 1);
                    yield return new WaitForEndOfFrame();
                }

   
                else
                {
                    gridBuilder.Initialize(0f, 0f, 50f, 50f , 1);
                }

                //pause the time...
                UnityEngine.Time.timeScale = 0f;
                
                // Time stays frozen from the line above until LoadLevelAsync sets timeScale back
                // to 1 near its end. Terraform data is cleared before both branches, so only the
                // saved positions loaded below are present afterwards.
                TerraformHelper.OnClear();
                //If this is loading the game from a save...
                if (saveData != null)
                {
                    MonoSingleton<LoadingScreenManager>.Instance
                        .SetProgressText(LocalisationSystem.GetLocalisedValue("rendering_world"));
                    
                    // Saved terraformed positions are handed over before the world is generated
                    // around the saved last position.
                    TerraformHelper.OnLoad(saveData.terraformedPositions);
                    world.GenerateWorld(saveData.lastPosition);
                    while (!world.IsWorldCreated)
                    {
                        MonoSingleton<LoadingScreenManager>.Instance.UpdateWorldProgress(world.chunksLoaded, world.chunkDataCreatedCount,
                            world.chunksToCreate);
                        yield return new WaitForEndOfFrame();
                    }

                    //Create the loaded buildings on the grid
                    //Same concept as the generation of the world grid, except the actual buildings need to be spawned instead of requalified.
                    MonoSingleton<LoadingScreenManager>.Instance
                        .SetProgressText(LocalisationSystem.GetLocalisedValue("placing_buildings"));
                    // Managers are restored one after another in this order. If any call throws,
                    // the rest are skipped, hasFailed blocks the autosave, and the message is
                    // shown on the loading screen. The coroutine still runs to the end, so the
                    // camera and loading screen are set up.
                    try
                    {
                        //Load all the relevant data here.
                        MonoSingleton<GameOptionsManager>.Instance.LoadGameSettings();
                        MonoSingleton<TickManager>.Instance.OnLoad(saveData);
                        MonoSingleton<DayNightManager>.Instance.OnLoad(saveData);
                        MonoSingleton<TimeBasedTaskManager>.Instance.OnLoad(saveData);
                        gridBuilder.OnLoad(saveData);
                        MonoSingleton<GlobalResourceManager>.Instance.OnLoad(saveData);
                        MonoSingleton<WorkerManager>.Instance.OnLoad(saveData);
                        MonoSingleton<RouteManager>.Instance.OnLoad(saveData);
                        MonoSingleton<MilestoneManager>.Instance.OnLoad(saveData);
                        MonoSingleton<BuyOrderManager>.Instance.OnLoad(saveData);
                        BuyHistoryManager.Instance.OnLoad(saveData);
                        MonoSingleton<ItemStatsManager>.Instance.OnLoad(saveData);
                        MonoSingleton<UnlockablesManager>.Instance.OnLoad(saveData);
                        MonoSingleton<WorldEvent.WorldEventManager>.Instance.OnLoad(saveData);
                        MonoSingleton<FactionManager>.Instance.OnLoad(saveData);
                        MonoSingleton<TutorialManager>.Instance.OnLoad(saveData);
                        MonoSingleton<DefaultNamespace.MaterialResearchManager>.Instance.OnLoad(saveData);
                        MonoSingleton<Marriage.MarriageManager>.Instance.OnLoad(saveData);
                        MonoSingleton<FactionRequestManager>.Instance.OnLoad(saveData);
                        // Runs after both gridBuilder.OnLoad and WorkerManager.OnLoad have been
                        // called with the same save.
                        gridBuilder.AssignWorkers(saveData);

                        // Sets a WorkerManager flag so that worker assignment is tried again on
                        // the next tick.
                        MonoSingleton<WorkerManager>.Instance.TryToAssignWorkersNextTick = true;
                        GridManager.Instance.OnLoad(saveData);
                    }
                    catch (System.Exception e)
                    {
                        hasFailed = true;
                        MonoSingleton<LoadingScreenManager>.Instance.ShowError(e.Message);
                        Debug.LogWarning(e);
                    }
                }
                else
                {
                    //Initialize the connected positions in the world
                    ValidWorldPathFinder.InitializeConnectedPositions();
                    //Start trying to find a spot for the starting recreation area...
                    var buildingStartingPositionHelper = FindObjectOfType<BuildingStartingPositionHelper>();
                    // Throwing inside the coroutine ends it, so nothing after this point in the
                    // load runs.
                    if (buildingStartingPositionHelper == null)
                    {
                        throw new System.NullReferenceException("Building position helper wasn't found during world generation");
                    }
                    
                    buildingStartingPositionHelper.Initialize(default);

                  
                    
                    // The same helper is reused for every starting building by setting its
                    // building field before each search. Searches that return null are dropped.
                    // ToList runs all searches immediately, so SpawnPosition, read below, already
                    // reflects them.
                    var buildingPresets = startingBuildings.Select(building =>
                    {
                        buildingStartingPositionHelper.building = building;
                        return buildingStartingPositionHelper.TryAndLocatePosition();
                    }).Where(buildingPreset => buildingPreset != null).ToList();
                    
                    spawnPosition = buildingStartingPositionHelper.SpawnPosition; //For positioning the player
                
                    //Start trying to find a spot for the shipment area... player will still be at recreation area position
                    var shipmentBuildingPositionHelper = FindObjectOfType<ShipmentBuildingPositionHelper>();
                    if (shipmentBuildingPositionHelper == null)
                    {
                        throw new System.NullReferenceException("Shipment building position helper wasn't found during world generation");
                    }
                    
                    // The shipment search starts from the spawn position and receives the
                    // buildings already reserved for the starting set.
                    shipmentBuildingPositionHelper.Initialize(spawnPosition, buildingStartingPositionHelper.ReservedBuildings);
                    
                    var shipmentAreaBuildingPreset = shipmentBuildingPositionHelper.TryAndLocatePosition();

                    //Add in the shipment area position
                    if (shipmentAreaBuildingPreset != null)
                        buildingPresets.Add(shipmentAreaBuildingPreset);

                    //Update the player position to the recreation area
                    var rec = buildingStartingPositionHelper.ReservedBuildings.FirstOrDefault(x => x.isRecreationArea);
                    // Without a reserved recreation area, spawnPosition keeps the value taken from
                    // the starting position helper.
                    if (rec != null)
                    {
                        // Offsets the area's position by half its width and height with integer
                        // division. For example, a width of 5 and a height of 4 add 2 and 2.
                        spawnPosition = rec.position.AddXZ(rec.width / 2, rec.height / 2);
                    }

                    // Ends the connected-position data set up at the start of this branch, once
                    // all position searches are done.
                    ValidWorldPathFinder.CleanUp();
                 
                    MonoSingleton<LoadingScreenManager>.Instance
                        .SetProgressText(LocalisationSystem.GetLocalisedValue("rendering_world"));
                    // The world is rendered around the chosen spawn position, and the loop below
                    // waits until it is created.
                    world.GenerateWorld(spawnPosition);
                    while (!world.IsWorldCreated)
                    {
                        MonoSingleton<LoadingScreenManager>.Instance.UpdateWorldProgress(world.chunksLoaded, world.chunkDataCreatedCount,
                            world.chunksToCreate);
                        yield return new WaitForEndOfFrame();
                    }

                    //Create recreation area and build shipment area.
                    MonoSingleton<LoadingScreenManager>.Instance
                        .SetProgressText(LocalisationSystem.GetLocalisedValue("placing_buildings"));

                    if (isServer)
                    {
                        // The completion callback is empty, so nothing here depends on when the
                        // presets finish loading.
                        gridBuilder.Load(buildingPresets, (loaded) => { });
                    
                        //Initialize some starting resources for the player - like starting workers/gold etc...
                        GoldHelper.AddGold(goldStartAmount);
                        // Gold is added even when no recreation area preset exists; only the
                        // worker hiring depends on it.
                        var recreationArea = buildingPresets.Find(preset =>
                            preset.typeId == (EnumBase) BuildingType.RecreationArea);
                        if (recreationArea != null)
                        {
                            var buildingGridObject =
                                gridBuilder.grid.GetGridObjectBuilding(recreationArea.gridX, recreationArea.gridZ);
                            if (buildingGridObject?.Instance == null)
                            {
                                Debug.LogWarning("Recreation area grid object not found...");   
                            }
                            else
                            {
                                // Hires workerStartAmount workers at the area's position and
                                // reports each one's arrival to it, then asks WorkerManager to
                                // assign workers to buildings that need them.
                                var recreationAreaItem = buildingGridObject.Instance.GetComponent<RecreationArea>();
                                //Hire the workers
                                MonoSingleton<WorkerManager>.Instance.HireWorker(workerStartAmount, recreationAreaItem.transform.position).ForEach(x => recreationAreaItem.WorkerArrivesAtBuilding(x.GetComponent<WorkerController>()));
                                MonoSingleton<WorkerManager>.Instance.TryAndAssignWorkersToRequiredBuildings();
                            }
                        }
                    }
                    // Milestones are initialised here only for a new game; a loaded game restores
                    // them through MilestoneManager.OnLoad instead.
                    MonoSingleton<MilestoneManager>.Instance.Init();

                    // Load the settings after all other load is done so subscribe things can be done first before loading the values
                    MonoSingleton<GameOptionsManager>.Instance.LoadGameSettings();
                    
                    // The tutorial is enabled or disabled from the game option that
                    // LoadGameSettings has just applied.
                    MonoSingleton<TutorialManager>.Instance.CheckProgress();
                    MonoSingleton<TutorialManager>.Instance.SetEnabled(MonoSingleton<GameOptionsManager>.Instance.EnableTutorial);
                }

                StateManager.Instance().ChangeGameState(GameState.OVERWORLD);
            }

            // Removes the LoadAgain scene if it is loaded, such as after LoadSave reloads from
            // inside a running game.
            if (SceneManager.GetSceneByBuildIndex((int) Scenes.LoadAgain).IsValid())
            {
                SceneManager.UnloadSceneAsync(SceneManager.GetSceneByBuildIndex((int) Scenes.LoadAgain));
            }

            //save the initial save here.
            if (save && !hasFailed)
                MonoSingleton<SaveManager>.Instance.SaveGame(options, SaveType.AutoSave, "");

            // Records whether any save step threw, so GameOptionsManager can be asked about it
            // after loading.
            MonoSingleton<GameOptionsManager>.Instance.HasFailed = hasFailed;
            
            // The CameraController sits on a parent of the main camera, and the sound manager and
            // the 3D mouse both take it from here.
            var cameraController = Camera.main.GetComponentInParent<CameraController>();
            MonoSingleton<SoundManager>.Instance.cameraController = cameraController;
            MonoSingleton<Mouse3D>.Instance.SetCamera(cameraController.cam);
            MouseAccessor.Reload();
            
            UnityEngine.Time.timeScale = 1.0f;

            StateManager.Instance().ChangeGameState(GameState.OVERWORLD);

            UnityEngine.Time.timeScale = 1.0f;
            
            // A loaded game restores the saved camera state; a new game moves to the spawn
            // position and shows the welcome dialog.
            if (saveData != null)
            {
                cameraController.OnLoad(saveData);
            }
            else
            {
                cameraController.MoveToWorldPosition(spawnPosition);
                MonoSingleton<ConfirmationDialogManager>.Instance.ShowCustomConfirmationDialog(welcomePrefab, null, null, "welcome_dialog_close_button", "", true);
            }

            MonoSingleton<GlobalResourceManager>.Instance.ui.UpdateVisuals();
            
            MonoSingleton<LoadingScreenManager>.Instance.HideLoadingScreen();
            
            MonoSingleton<CursorManager>.Instance.Reset();
            stopwatch.Stop();
            System.TimeSpan ts = stopwatch.Elapsed;
            
            Debug.Log("Timespans for LoadLevelAsync:");
            // Milliseconds divided by 10 gives hundredths. For example, 1,234 ms elapsed prints as
            // 00:00:01.23.
            Debug.Log($"LoadLevelAsync: {ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}.{ts.Milliseconds / 10:00}");
        }

        /// <summary>
        /// confirmedLoad skips the mod check. The missing-mods dialog sets it when its confirm
        /// button calls this method again with the same save.
        /// </summary>
        public void LoadSave(SaveData saveData, bool confirmedLoad = false)
        {
            if (!confirmedLoad && saveData.LoadedModNames != null)
            {
                // Lists saved mod names that are not currently loaded. For example, saved {A, B}
                // with only A loaded gives [B], so the dialog lists B. A save with no mod name
                // list skips the check entirely.
                var missingMods = saveData.LoadedModNames.Except(MonoSingleton<FIModManager>.Instance.GetLoadedModNames()).ToList();
                confirmedLoad = !missingMods.Any();
                if (!confirmedLoad)
                {
                    Debug.LogWarning($"[Mod loader] Required mods are missing: {string.Join(", ", missingMods)}");
                    MonoSingleton<ConfirmationDialogManager>.Instance.ShowSimpleConfirmationDialog("game_dialog_missing_mods", () => LoadSave(saveData, true), null, "game_dialog_missing_mods_confirm",  "game_dialog_missing_mods_deny", true, new[] { "\n\r" + string.Join("\n", missingMods) });
                    return;
                }
                
            }
            
            // From the main menu, the level loads directly; inside a running game, the save is
            // stored in LoadHelper.lastSaveData and the LoadAgain scene is loaded instead.
            if (SceneManager.GetActiveScene() == SceneManager.GetSceneByBuildIndex((int)Scenes.MainMenu))
            {
                StartCoroutine(LoadLevelAsync(saveData.profile.gameOptions.Level, saveData.profile.gameOptions, saveData,
                    isServer: true));
            }
            else
            {
                LoadHelper.lastSaveData = saveData;
                StartCoroutine(LoadAgain());
            }
        }

        /// <summary>
        /// Resets sound, then loads LoadAgain in Single mode, which replaces every scene currently
        /// loaded.
        /// </summary>
        IEnumerator LoadAgain()
        {
            MonoSingleton<SoundManager>.Instance.Reset();
            yield return SceneManager.LoadSceneAsync((int) Scenes.LoadAgain, LoadSceneMode.Single);
        }


        public void DestroyAllDontDestroyOnLoadObjects()
        {
            // Unity has no direct handle to the DontDestroyOnLoad scene. Marking a temporary
            // object with DontDestroyOnLoad moves it there, and its scene property then gives that
            // scene.
            GameObject temp = new GameObject("Sacrificial Lamb");
            DontDestroyOnLoad(temp);

            //DontDestroyOnLoad objects live in this scene
            Scene dontDestroyOnLoadScene = temp.scene;

            //Get all GameObjects that live in DontDestroyOnLoad "scene"
            GameObject[] allGameObjects = dontDestroyOnLoadScene.GetRootGameObjects();
            foreach (var go in allGameObjects)
            {
                // Root objects with these five names survive. The temporary object has none of
                // these names, so it is destroyed along with the rest.
                if (go.name != "Dispatcher" && go.name != "~LeanTween" && go.name != "NetworkManager" &&
                    go.name != "SoundManager" && go.name != "Confirmation Canvas")
                {
                    {
                        Destroy(go);
                    }
                }
            }
        }
    }
}
