/*
 * Sets up a fixed-seed test world and marks where buildings would go with plain cubes instead of
 * real buildings. On start it sets the map to 8 chunks and runs a coroutine that generates world
 * data. The coroutine then asks a tagged position helper for a spot for each starting building,
 * and asks a second helper for a shipment building spot. After the world around the spawn position
 * is generated, it drops a cube sized to each building's footprint. The order matters because
 * later steps read the spawn position and reserved buildings produced by earlier ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RensaTro;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using static RensaTro.GridMap.Scripts.GridBuilder;
using UnityEngine;
using WorldGeneration.PostProcessing;
using BaseBuildingPositionHelper = WorldGeneration.PostProcessing.BaseBuildingPositionHelper;

public class TerraformDebug : MonoBehaviour
{
    [SerializeField]
    public List<BuildingDefinition> startingBuildings;

    [SerializeField]
    public BuildingDefinition harbour;

    [SerializeField]
    public BuildingDefinition bazaar;

    [SerializeField]
    public BuildingDefinition gondola;

    private World _world;

    private const string Seed = "BMG";

    private void Start()
    {
        _world = MonoSingleton<World>.Instance;
        // Set before any of the generation calls below.
        _world.mapSizeInChunks = 8;
        StartCoroutine(LoadLevel(Scenes.Plains));
    }

    private IEnumerator LoadLevel(Scenes selectedScene)
    {
        Debug.Log($"Setting game options with seed {Seed}...");
        var options = new GameOptions
        {
            Seed = Seed
        };

        GameOptionsManager.Instance.LoadGameOptions(options);

        Debug.Log("Starting initial world data generation...");
        Task dataTask = _world.GenerateWorldData();
        // Polls the generation task once per frame, so the main thread is not blocked while it
        // runs.
        yield return new WaitUntil(() => dataTask.IsCompleted);
        Debug.Log("Finished initial world data generation!");
        Pathfinding.CooperativePathfinding.ValidWorldPathFinder.InitializeConnectedPositions();

        Debug.Log("Starting building placement calculation...");
        BaseBuildingPositionHelper buildingStartingPositionHelper =
            GameObject.FindGameObjectWithTag("BuildingPositionHelper")?.GetComponentInChildren<BaseBuildingPositionHelper>();
        
        if (buildingStartingPositionHelper == null)
        {
            // Throwing here ends the coroutine, so nothing after this point runs.
            throw new System.NullReferenceException("Building position helper doesn't exist");
        }
        
        buildingStartingPositionHelper.Initialize(new Vector3Int());

        // The helper is shared, so each building is assigned to it and located one at a time.
        // ToList forces this to happen now, before SpawnPosition and ReservedBuildings are read.
        // Buildings that get no position are dropped.
        List<GridObjectPreset> buildingPresets = startingBuildings
            .Select(building =>
            {
                buildingStartingPositionHelper.building = building;
                return buildingStartingPositionHelper.TryAndLocatePosition();
            })
            .Where(buildingPreset => buildingPreset != null)
            .ToList();

        Vector3Int startPos = buildingStartingPositionHelper.SpawnPosition;

        var cameraController = Camera.main.GetComponentInParent<CameraController>();
        cameraController.MoveToWorldPosition(startPos);
        
        BaseBuildingPositionHelper buildingPlaceHelper =
            GameObject.FindGameObjectWithTag("ShipmentPositionHelper")?.GetComponentInChildren<BaseBuildingPositionHelper>();
        
        if (buildingPlaceHelper == null)
        {
            throw new System.NullReferenceException("Shipment building position helper doesn't exist");
        }
        
        // Starts the shipment search from the spawn position and passes in the buildings already
        // reserved by the first helper.
        buildingPlaceHelper.Initialize(startPos, buildingStartingPositionHelper.ReservedBuildings);
        GridObjectPreset shipmentPreset = buildingPlaceHelper.TryAndLocatePosition();
        if (shipmentPreset != null)
        {
            SpawnShipmentBuilding(shipmentPreset);        
        }
        
        Debug.Log("Finished building placement calculation!");
        
        Debug.Log("Starting initial world chunk rendering...");
        Task task = _world.GenerateWorld(startPos);
        yield return new WaitUntil(() => task.IsCompleted);
        // A finished task is not treated as a ready world; the loop also waits, frame by frame,
        // for IsWorldCreated.
        while (!_world.IsWorldCreated)
        {
            yield return null;
        }

        foreach (GridObjectPreset preset in buildingPresets)
        {
            SpawnCube(preset);
        }
        
        Debug.Log("Finished initial world chunk rendering!");
    }
    
    private void SpawnCube(GridObjectPreset preset)
    {
        // Height is taken from world data at the preset's grid corner. Types without a listed size
        // keep a 1 x 1 x 1 cube.
        int yPos = WorldDataHelper.GetHeightForGlobalPosition(_world, preset.gridX, preset.gridZ);
        Vector3 scale = Vector3.one;
        if (BuildingType.RecreationArea == preset.typeId)
        {
            scale = new Vector3(6, 1, 6);
        }
        else if (BuildingType.Marketplace == preset.typeId)
        {
            scale = new Vector3(4, 1, 4);
        }
        else if (BuildingType.Woodsaw == preset.typeId)
        {
            scale = new Vector3(6, 1, 4);
        }
        else if (BuildingType.ArchitectAtelier == preset.typeId)
        {
            scale = new Vector3(4, 1, 4);
        }

       GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Offsetting by half the scale puts the cube's corner at the grid position: a Marketplace
        // at (10, 20) is centred at (12, 22) and covers 4 x 4 cells. With height 1, the extra 0.1
        // puts its bottom 0.4 below the ground height and its top 0.6 above it.
        cube.transform.position = new Vector3(preset.gridX + scale.x / 2, yPos + 0.1f, preset.gridZ + scale.z / 2);
        cube.transform.localScale = scale;
    }        
    
    private void SpawnShipmentBuilding(GridObjectPreset preset)
    {
        int yPos = WorldDataHelper.GetHeightForGlobalPosition(_world, preset.gridX, preset.gridZ);
        Vector3 scale = Vector3.one;
        if (BuildingType.HarborAbandoned == preset.typeId)
        {
            scale = new Vector3(14, 2, 8);
        }
        else if (BuildingType.BazaarAbandoned == preset.typeId)
        {
            scale = new Vector3(6, 2, 6);
        }
        else if (BuildingType.GondolaAbandoned == preset.typeId)
        {
            scale = new Vector3(4, 2, 6);
        }

        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // With height 2 and offset 0.6, the cube spans from 0.4 below the ground height to 1.6
        // above it, the same sunk depth as the starting-building cubes.
        cube.transform.position = new Vector3(preset.gridX + scale.x / 2, yPos + 0.6f, preset.gridZ + scale.z / 2);
        cube.transform.localScale = scale;
    }    
}
