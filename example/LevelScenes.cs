/*
 * Builds one level's scene objects from code. Level creates the world with the terrain Biome
 * returns, the shipment helper and ruin picked for the level, the day clock, music, light, entity
 * parents and the camera rig with its minimap camera. Each per-level choice is a chain of
 * conditionals on the Scenes value, with Plains and any other unnamed level falling through to the
 * last branch. GridTestScene runs Level for Plains first and then adds its managers and the
 * terrain debug object on top, so those find the world, helpers and rig already in the scene.
 */
using System.Collections.Generic;
using RensaTro;
using RensaTro.Audio;
using RensaTro.GridMap.Scripts;
using UnityEngine;
using UnityEngine.InputSystem;
using WorldGeneration.PostProcessing;

namespace Example
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// Scenes 5-8, a level each: the world with the level's terrain, the building position helpers, the day clock,
        /// the music, the light, the entity parents and the main camera.
        /// </summary>
        private static void Level(Scenes level)
        {
            var world = Ui.Object("World").AddComponent<World>();
            world.tag = "WorldGenerator";
            world.gameObject.AddComponent<GameManager>();
            // Sea height per level: Islands gets 7, Desert 4, and every other level 6.
            world.seaHeight = level == Scenes.Islands ? 7 : level == Scenes.Desert ? 4 : 6;
            world.prefabManager = world.gameObject.AddComponent<GPUInstancer.GPUInstancerPrefabManager>();
            world.crowdManager = Ui.Add<GPUInstancer.GPUInstancerPrefabManager>("Crowd", world.transform);
            // Biome parents its terrain object under the world and hands the world to the flora,
            // so it runs only after the world and its managers exist.
            world.biomeGenerator = Biome(level, world);

            var helpers = Ui.Object("BuildingPositionHelpers").transform;
            Ui.Add<BuildingStartingPositionHelper>("Start", helpers).tag = "BuildingPositionHelper";
            var shipment = Ui.Object("Shipment", helpers);
            shipment.tag = "ShipmentPositionHelper";
            // The cast on the last branch gives the conditional a common type, the shared base
            // class, so helper can hold any of the three and its building is set the same way for
            // each.
            var helper = level == Scenes.Desert ? shipment.AddComponent<BazaarBuildingPositionHelper>()
                : level == Scenes.SnowyPeaks ? shipment.AddComponent<GondolaBuildingPositionHelper>()
                : (ShipmentBuildingPositionHelper)shipment.AddComponent<HarborBuildingPositionHelper>();
            // This chain must pick the same level as the helper chain above: Desert gets the
            // bazaar ruin, SnowyPeaks the gondola ruin, and any other level the harbour ruin.
            var ruin = level == Scenes.Desert ? "BazaarAbandoned" : level == Scenes.SnowyPeaks ? "GondolaAbandoned" : "HarborAbandoned";
            helper.building = Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/" + ruin + ".asset");

            var dayNight = Ui.Add<DayNightManager>("DayNight");
            dayNight.gameObject.AddComponent<MoonModule>();
            dayNight.gameObject.AddComponent<SkyboxModule>();
            var playlist = Ui.Add<LevelPlaylist>("Playlist");
            playlist.clips = HudParts.Playlist(level);
            Ui.Object("Sun").AddComponent<Light>().gameObject.AddComponent<LightSourceManager>();

            var entities = Ui.Object("Entities");
            entities.tag = "EntityParents";
            foreach (var name in new[] { "Buildings", "Decors", "Roads", "Workers" })
                Ui.Object(name, entities.transform);

            var rig = Ui.Add<CameraController>("CameraRig");
            // The main camera is added before the minimap camera, which keeps the minimap camera
            // the scene's second camera for MiniMapController to find.
            var camera = Ui.Add<Camera>("Main Camera", rig.transform);
            camera.tag = "MainCamera";
            // The camera sits 40 units above and 37.25 behind the rig, pitched 45 degrees down
            // toward it.
            camera.transform.localPosition = new Vector3(0, 40, -37.25f);
            camera.transform.localRotation = Quaternion.Euler(45, 0, 0);
            rig.cam = camera;
            // A mask value of 1 holds only layer 0.
            rig.Set("floorLayerMask", (LayerMask)1).Set("targetFollow", null);
            HudParts.MiniMapCamera(rig);
        }

        /// <summary>
        /// Scene 9, the terrain test: the Plains level's objects and a TerraformDebug with the start buildings and the
        /// shipment ruins. It holds the game options it seeds and the controls and cursor its camera uses, for when it is opened first,
        /// without the menu's managers.
        /// </summary>
        private static void GridTestScene()
        {
            Level(Scenes.Plains);
            Ui.Add<GameOptionsManager>("GameOptionsManager");
            var input = Ui.Add<PlayerInput>("PlayerInput");
            // An empty action asset, as the main menu gives its own PlayerInput, so
            // ControlsManager receives an input object when this scene is opened first.
            input.actions = ScriptableObject.CreateInstance<InputActionAsset>();
            Ui.Add<ControlsManager>("ControlsManager").Set("player", input);
            Ui.Add<CursorManager>("CursorManager");
            var debug = Ui.Add<TerraformDebug>("TerraformDebug");
            debug.startingBuildings = new List<BuildingDefinition>
            {
                Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/RecreationArea.asset"),
                Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/ArchitectAtelierAbandoned.asset")
            };
            debug.harbour = Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/HarborAbandoned.asset");
            debug.bazaar = Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/BazaarAbandoned.asset");
            debug.gondola = Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/GondolaAbandoned.asset");
        }

        /// <summary>The level's terrain: its noise and the block layers from the water down, and its flora.</summary>
        private static BiomeGenerator Biome(Scenes level, World world)
        {
            var biome = Ui.Add<BiomeGenerator>("Biome", world.transform);
            var warping = biome.gameObject.AddComponent<DomainWarping>();
            biome.domainWarping = warping;
            biome.biomeNoiseSettings = ScriptableObject.CreateInstance<NoiseSettings>();
            // Zoom per level: SnowyPeaks 0.03, Desert 0.008, any other 0.015.
            biome.biomeNoiseSettings.noiseZoom = level == Scenes.SnowyPeaks ? 0.03f : level == Scenes.Desert ? 0.008f : 0.015f;
            // Shifts the noise by level so each level's terrain differs; a level whose value is 6
            // would sample from (6000, 3000).
            biome.biomeNoiseSettings.offset = new Vector2Int((int)level * 1000, (int)level * 500);
            var surfaceBlock = level == Scenes.Desert ? BlockType.Sand1 : level == Scenes.SnowyPeaks ? BlockType.Ice1
                : level == Scenes.Islands ? BlockType.IslandGrass1 : BlockType.Grass1;

            var water = biome.gameObject.AddComponent<WaterLayerHandler>();
            var surface = biome.gameObject.AddComponent<SurfaceLayerHandler>();
            surface.surfaceBlockTypes = new List<BlockType> { surfaceBlock };
            var underground = biome.gameObject.AddComponent<UndergroundLayerHandler>();
            underground.undergroundBlockType = BlockType.Dirt;
            var air = biome.gameObject.AddComponent<AirLayerHandler>();
            // The block layers form a chain from water through surface and underground to air,
            // which ends it with a null Next; startLayerHandler is the chain's head.
            water.Set("Next", surface);
            surface.Set("Next", underground);
            underground.Set("Next", air);
            air.Set("Next", null);
            biome.startLayerHandler = water;

            var flora = biome.gameObject.AddComponent<FloraLayerHandler>();
            // Flora stays out of the block chain: it has no Next and is reached through
            // additionalLayerHandlers, using the same domain warping component as the biome.
            flora.Set("Next", null);
            var forest = ScriptableObject.CreateInstance<NoiseSettings>();
            forest.noiseZoom = 0.05f;
            flora.Set("forestNoiseSettings", forest);
            flora.domainWarping = warping;
            flora.world = world;
            flora.forestPrefabs = new List<GameObject> { Ui.Asset<GameObject>("Prefabs/Flora/Tree") };
            flora.foliagePrefabs = new List<GameObject> { Ui.Asset<GameObject>("Prefabs/Flora/Bush") };
            // Foliage is allowed only on the level's surface block, the same one the surface layer
            // lays down.
            flora.validFoliageBLocks = new List<BlockType> { surfaceBlock };
            biome.additionalLayerHandlers = new List<BlockLayerHandler> { flora };
            return biome;
        }
    }
}
