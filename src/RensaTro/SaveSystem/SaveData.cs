/*
 * Holds one saved game as plain serializable fields that are filled from the game's systems.
 * Current is static, so JSON serialization leaves it out of the file. SerializationManager.Load
 * sets Current to the object it reads.
 */
using System;
using System.Collections.Generic;
using DefaultNamespace;
using Marriage;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using Tasks;
using UnityEngine;

namespace RensaTro.SaveSystem
{
    /// <summary>
    /// Everything a save file holds. Current is the game being played: SaveManager fills it before
    /// writing, and a loaded save replaces it.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        /// <summary>
        /// Starts as an empty SaveData, so code that reads Current before any save or load gets
        /// null lists, not a null object.
        /// </summary>
        public static SaveData Current { get; set; } = new SaveData();

        public PlayerProfile profile;
        public List<ResourceRequirement> globalInventory;
        /// <summary>
        /// Columns from TerraformHelper.OnSave with their height in y; handing them to OnLoad sets
        /// those heights again on a freshly generated world.
        /// </summary>
        public List<Vector3Int> terraformedPositions;
        public Vector3Int lastPosition;
        public List<GridBuilder.GridObjectPreset> gridObjects;
        public List<WorkerControllerPreset> workers;
        public List<Route> routes;
        public List<Route> pausedRoutes;
        public MilestoneSaveData milestones;
        public BuyOrderSaveData buyorders;
        public BuyHistorySaveData buyHistory;
        public DayNightSaveData dayNight;
        public List<TimeBasedTaskSaveData> timeBasedTasks;
        public ItemStatsSaveData itemStats;
        public UnlockablesSaveData unlockablesSaveData;
        public FactionSaveData factionSaveData;
        public string currentTutorialName;
        public int currentTick;
        public List<MaterialFoundrySaveData> materialFoundryData;
        public MarriageSaveData marriageSaveData;
        public FactionRequestSaveData factionRequestSaveData;
        public GridManagerSaveData gridManagerSaveData;
        /// <summary>
        /// A value tuple is written as fields Item1 to Item6 by position, so reordering its types
        /// changes how saved events read back.
        /// </summary>
        public (List<ResourceBase>, float, int, BuyHistoryType, string, string) currentEvent;
        public List<string> LoadedModNames;
        public CameraSaveData cameraSaveData;
    }
}
