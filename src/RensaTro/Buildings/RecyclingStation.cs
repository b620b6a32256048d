/*
 * Takes items one unit at a time from the input buffer into a progress buffer and breaks each one
 * down into its metal parts. Each unit in progress has its own counter in _itemProgressTracker,
 * advanced only while fuel ticks remain. A finished unit is turned into one output unit per metal
 * leaf found in its component tree. The tracker is written into the base save data and restored on
 * load, so work in progress survives a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using RensaTro.Buildings.Windows;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using Newtonsoft.Json;
using BuildingType = RensaTro.Enums.BuildingType;

namespace RensaTro.Buildings
{
    /// <summary>
    /// One unit being recycled and its tick counter. The counter starts at -1 and the unit is done
    /// once it reaches the recipe's TicksToCompleteItem.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RecyclingStationItemProgress
    {
        [DataMember]
        public ResourceRequirement item;
        [DataMember]
        public int progress;

        /// <summary>
        /// Parameterless constructor for creating the object without arguments, as deserialization
        /// does.
        /// </summary>
        public RecyclingStationItemProgress()
        {
        }

        public RecyclingStationItemProgress(ResourceRequirement item, int progress)
        {
            this.item = item;
            this.progress = progress;
        }
    }
    
    /// <summary>
    /// Carries the recycling tracker inside BaseBuildingSaveData.
    /// </summary>
    [Serializable]
    public class RecyclingStationSaveData
    {
        public List<RecyclingStationItemProgress> ItemProgressTracker { get; set; }

        public RecyclingStationSaveData(List<RecyclingStationItemProgress> itemProgressTracker)
        {
            ItemProgressTracker = itemProgressTracker;
        }

        public RecyclingStationSaveData()
        {
            
        }
    }
    
    public class RecyclingStation : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.RecyclingStation;

        protected override ResourceManager InputBuffer { get; set; } = new(false, 1, 4);
        protected override ResourceManager ProgressBuffer { get; set; } = new(false, 1, 3);
        protected override ResourceManager HeatSourceBuffer { get; set; } = new(false, 20, 1);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);

        /// <summary>
        /// One entry per unit moved into ProgressBuffer; entries are removed only in
        /// FinishItemCreation.
        /// </summary>
        private List<RecyclingStationItemProgress> _itemProgressTracker = new();

        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {
                go?.GetComponent<RecyclingStationWindow>().Initialize(this);
            });
        }

        public override void SetRecipe(ResourceBase type)
        {
            base.SetRecipe(type);
            // Selected inputs are cleared after the base recipe change, so no earlier input
            // selection carries over.
            SelectedAcceptedInputs.Clear();
        }

        void InitializeRecyclingStationData()
        {
            // Only resolves the recipe and resource when one of them is still null; once both are
            // set they are kept for later starts.
            if(CurrentlyCraftingRecipe != null && CurrentlyCraftingResource != null) return;
            CurrentlyCraftingRecipe = SelectedRecipe.InternalPrivateRecipes.FirstOrDefault();
            CurrentlyCraftingResource = ResourceDefinitionManager.Instance.getResourceItemDefinition(SelectedRecipe.Resource);
        }

        protected override void StartItemCreation()
        {
            InitializeRecyclingStationData();
            itemInProgress = true;
            // tickCount is set before the fuel check, so it is reset even when nothing can be
            // processed.
            tickCount = CurrentlyCraftingRecipe.TicksToCompleteItem;
            if (tickCountRemainingForFuel <= 0) return;
            // Moves single units until the input is empty or the progress buffer is full, adding a
            // -1 entry for each. Example: if TicksToCompleteItem is 3, the call below raises a new
            // entry to 0, and three more progress calls bring it to 3, ready to finish.
            while (InputBuffer.HasItems() && ProgressBuffer.HasRoom())
            {
                var item = InputBuffer.GetAsList().FirstOrDefault();
                if (item == null) break;
                var itemToProcess = new ResourceRequirement(item.InnerResource, 1, item.IsMultipleOptional);
                InputBuffer.MoveItemTo(ProgressBuffer, itemToProcess);
                _itemProgressTracker.Add(new RecyclingStationItemProgress(itemToProcess, -1));
            }
            ProgressItemCreation();
        }

        protected override void ProgressItemCreation()
        {
            if (tickCountRemainingForFuel <= 0) return;
            // Every tracked entry gains one tick per call. The heat-source update runs at most
            // once per call, and not at all when the tracker is empty.
            var calledUpdateCurrentHeatSourceState = false;
            foreach (var itemProgress in _itemProgressTracker)
            {
                itemProgress.progress++; 
                if(!calledUpdateCurrentHeatSourceState)
                {
                    calledUpdateCurrentHeatSourceState = true;
                    UpdateCurrentHeatSourceState();
                }
            }
        }

        protected override void FinishItemCreation()
        {
            itemInProgress = false;
            tickCount = 0;
            List <RecyclingStationItemProgress> itemProgressesToRemove = new();
            // Finished entries are collected in a separate list and removed after the loop,
            // because the list cannot be changed while the Where query is enumerating it.
            foreach (var itemProgress in _itemProgressTracker.Where(
                         itemProgress => itemProgress.progress >= CurrentlyCraftingRecipe.TicksToCompleteItem))
            {
                itemProgressesToRemove.Add(itemProgress);
                // An entry whose unit cannot be removed from ProgressBuffer is still dropped but
                // yields no output.
                if (!ProgressBuffer.RemoveResource(itemProgress.item)) continue;
                Dictionary<long, int> materialScraps = new Dictionary<long, int>();
                ScrapResultsForItem(materialScraps, itemProgress.item.InnerResource);
                foreach (var materialScrapPair in materialScraps)
                {
                    // Adds one output unit per count for each metal id. A unit that does not fit
                    // is skipped and lost, and the remaining units are still tried.
                    for (var i = 0; i < materialScrapPair.Value; i++)
                    {
                        var requirement = new ResourceRequirement(ResourceBaseFromRecipe(CurrentlyCraftingRecipe, CurrentlyCraftingResource, new List<long>{materialScrapPair.Key}), 1, false);
                        if (!OutputBuffer.FitsInInventory(requirement)) continue;
                        OutputBuffer.AddResource(requirement);
                    }
                }
            }
            itemProgressesToRemove.ForEach(x => _itemProgressTracker.Remove(x));
        }

        /// <summary>
        /// Walks the component tree recursively. Each leaf (an item with no components) adds 1
        /// under its first material id, but only if that id is in MaterialItemType.Metals;
        /// non-metal leaves add nothing. Example: components of two leaves with the same metal id
        /// and one non-metal leaf give that id a count of 2.
        /// </summary>
        private void ScrapResultsForItem(IDictionary<long, int> materialScraps, ResourceBase item)
        {
            if(item == null) return;
            if (!item.Components.Any())
            {
                var validMaterialItemTypeId = item.MaterialItemTypeIds.FirstOrDefault();
                if(!MaterialItemType.Metals.Contains(validMaterialItemTypeId)) return;
                if (materialScraps.ContainsKey(validMaterialItemTypeId))
                {
                    materialScraps[validMaterialItemTypeId] += 1;
                }
                else
                {
                    materialScraps.Add(validMaterialItemTypeId, 1);
                }
                return;
            }

            foreach (var resourceBase in item.Components)
            {
                ScrapResultsForItem(materialScraps, resourceBase);
            }
        }

        /// <summary>
        /// Stores the tracker alongside the base data so in-progress units and their counters are
        /// saved.
        /// </summary>
        public override BaseBuildingSaveData OnSave()
        {
            var baseSaveData = base.OnSave();
            baseSaveData.RecyclingStationSaveData = new RecyclingStationSaveData(_itemProgressTracker);
            return baseSaveData;
        }
        public override void OnLoad(BaseBuildingSaveData saveData)
        {
            // A null save skips the base load too. Missing recycling data keeps the current
            // tracker, and a null list becomes an empty one.
            if (saveData == null) return;
            base.OnLoad(saveData);
            if (saveData.RecyclingStationSaveData == null) return;
            _itemProgressTracker = saveData.RecyclingStationSaveData.ItemProgressTracker ?? new List<RecyclingStationItemProgress>();
        }
    }
}
