/*
 * Runs a grid-placed production building on the game tick. Once RegisterBuilding subscribes
 * OnTick, each tick first updates audio and then lets an optional mod BuildingDefinition take
 * over. Otherwise the tick refreshes the floating status icon, generates weighted random items,
 * tops up fuel, and moves a recipe through four ResourceManager buffers: input, progress, output
 * and heat source. Crafting starts when inputs, workers and output room allow it, counts ticks,
 * burns fuel on each progress tick and finishes into the output buffer. Worker arrive and depart
 * calls keep arrivedWorkers and PromisedWorkers in step, and the chosen recipe decides what each
 * input slot accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Audio;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using ModCore;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace RensaTro.Buildings
{
    [RequireComponent(typeof(AudioSource))]
    public abstract class BaseBuilding : MonoBehaviour
    {
        /// <summary>
        /// Identity passed to every mod hook and stats call; RegisterBuilding and OnLoad overwrite
        /// this freshly generated value.
        /// </summary>
        public Guid _id = Guid.NewGuid();

        /// <summary>
        /// Clips chosen by HandleAudio for a building lacking workers, waiting, and crafting
        /// respectively.
        /// </summary>
        [field: Header("Audio")]
        [field: SerializeField]
        public AudioClip StoppedAudio { get; set; }
        [field: SerializeField]
        public AudioClip IdleAudio { get; set; }
        [field: SerializeField]
        public AudioClip ActiveAudio { get; set; }

        /// <summary>
        /// Looked up in Awake, but PlayAudio also fetches it lazily because Awake returns before
        /// the lookup when there are no accepted inputs.
        /// </summary>
        private AudioSource audioSource { get; set; }

        [Space]
        [Header("Workers")]
        public int workersRequired;
        [HideInInspector]
        public List<WorkerController> arrivedWorkers = new();
        /// <summary>
        /// Stand points for arrived workers; UpdateVisualPositionOfWorkers calls Last on this list,
        /// so it relies on at least one entry.
        /// </summary>
        public List<Transform> workerLocations;

        [Space]
        [Header("Visuals")]
        public List<Animator> DontAnimateIfNotEnoughWorkers = new();
        public List<GameObject> DontShowIfNotEnoughWorkers = new();
        /// <summary>
        /// Animators whose ProcessingItem bool turns on during a progress tick and off when a start
        /// or a fuel move fails.
        /// </summary>
        public List<Animator> DontAnimateIfNotProcessingItem = new();
        public List<GameObject> DontShowIfNotProcessingItem = new();

        /// <summary>
        /// Hidden in Awake and handed to DayNightManager on registration.
        /// </summary>
        public List<GameObject> NightLights = new();

        protected BaseBuilding()
        {
        }

        private static readonly int IsWalking = Animator.StringToHash("IsWalking");

        /// <summary>
        /// Name of the clip last started; IsValidAudio compares against it so the clip already
        /// playing is not restarted every tick.
        /// </summary>
        private string _lastClip = "";

        /// <summary>
        /// Ticks to wait between generated items; FrequencyAccessor applies the mod override and
        /// ProcessItemGeneration holds the exact cadence.
        /// </summary>
        public int Frequency = 5;
        /// <summary>
        /// Optional recipe ingredients the player made mandatory, mapped to how many of each to
        /// consume; StartItemCreation adds the matching optionals to the requirement list.
        /// </summary>
        public Dictionary<ResourceBase, int> RequiredOptionalResources = new();

        /// <summary>
        /// Fuel specific types that SetSelectedInputs leaves out of its ordered groups, so they do
        /// not claim ordinary input slots.
        /// </summary>
        private readonly List<long> _fuelTypes = new() { (long)SpecificItemType.Coal, (long)SpecificItemType.Charcoal, (long)SpecificItemType.Coke };

        /// <summary>
        /// Picks a clip from worker and crafting state, in priority order: stopped, idle, active,
        /// no-recipe idle, then decor idle. IsValidAudio rejects the clip already playing, so a
        /// branch whose clip is current falls through to the later branches instead of returning.
        /// For example, with too few workers and StoppedAudio already set, the method continues,
        /// skips idle and active because the counts differ, and may reach the no-recipe branch.
        /// </summary>
        protected void HandleAudio()
        {
            // Nothing plays until RegisterBuilding has run.
            if (!buildingRegistered)
                return;

            // Stopped
            if (arrivedWorkers.Count < workersRequiredAccessor && IsValidAudio(StoppedAudio))
            {
                PlayAudio(StoppedAudio);
                return;
            }

            // Idle
            if (arrivedWorkers.Count == workersRequiredAccessor)
            {
                // Idle covers a staffed building that is not crafting, and also generator
                // buildings while they craft.
                if ((!itemInProgress || GeneratesItems) && IsValidAudio(IdleAudio))
                {
                    PlayAudio(IdleAudio);
                    return;
                }
            }

            // Active
            if (arrivedWorkers.Count == workersRequiredAccessor && itemInProgress && IsValidAudio(ActiveAudio))
            {
                PlayAudio(ActiveAudio);
                return;
            }

            // Buildings with no available recipes that do not generate items fall back to the idle
            // sound whatever their worker count.
            if (!AvailableRecipes.Any() && IsValidAudio(IdleAudio) && !GeneratesItems)
            {
                PlayAudio(IdleAudio);
                return;
            }

            if (this is DecorBuilding)
            {
                if (IsValidAudio(IdleAudio))
                    PlayAudio(IdleAudio);
            }
        }

        /// <summary>
        /// Reapplies the station volume on every play, so a volume change made before this clip
        /// still takes effect, then records the name for IsValidAudio.
        /// </summary>
        private void PlayAudio(AudioClip clip)
        {
            audioSource ??= GetComponent<AudioSource>();

            audioSource.volume = SoundManager.Instance.GetStationVolume();
            _lastClip = clip.name;
            audioSource.clip = clip;
            audioSource.Play();
        }

        private bool IsValidAudio(AudioClip clip)
        {
            // False for a missing clip (Unity's object null check) or for a clip with the same
            // name as the last one played.
            return clip && _lastClip != clip.name;
        }

        /// <summary>
        /// Subscribed in Awake to the station SFX event and uses the audioSource found there.
        /// </summary>
        private void OnStationSFXVolumeChanged(object sender, EventArgs e)
        {
            audioSource.volume = SoundManager.Instance.GetStationVolume();
        }

        [field: Header("Heatsource")]
        [field: SerializeField]
        public bool HeatSourceSupport { get; set; }
        /// <summary>
        /// The mod option wins when the definition and its options exist; otherwise the serialized
        /// flag applies.
        /// </summary>
        protected bool HasHeatSourceSupport => BuildingDefinition?.ModOptions?.HeatSourceSupport ?? HeatSourceSupport;

        /// <summary>
        /// Restarts the fuel countdown from the first heat-source stack's ProvidesHeatForTicks, but
        /// only when the current burn is spent (remaining at or below zero), so a running burn is
        /// never reset. Example: remaining 0 with a fuel giving 8 ticks sets both max and remaining
        /// to 8.
        /// </summary>
        internal void CurrentHeatSourceChanged()
        {
            if (!HeatSourceBuffer.HasItems() || tickCountRemainingForFuel > 0)
                return;

            var fuelInBuffer = HeatSourceBuffer.GetAsList().FirstOrDefault();
            if (fuelInBuffer == null)
                return;

            var maxHeat = GetHeatSourceMax(fuelInBuffer.InnerResource);
            tickCountMaxForFuel = maxHeat;
            tickCountRemainingForFuel = maxHeat;
        }

        /// <summary>
        /// Burns fuel for one crafting tick. When the countdown reaches zero it removes one unit of
        /// the first heat-source stack. It then restarts the countdown from the next buffered unit,
        /// or pulls new fuel from the input buffer if none is left. Example: remaining 1 drops to
        /// 0, one unit is removed, and with another unit still buffered the counter resets to that
        /// unit's heat ticks.
        /// </summary>
        internal void UpdateCurrentHeatSourceState()
        {
            if (!HasHeatSourceSupport)
                return;

            // Decremented before the check, so a value of 1 spends the last tick; with no fuel to
            // replace it the value keeps falling below zero.
            tickCountRemainingForFuel--;

            if (tickCountRemainingForFuel > 0)
                return;

            var tickCountRemainingForFuelSource = HeatSourceBuffer.GetAsList().FirstOrDefault();
            if (tickCountRemainingForFuelSource == null)
                return;
            var resourceRequirement = new ResourceRequirement(tickCountRemainingForFuelSource.InnerResource, 1, tickCountRemainingForFuelSource.IsMultipleOptional);
            // Consumes exactly one unit of the spent fuel.
            HeatSourceBuffer.RemoveResource(resourceRequirement);

            if (HeatSourceBuffer.HasItems())
                CurrentHeatSourceChanged();
            else
                MoveHeatsource();
        }

        // Grab fuel from input inventory
        private void MoveHeatsource()
        {
            // Mod hook pattern used throughout this class: Before runs first, On returning true
            // replaces the built-in step, and After runs on both paths.
            BuildingDefinition?.BeforeOnMoveHeatsource(_id);
            if (BuildingDefinition?.OnMoveHeatsource(_id) ?? false)
            {
                BuildingDefinition?.AfterOnMoveHeatsource(_id);
                return;
            }

            // Prefers input fuel of the same specific type as fuel already buffered; see
            // GetHeatSource.
            var firstItemWithFuel = GetHeatSource(GetInputBuffer());

            if (firstItemWithFuel != null)
            {
                // Moves a single unit into the heat buffer and immediately arms the countdown from
                // it.
                GetInputBuffer().MoveItemTo(HeatSourceBuffer, new ResourceRequirement(firstItemWithFuel, 1, false), false, true);
                CurrentHeatSourceChanged();
            }
            else
            {
                // No fuel was found in the input, so the processing animations stop.
                DontAnimateIfNotProcessingItem.ForEach(x => x.SetBool("ProcessingItem", false));
            }

            BuildingDefinition?.AfterOnMoveHeatsource(_id);
        }

        /// <summary>
        /// Returns the resource to burn next from the given manager, or null. With fuel already
        /// buffered it only matches stacks whose specific type equals a buffered fuel, which keeps
        /// one fuel type. With an empty heat buffer it takes the first stack flagged
        /// IsPossibleHeatSource.
        /// </summary>
        protected ResourceBase GetHeatSource(ResourceManager resourceManager)
        {
            if (HeatSourceBuffer.HasItems())
                return resourceManager.GetAsList().FirstOrDefault(r => HeatSourceBuffer.GetAsList().Any(x => x.IsSpecificItemType(r.SpecificItemTypeId)))?.InnerResource;
            return resourceManager.GetAsList().FirstOrDefault(r => r.InnerResource.IsPossibleHeatSource)?.InnerResource;
        }

        /// <summary>
        /// Heat ticks one unit provides; zero when no fuel was found.
        /// </summary>
        protected int GetHeatSourceMax(ResourceBase type)
        {
            if (type != null)
                return type.ProvidesHeatForTicks;
            return 0;
        }

        /// <summary>
        /// Runs every tick before crafting and tops up the heat buffer from input whenever it has
        /// room, whether or not fuel is burning.
        /// </summary>
        private void HandleHeatSource()
        {
            if (!HasHeatSourceSupport || !HeatSourceBuffer.HasRoom()) return;
            MoveHeatsource();
        }

        /// <summary>
        /// Passes the state to the floor's ShowOnHover override, looking the component up on each
        /// call; does nothing without a floor.
        /// </summary>
        public void SetSelectionMarker(bool state = false)
        {
            if (Floor == null)
                return;
            var so = Floor.GetComponent<ShowOnHover>();
            if (so)
            {
                so.SetManualOverride(state);
            }
        }

        public void ClearSelectionMarker()
        {
            if (Floor == null)
                return;
            // Cached lookup, unlike SetSelectionMarker, which fetches the component every time.
            _showOnHover ??= Floor.GetComponent<ShowOnHover>();
            if (_showOnHover)
            {
                _showOnHover.ClearManualOverride();
            }
        }

        [HideInInspector]
        public int currentFrequencyProgress;

        /// <summary>
        /// Created on the first finished item and reused afterwards.
        /// </summary>
        protected GameObject CachedFloatingPopup;

        /// <summary>
        /// Status icon created lazily by InitializeBuildingStatusImage; Update turns it to face the
        /// camera.
        /// </summary>
        protected GameObject BuildingStatusImageGo;
        protected Image BuildingStatusImage;

        /// <summary>
        /// Sprites loaded the first time a status check needs them, then reused.
        /// </summary>
        protected Sprite WorkerMissingSprite;
        protected Sprite HeatSourceRequiredSprite;
        protected Sprite InventoryFullSprite;


        /// <summary>
        /// One crafting step per tick. A tick either starts a craft or, if nothing started, tries
        /// to progress one. Finishing is attempted when no progress happened, or when the recipe
        /// needs more ticks than TicksPerSecond. Example: at 4 ticks per second, a 10-tick recipe
        /// is checked right after the progress that reaches 10. A 2-tick recipe is checked on the
        /// following tick instead.
        /// </summary>
        private void HandleItemCreation()
        {
            // Gives a fresh count to the start check, which requires tickCount to be zero.
            if (!itemInProgress)
                tickCount = 0;

            var createdItem = false;

            if (!AttemptStartItemCreation())
                createdItem = AttemptProgressItemCreation();

            // CurrentlyCraftingRecipe is read only after progress happened, which means it is set.
            if (!createdItem || TickManager.Instance.TicksPerSecond < CurrentlyCraftingRecipe.TicksToCompleteItem)
                AttemptFinishItemCreation();
        }

        /// <summary>
        /// Starts only when nothing is in progress, the counter is zero, some recipe output fits,
        /// and enough workers have arrived.
        /// </summary>
        private bool AttemptStartItemCreation()
        {
            if (itemInProgress == false && tickCount == 0 && FitsAnyRecipeInOutput() && arrivedWorkers.Count >= workersRequiredAccessor)
            {
                StartItemCreation();
                return true;
            }

            return false;
        }

        /*
         * Begins process of starting creation IF all requirements are available
         * from the InputBuffer.
         */
        protected virtual void StartItemCreation()
        {
            BuildingDefinition?.BeforeOnStartItemCreation(_id);
            if (BuildingDefinition?.OnStartItemCreation(_id) ?? false)
            {
                BuildingDefinition?.AfterOnStartItemCreation(_id);
                return;
            }

            // Tries each recipe variant for this building type in turn and commits to the first
            // whose inputs can be moved into the progress buffer.
            var recipes = SelectedRecipe.InternalPrivateRecipes.Where(r => r.BuildingTypeId == BuildingTypeId);
            foreach (var recipe in recipes)
            {
                if (!FitsRecipeInOutput(recipe)) continue;

                // A new list, so the additions below do not change the recipe's own requirement
                // list.
                var requiredResources = new List<ResourceRequirement>(recipe.InternalRequirements);
                // Adds the optional ingredients the player marked as required, matched on
                // ItemTypeId and SpecificItemTypeId.
                requiredResources.AddRange(recipe.InternalOptionals.FindAll(opt => RequiredOptionalResources.Keys.Any(
                    reqOpt => reqOpt.ItemTypeId == opt.InnerResource?.ItemTypeId && reqOpt.SpecificItemTypeId == opt.InnerResource?.SpecificItemTypeId)));

                var fixedRequiredResources = new List<ResourceRequirement>();
                // Multiple-optional entries are taken out and replaced by DuplicateForMaterials
                // copies whose counts are set to the player's chosen amount. An amount at or below
                // zero drops the entry. Example: a chosen count of 3 that expands to two material
                // variants adds two requirements of 3 each.
                var multiOptionalRequiredResources = requiredResources.Where(r => r.IsMultipleOptional).ToList();
                requiredResources = requiredResources.Except(multiOptionalRequiredResources).ToList();
                foreach (var multiOptionalRequiredResource in multiOptionalRequiredResources)
                {
                    // First relies on a matching key, which exists because only optionals matching
                    // a RequiredOptionalResources key reached this list.
                    var optionalRequiredResourceCount = RequiredOptionalResources.First(g => g.Key.ItemTypeId == multiOptionalRequiredResource.InnerResource?.ItemTypeId && g.Key.SpecificItemTypeId == multiOptionalRequiredResource.InnerResource?.SpecificItemTypeId).Value;
                    if (optionalRequiredResourceCount <= 0) continue;
                    foreach (var resource in multiOptionalRequiredResource.DuplicateForMaterials())
                    {
                        resource.UpdateCount(optionalRequiredResourceCount);
                        fixedRequiredResources.Add(resource);
                    }
                }

                requiredResources.AddRange(fixedRequiredResources);

                var currentInputBuffer = GetInputBuffer();
                var currentProgressBuffer = GetProgressBuffer();
                // Moves all requirements at once, and the craft is committed only on success. The
                // third argument is true only for a craftable selection whose first requirement's
                // first material is None.
                if (currentInputBuffer.MoveItemsTo(currentProgressBuffer, requiredResources, SelectedRecipe.Craftable && (requiredResources.FirstOrDefault()?.InnerResource.MaterialItemTypeIds.FirstOrDefault() == (long)MaterialItemType.None)))
                {
                    CurrentlyCraftingRecipe = recipe;
                    CurrentlyCraftingResource = SelectedRecipe;
                    itemInProgress = true;
                    Status = BuildingStatus.Processing;
                    break;
                }
                else
                {
                    // This variant's inputs could not be moved, so the loop goes on to the next
                    // variant.
                    DontAnimateIfNotProcessingItem.ForEach(x => x.SetBool("ProcessingItem", false));
                }
            }
            BuildingDefinition?.AfterOnStartItemCreation(_id);
        }

        /*
         * Begins process of progressing creation IF there are ticks remaining
         * and the heat source is valid.
         */
        private bool AttemptProgressItemCreation()
        {
            // Progress needs a craft in progress and ticks still remaining, plus enough workers. A
            // heat-requiring recipe also needs heat support and fuel left. In a building without
            // heat support, a heat-requiring recipe never progresses.
            if (CurrentlyCraftingRecipe != null &&
                (itemInProgress && !CurrentlyCraftingRecipe.HeatSourceRequired ||
                 itemInProgress && CurrentlyCraftingRecipe.HeatSourceRequired
                 && HasHeatSourceSupport && tickCountRemainingForFuel > 0) &&
                tickCount < CurrentlyCraftingRecipe.TicksToCompleteItem && arrivedWorkers.Count >= workersRequiredAccessor)
            {
                ProgressItemCreation();
                return true;
            }

            return false;
        }

        /*
         * Increases the tick count until the selected resource is complete.
         */
        protected virtual void ProgressItemCreation()
        {
            // The ProcessingItem animation is switched on before the mod hook, so it runs even
            // when a mod replaces the step.
            BuildingDefinition?.BeforeOnProgressItemCreation(_id);
            DontAnimateIfNotProcessingItem.ForEach(x => x.SetBool("ProcessingItem", true));
            if (BuildingDefinition?.OnProgressItemCreation(_id) ?? false)
            {
                BuildingDefinition?.AfterOnProgressItemCreation(_id);
                return;
            }

            // Every built-in progress tick also burns one tick of fuel, including for recipes that
            // need no heat.
            tickCount++;
            UpdateCurrentHeatSourceState();
            BuildingDefinition?.AfterOnProgressItemCreation(_id);
        }

        /*
         * Completes creation of the selected item and adds it to the OutputBuffer.
         */
        private void AttemptFinishItemCreation()
        {
            if (CurrentlyCraftingRecipe != null && itemInProgress &&
                tickCount >= CurrentlyCraftingRecipe.TicksToCompleteItem)
            {
                FinishItemCreation();
            }
        }

        protected virtual void FinishItemCreation()
        {
            BuildingDefinition?.BeforeOnFinishItemCreation(_id);
            if (BuildingDefinition?.OnFinishItemCreation(_id) ?? false)
            {
                BuildingDefinition?.AfterOnFinishItemCreation(_id);
                return;
            }

            // Output materials come from the first progress stack unless the recipe overrides
            // them; First expects the progress buffer to hold something.
            var resourceBase =
                ResourceBaseFromRecipe(CurrentlyCraftingRecipe, CurrentlyCraftingResource,
                                       GetProgressBuffer().GetAsList().First().InnerResource.MaterialItemTypeIds);
            // Outputs with components record every consumed stack along with its count.
            if (CurrentlyCraftingResource.HasComponents)
            {
                foreach (var resource in GetProgressBuffer().GetAsList())
                    resourceBase.AddComponent(resource.InnerResource, resource.Count);
            }
            var resourceRequirement = new ResourceRequirement(resourceBase,
                                                              CurrentlyCraftingRecipe.OutputQuantity, false);
            if (!GetOutputBuffer().AddResource(
                 resourceRequirement))
            {
                // A rejected add only logs; the stats below, Cleanup and the popup still run.
                Debug.LogWarning($"unable to add {resourceRequirement} to output");
            }
            MonoSingleton<ItemStatsManager>.Instance.UpdateItemStat(resourceRequirement.InnerResource,
                                                                    resourceRequirement.Count);
            MonoSingleton<ItemStatsManager>.Instance.BuildingItemCreated(_id, resourceBase,
                                                                  CurrentlyCraftingRecipe.OutputQuantity);
            // Leaves itemInProgress false and tickCount zero, the two conditions
            // AttemptStartItemCreation needs before the next item can begin.
            Cleanup();
            ShowItemFinished(resourceBase);
            BuildingDefinition?.AfterOnFinishItemCreation(_id);
        }

        /// <summary>
        /// Shared reset after finishing. It empties the progress buffer before the craft references
        /// are cleared and asks the tutorial manager to re-check its progress.
        /// </summary>
        protected void Cleanup()
        {
            GetProgressBuffer().Clear();
            itemInProgress = false;
            tickCount = 0;
            Status = BuildingStatus.Idle;
            MonoSingleton<TutorialManager>.Instance.CheckProgress();
            CurrentlyCraftingRecipe = null;
            CurrentlyCraftingResource = null;
        }

        /// <summary>
        /// Builds an output item. Its materials are copied from the inputs, or replaced by the
        /// recipe's single MaterialItemTypeId when OverrideMaterial is set. Example: inputs with
        /// material list [7] and no override give an output with [7]; with override, the output has
        /// only the recipe's material.
        /// </summary>
        internal ResourceBase ResourceBaseFromRecipe(ResourceRecipe recipe, ResourceDefinition resource, List<long> originalResourceMaterials)
        {
            List<long> materials;
            if (!recipe.OverrideMaterial)
            {
                materials = new List<long>(originalResourceMaterials);
            }
            else
            {
                materials = new List<long>();
                materials.Add(recipe.MaterialItemTypeId);
            }

            return new ResourceBase(materials, resource.Resource.ItemTypeId, resource.Resource.SpecificItemTypeId, resource.Resource.IsPossibleHeatSource, resource.Resource.ProvidesHeatForTicks);
        }

        private bool FitsAnyRecipeInOutput()
        {
            // Early exit when the output buffer has no room at all.
            if (!OutputBuffer.HasRoom()) return false;

            var recipes = SelectedRecipe.InternalPrivateRecipes.Where(r => r.BuildingTypeId == BuildingTypeId);
            foreach (var recipe in recipes)
            {
                if (FitsRecipeInOutput(recipe))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether one batch of this recipe's output would fit. If the first requirement has
        /// no real material (only None, or none at all), each input stack's materials are tried and
        /// any fit succeeds. Otherwise, or when none of those fit, the output built from the
        /// filtered materials is checked.
        /// </summary>
        private bool FitsRecipeInOutput(ResourceRecipe recipe)
        {
            var requiredResources = recipe.InternalRequirements.FirstOrDefault();
            var defaultedMaterials = requiredResources?.InnerResource.MaterialItemTypeIds.Where(x => x != (long)MaterialItemType.None).ToList() ?? new List<long>();
            if (!defaultedMaterials.Any())
            {
                foreach (var inputResource in InputBuffer.GetAsList())
                {
                    var inputMaterials = inputResource?.InnerResource.MaterialItemTypeIds ?? new List<long>();
                    var resource = new ResourceRequirement(ResourceBaseFromRecipe(recipe, SelectedRecipe, inputMaterials), recipe.OutputQuantity, false);
                    if (OutputBuffer.FitsInInventory(resource))
                        return true;
                }
            }

            var defaultResource = new ResourceRequirement(ResourceBaseFromRecipe(recipe, SelectedRecipe, defaultedMaterials), recipe.OutputQuantity, false);
            return OutputBuffer.FitsInInventory(defaultResource);
        }

        /// <summary>
        /// In each accessor below, the mod option overrides the serialized value when the
        /// definition and its options exist.
        /// </summary>
        private int workersRequiredAccessor => BuildingDefinition?.ModOptions?.WorkersRequired ?? workersRequired;

        protected bool GeneratesItemsAccessor => BuildingDefinition?.ModOptions?.GeneratesItems ?? GeneratesItems;
        /// <summary>
        /// Mod-provided generated resources are converted when present; otherwise the serialized
        /// table is used.
        /// </summary>
        protected GeneratedResources generatedResources => 
            BuildingDefinition?.ModOptions?.GeneratedResources == null ? 
                itemsThatCanBeGenerated : 
                GeneratedResources.FromIGeneratedResources(BuildingDefinition?.ModOptions.GeneratedResources);
        public int FrequencyAccessor => BuildingDefinition?.ModOptions?.Frequency ?? Frequency;

        // called every tick, generate one item from a random set, controlled by weights.
        private void ProcessItemGeneration()
        {
            // The mod hook wraps all of generation, including the worker and frequency checks.
            BuildingDefinition?.BeforeOnGenerateItem(_id);
            if (BuildingDefinition?.OnGenerateItem(_id) ?? false)
            {
                BuildingDefinition?.AfterGenerateItem(_id);
                return;
            }

            // An understaffed generator neither advances the counter nor produces anything, and
            // the After hook is not reached on this path.
            if (arrivedWorkers.Count < workersRequiredAccessor)
                return;

            // Produces when the counter equals FrequencyAccessor and otherwise increments it, so
            // one item appears every Frequency plus one staffed ticks. With 5, five ticks raise
            // the counter from 0 to 5 and the sixth tick generates.
            if (currentFrequencyProgress == FrequencyAccessor)
            {
                currentFrequencyProgress = 0;
                // generate an item
                int max = generatedResources.Resources.Select(x => x.Weight).Sum();

                // Weighted pick made by walking the list and subtracting weights from max.
                // Example: weights A=1 and B=3 give max 4, and the integer roll falls in 1..3. For
                // A the test is selected < 3, so a roll of 1 or 2 lowers max to 3 and moves on.
                // B's test, selected < 0, then fails, which picks B. A roll of 3 picks A.
                int selected = UnityEngine.Random.Range(1, max);

                ModCore.IGeneratedResource weightedItem = generatedResources.Resources.FirstOrDefault(x =>
                {
                    if (selected < max - x.Weight)
                    {
                        max -= x.Weight;
                        return false;
                    }
                    return true;
                });

                var resource =
                    new ResourceBase(new List<long>() { weightedItem.MaterialItemTypeId }, weightedItem.Resource.Resource.ItemTypeId, weightedItem.Resource.Resource.SpecificItemTypeId,
                                     weightedItem.Resource.Resource.IsPossibleHeatSource, weightedItem.Resource.Resource.ProvidesHeatForTicks);

                // Stats are recorded only when the item fits; the add and the popup happen either
                // way.
                if (GetOutputBuffer().FitsInInventory(new ResourceRequirement(resource, 1, false)))
                {
                    MonoSingleton<ItemStatsManager>.Instance.BuildingItemCreated(_id, resource, 1);
                    MonoSingleton<ItemStatsManager>.Instance.UpdateItemStat(resource, 1);
                }
                GetOutputBuffer().AddResource(new ResourceRequirement(resource, 1, false));
                ShowItemFinished(resource);
                
            }
            else
            {
                currentFrequencyProgress++;
            }
            
            BuildingDefinition?.AfterGenerateItem(_id);
        }

        private void HandleItemGeneration()
        {
            if (!GeneratesItemsAccessor) return;

            ProcessItemGeneration();
        }

        /// <summary>
        /// Accepted inputs narrowed to the selected recipe, rebuilt by SetFilteredInputs.
        /// </summary>
        public virtual List<ResourceRequirement> FilteredInputs { get; set; } = new ();
        /// <summary>
        /// One chosen resource per input slot, grown to InputBuffer.MaxStacks entries by
        /// SetSelectedInputs; null marks a slot not yet set.
        /// </summary>
        public virtual List<ResourceBase> SelectedAcceptedInputs { get; protected set; }

        /// <summary>
        /// Union of the required and optional ingredients of every recipe variant for this building
        /// type; duplicates stay, which does not affect the Contains checks that read it.
        /// </summary>
        private List<ResourceRequirement> GetAllowedResources()
        {
            var allowedResources = new List<ResourceRequirement>();
            var recipes = SelectedRecipe.InternalPrivateRecipes.Where(r => r.BuildingTypeId == BuildingTypeId);
            foreach (var recipe in recipes)
            {
                allowedResources.AddRange(recipe.InternalRequirements);
                allowedResources.AddRange(recipe.InternalOptionals);
            }

            return allowedResources;
        }

        /// <summary>
        /// Keeps the NoItem entry, Combined inputs whose ItemTypeId appears in a recipe, and other
        /// inputs whose SpecificItemTypeId appears or that can serve as fuel. Since false sorts
        /// before true, the sort puts NoItem last and fuels after ordinary inputs.
        /// </summary>
        private void SetFilteredInputs()
        {
            // can change based on instantiated building type
            var allowedResources = GetAllowedResources();
            FilteredInputs = AcceptedInputs.Where(x =>
                                                  {
                                                      if (x.InnerResource.SpecificItemTypeId == (long)SpecificItemType.NoItem)
                                                          return true;
                                                      return x.InnerResource.Combined
                                                                 ? allowedResources.Select(y => y.InnerResource.ItemTypeId).Contains(x.InnerResource.ItemTypeId)
                                                                 : allowedResources.Select(y => y.InnerResource.SpecificItemTypeId).Contains(x.InnerResource.SpecificItemTypeId)
                                                                   || x.InnerResource.IsPossibleHeatSource;
                                                  }).OrderBy(x => x.InnerResource.SpecificItemTypeId == (long)SpecificItemType.NoItem).ThenBy(x => x.InnerResource.IsPossibleHeatSource).ToList();
        }

        /// <summary>
        /// Assigns each input slot a resource after the recipe or filters change. A slot is
        /// reassigned only when its current choice is no longer a filtered input and its stock is
        /// zero. The choice order is: the last slot becomes Coal in heat-supporting buildings, then
        /// the slot's own index among non-fuel inputs, then the first non-fuel input, then the
        /// first grouped input.
        /// </summary>
        protected virtual void SetSelectedInputs()
        {
            SetFilteredInputs();

            // Group by and sort by Id to ensure the order is the same as it was added to the list.
            var orderedGroups = FilteredInputs.Where(x => x.InnerResource.SpecificItemTypeId != (long)SpecificItemType.NoItem && !_fuelTypes.Contains(x.SpecificItemTypeId)).GroupBy(x =>
                                                            new
                                                            {
                                                                x.InnerResource.ItemTypeId,
                                                                x.InnerResource.SpecificItemTypeId
                                                            }).OrderBy(x => x.Key.SpecificItemTypeId).ThenBy(x =>
                                                                              x.Key.ItemTypeId)
                           .ToList();

            // Per-slot stock counts, in which each slot takes up to 20 units of its resource.
            var filteredInventoryCounts = MapInventoryCountToFilteredInputs();

            for (var i = 0; i < InputBuffer.MaxStacks; i++)
            {
                // Adding a null resource to the selected accepted inputs list
                if (i == SelectedAcceptedInputs.Count)
                    SelectedAcceptedInputs.Add(null);

                // Default candidates are the filtered inputs other than fuels, replaced by one
                // representative per ordered group when the groups reach past this index.
                var unorderFilteredInputs = FilteredInputs.Where(x => !x.InnerResource.IsPossibleHeatSource).ToList();

                // Ordering so heatsource item is always last index
                if (orderedGroups.Count > i)
                    unorderFilteredInputs = orderedGroups.Select(x => x.First()).OrderBy(x => x.InnerResource.IsPossibleHeatSource).Where(x => !x.InnerResource.IsPossibleHeatSource).ToList();

                // If an item is not already selected in the AcceptedInputs list AND the InventoryBuffer count is 0.
                // Allows the last index to be replaced and also ensures an item wont be swapped out because building was reloaded and
                // FilteredInputs list is out of order.
                if (FilteredInputs.Any(x => x.InnerResource.IsSameTypeAndFirstMaterial(SelectedAcceptedInputs[i])) == false &&
                    filteredInventoryCounts[i] == 0)
                {
                    if (i == InputBuffer.MaxStacks - 1 && HasHeatSourceSupport)
                        SetSelectedInput(i, ResourceBase.Coal); // Set the last stack to coal because it will be a heat source
                    else if (unorderFilteredInputs.Count > i)
                        SetSelectedInput(i, unorderFilteredInputs[i].InnerResource);
                    else if (unorderFilteredInputs.Any())
                        SetSelectedInput(i, unorderFilteredInputs[0].InnerResource);
                    else
                        SetSelectedInput(i, orderedGroups.Select(x => x.First()).First().InnerResource);
                }
            }
        }

        /// <summary>
        /// Replaces one slot's choice and trims stored input of the replaced resource to what the
        /// slots still selecting it can hold. Example: with MaxPerStack 20, 30 units stored and one
        /// other slot still selecting it, 30 - 20 = 10 units are removed; with no such slot left,
        /// all 30 go.
        /// </summary>
        public virtual void SetSelectedInput(int index, ResourceBase resource)
        {
            var previousResource = SelectedAcceptedInputs[index];
            SelectedAcceptedInputs[index] = resource;

            if (previousResource == null)
                return;

            var previousDuplicateCount = SelectedAcceptedInputs.Count(x => x.IsSameTypeAndAllMaterials(previousResource));
            var previousCount = InputBuffer.GetCount(previousResource) - InputBuffer.MaxPerStack * previousDuplicateCount;
            if (previousCount > 0)
                InputBuffer.RemoveResource(new ResourceRequirement(previousResource, previousCount, false));
        }

        /// <summary>
        /// Resolves the item's definition and clones it for the item's first material and this
        /// building type. An unknown item leaves the recipe unchanged. It clears the optional
        /// choices, reports the change to stats only once registered, and rebuilds the slot
        /// choices.
        /// </summary>
        public virtual void SetRecipe(ResourceBase type)
        {
            var currentRecipeResource = MonoSingleton<ResourceDefinitionManager>.Instance.getResourceItemDefinition(type);
            if (currentRecipeResource == null)
                return;

            // First expects the item to carry at least one material id.
            var madeFromMaterialId = type.MaterialItemTypeIds.First();

            SelectedRecipe = currentRecipeResource.DuplicateForMaterial(madeFromMaterialId, BuildingTypeId);
            RequiredOptionalResources.Clear();

            if (buildingRegistered)
                MonoSingleton<ItemStatsManager>.Instance.BuildingItemChanged(_id, SelectedRecipe.InternalResource);

            SetSelectedInputs();
        }

        // Create a list spanning all filtered input indexes that shows each stacks remaining count.
        private List<int> MapInventoryCountToFilteredInputs()
        {
            // Walks the slots in order against the list returned by GetAsList, taking 20 units per
            // matched slot so two slots for one item split its stock. Example: 35 units and two
            // matching slots give counts 35 and 15. A slot past the end of SelectedAcceptedInputs,
            // or one with no matching stack, gets 0.
            var filteredInventoryCounts = new List<int>();
            var inputInventory = InputBuffer.GetAsList();

            for (var i = 0; i < InputBuffer.MaxStacks; i++)
            {
                if (i >= SelectedAcceptedInputs.Count)
                {
                    filteredInventoryCounts.Add(0);
                    continue;
                }

                var input = SelectedAcceptedInputs[i];
                var inputFromInventory = inputInventory.FirstOrDefault(x => x.InnerResource.IsSameTypeAndFirstMaterial(input));
                if (inputFromInventory == null)
                {
                    filteredInventoryCounts.Add(0);
                    continue;
                }

                filteredInventoryCounts.Add(inputFromInventory.Count);
                inputFromInventory.UpdateCount(inputFromInventory.Count - 20);
                if (inputFromInventory.Count <= 0)
                    inputInventory.Remove(inputFromInventory);
            }

            return filteredInventoryCounts;
        }

        /// <summary>
        /// Unlocks can add recipes or inputs, so both caches are dropped; the filters are rebuilt
        /// only when a recipe is selected.
        /// </summary>
        private void OnMaterialUnlocked(object sender, EventArgs e)
        {
            ClearAcceptedCaches();
            if (SelectedRecipe == null)
                return;

            SetFilteredInputs();
        }

        /// <summary>
        /// Same rebuild as OnMaterialUnlocked, triggered by item unlocks.
        /// </summary>
        private void OnItemUnlocked(object sender, EventArgs e)
        {
            ClearAcceptedCaches();
            if (SelectedRecipe == null)
                return;

            SetFilteredInputs();
        }

        /// <summary>
        /// Worker ids are saved rather than the controllers themselves.
        /// </summary>
        public virtual BaseBuildingSaveData OnSave()
        {
            return new BaseBuildingSaveData(_id, Facing, Name, SelectedRecipe?.InternalResource,
                                            InputBuffer.GetAsList(), ProgressBuffer.GetAsList(),
                                            OutputBuffer.GetAsList(), HeatSourceBuffer.GetAsList(),
                                            SelectedAcceptedInputs, arrivedWorkers.Select(x => x.Id).ToList(),
                                            tickCount, tickCountRemainingForFuel, currentFrequencyProgress,
                                            RequiredOptionalResources, BuildingTypeId, CurrentlyCraftingRecipe,
                                            CurrentlyCraftingResource, itemInProgress);
        }

        /// <summary>
        /// Restores a snapshot. SetRecipe runs first because it rebuilds the slot choices, which
        /// the saved SelectedAcceptedInputs then overwrite. Buffers are filled through
        /// AddResources. tickCountMaxForFuel is not part of the save and is recomputed from the
        /// next fuel in the input buffer.
        /// </summary>
        public virtual void OnLoad(BaseBuildingSaveData saveData)
        {
            if (saveData == null)
                return;

            if (saveData.CurrentRecipe != null)
                SetRecipe(saveData.CurrentRecipe);

            _id = saveData.Id;
            Facing = saveData.Facing;
            Name = saveData.Name;
            InputBuffer.AddResources(saveData.InputInventory);
            ProgressBuffer.AddResources(saveData.ProgressInventory);
            OutputBuffer.AddResources(saveData.OutputInventory);
            HeatSourceBuffer.AddResources(saveData.HeatsourceInventory);
            SelectedAcceptedInputs = saveData.SelectedAcceptedInputs;
            tickCount = saveData.TickCount;
            tickCountRemainingForFuel = saveData.TickCountRemainingForFuel;
            var heatSource = GetHeatSource(InputBuffer);
            tickCountMaxForFuel = GetHeatSourceMax(heatSource);
            CurrentlyCraftingRecipe = saveData.CurrentlyCraftingRecipe;
            CurrentlyCraftingResource = saveData.CurrentlyCraftingResource;
            itemInProgress = saveData.ItemInProgress;
            // Without a saved dictionary, counts the entries of RequiredResources, so [A, A, B]
            // becomes {A: 2, B: 1}; with neither, the map is empty.
            RequiredOptionalResources = saveData.RequiredOptionalResources
                                        ?? saveData.RequiredResources?.Distinct().ToDictionary(r => r, r => saveData.RequiredResources.Count(rr => rr == r))
                                        ?? new Dictionary<ResourceBase, int>();
        }

        [field: SpaceAttribute]
        [field: HeaderAttribute("Base Settings")]
        [field: SerializeField]
        public virtual List<ResourceRequirement> _availableRecipes { get; set; } = new();
        /// <summary>
        /// Recipes this building offers. Locked blueprints are dropped, and each remaining entry
        /// becomes one copy per filtered material, or one None-material copy when no material
        /// remains. The result is cached until ClearAcceptedCaches.
        /// </summary>
        public List<ResourceRequirement> AvailableRecipes
        {
            get
            {
                if (AvailableRecipesCached != null)
                    return AvailableRecipesCached;

                var availableResources = new List<ResourceRequirement>();
                var filteredStartingItems = _availableRecipes.Where(o => !o.InnerResource.HasToBeUnlocked || MonoSingleton<UnlockablesManager>.Instance.HasUnlockedItemBlueprint(
                                                                        o.InnerResource.GetResourceKey(null, o.InternalResource.Name).Key));
                foreach (var availableResource in filteredStartingItems)
                {
                    var defaultedMaterials = ResourceBase.FilteredMaterials(availableResource.MaterialItemTypeIds);
                    if (defaultedMaterials.Any())
                        foreach (var materialId in defaultedMaterials)
                            availableResources.Add(new ResourceRequirement(availableResource.InnerResource.DuplicateForMaterial(materialId), availableResource.Count, false));
                    else
                        availableResources.Add(new ResourceRequirement(availableResource.InnerResource.DuplicateForMaterial((long)MaterialItemType.None), availableResource.Count, false));
                }

                AvailableRecipesCached = availableResources;
                return availableResources;
            }
        }
        [field: SerializeField]
        public virtual List<ResourceRequirement> _acceptedInputs { get; set; }
        /// <summary>
        /// Serialized inputs expanded per material into new ResourceRequirements, plus a trailing
        /// NoItem entry with count 0; cached like AvailableRecipes.
        /// </summary>
        public virtual List<ResourceRequirement> AcceptedInputs
        {
            get
            {
                if (AcceptedInputsCached != null)
                    return AcceptedInputsCached;

                var acceptedInputs = new List<ResourceRequirement>();
                foreach (var acceptedInput in _acceptedInputs)
                {
                    // Materials set on the requirement take precedence over those of its inner
                    // resource.
                    var defaultedMaterials = ResourceBase.FilteredMaterials(acceptedInput.MaterialItemTypeIds.Any()
                                                                              ? acceptedInput.MaterialItemTypeIds
                                                                              : acceptedInput.InnerResource
                                                                                   .MaterialItemTypeIds);
                    // Runs once even with no materials, adding a material-less entry; otherwise it
                    // runs once per material.
                    for (var i = 0; i == 0 || i < defaultedMaterials.Count; i++)
                    {
                        acceptedInputs.Add(new ResourceRequirement(
                                               new ResourceBase(
                                                                defaultedMaterials.Any()
                                                                    ? new List<long> { defaultedMaterials[i] }
                                                                    : new List<long>(),
                                                                acceptedInput.InnerResource.ItemTypeId,
                                                                acceptedInput.InnerResource.SpecificItemTypeId,
                                                                acceptedInput.InnerResource.IsPossibleHeatSource,
                                                                acceptedInput.InnerResource.ProvidesHeatForTicks),
                                               acceptedInput.Count, false));
                    }
                }

                acceptedInputs.Add(new ResourceRequirement(ResourceBase.NoItem, 0, false));
                AcceptedInputsCached = acceptedInputs;
                return acceptedInputs;
            }
        }

        private List<ResourceRequirement> AvailableRecipesCached;
        private List<ResourceRequirement> AcceptedInputsCached;

        /// <summary>
        /// Called on unlock events so that the next read rebuilds both lists.
        /// </summary>
        private void ClearAcceptedCaches()
        {
            AvailableRecipesCached = null;
            AcceptedInputsCached = null;
        }

        public BaseBuildingWindow WindowInstance { get; set; }

        [field: SerializeField]
        [field: HideInInspector]
        public virtual BuildingStatus Status { get; set; }
        public string Name { get; set; } = "";
        /// <summary>
        /// Optional mod definition, looked up from the grid on registration or on the first tick
        /// when unset.
        /// </summary>
        public ModCore.IBuildingDefinition BuildingDefinition { get; protected set; }

        /// <summary>
        /// Virtual accessors let subclasses change which buffer the crafting code uses; some
        /// methods in this class read the buffer properties directly instead.
        /// </summary>
        public virtual ResourceManager GetInputBuffer()
        {
            return InputBuffer;
        }

        public virtual ResourceManager GetFuelBuffer()
        {
            return HeatSourceBuffer;
        }

        public virtual ResourceManager GetProgressBuffer()
        {
            return ProgressBuffer;
        }

        public virtual ResourceManager GetOutputBuffer()
        {
            return OutputBuffer;
        }

        public Facing Facing { get; set; }
        public int GridX { get; set; }
        public int GridZ { get; set; }

        protected virtual ResourceManager InputBuffer { get; set; } = new(false, 20, 12);
        protected virtual ResourceManager ProgressBuffer { get; set; } = new(false, 20, 12);
        protected virtual ResourceManager HeatSourceBuffer { get; set; } = new(false, 20, 12);
        protected virtual ResourceManager OutputBuffer { get; set; } = new(false, 20, 12);
        /// <summary>
        /// Chosen output definition, already specialised to one material; null skips crafting in
        /// OnTick.
        /// </summary>
        public ResourceDefinition SelectedRecipe { get; internal set; }

        /// <summary>
        /// Recipe variant and definition of the craft in progress; both are set together when a
        /// craft starts and cleared by Cleanup.
        /// </summary>
        public ResourceRecipe CurrentlyCraftingRecipe { get; protected set; }
        public ResourceDefinition CurrentlyCraftingResource { get; protected set; }

        [HideInInspector]
        protected bool itemInProgress;
        [HideInInspector]
        internal bool buildingRegistered;

        public abstract void OnBuildingClicked();

        public ParticleSystem placementEffect;

        [SerializeField]
        public GameObject WindowPrefab;

        [Space]
        [Header("Ticks")]
        public int tickCount;
        /// <summary>
        /// Fuel countdown: the max comes from the current fuel's ProvidesHeatForTicks, and
        /// remaining is decremented on each progress tick.
        /// </summary>
        public int tickCountMaxForFuel;
        public int tickCountRemainingForFuel;
        [Space]
        [Header("Item Generation")]
        public bool GeneratesItems;
        private ShowOnHover _showOnHover;

        [SerializeField]
        public GeneratedResources itemsThatCanBeGenerated;

        [SerializeField]
        [HideInInspector]
        public GameObject Floor;

        [HideInInspector]
        public int PromisedWorkers { get; set; }

        /// <summary>
        /// True while arrivals plus promises fall short. Example: 3 required, 1 arrived and 1
        /// promised leaves 1, so true; a building requiring 0 never asks.
        /// </summary>
        [HideInInspector]
        public bool NeedsMoreWorkers => workersRequiredAccessor > 0 && (workersRequiredAccessor - (arrivedWorkers.Count + PromisedWorkers)) > 0;

        public abstract long BuildingTypeId { get; set; }
        protected List<UnityEngine.Transform> workerLocationsAccessor => workerLocations;

        /// <summary>
        /// Iterates a copy, so arrivedWorkers can change while workers are booted.
        /// </summary>
        public virtual void ReleaseWorkers()
        {
            new List<WorkerController>(arrivedWorkers).ForEach(worker => worker.BootWorker());
        }

        /// <summary>
        /// Resolves saved worker ids and skips unknown ones. Each worker is pointed at this
        /// building, with recreation areas setting targetRecreationArea instead, and its arrival is
        /// recorded.
        /// </summary>
        internal void LoadWorkers(List<Guid> workers)
        {
            var workerControllers = workers.Select(x => MonoSingleton<WorkerManager>.Instance.GetWorkerById(x)).Where(x => x is not null).ToList();
            foreach (var worker in workerControllers)
            {
                if (this is RecreationArea)
                {
                    worker.targetRecreationArea = GridManager.GridBuilder.grid.GetGridObjectBuilding(transform.position);
                    WorkerArrivesAtBuilding(worker);
                }
                else
                    worker.assginedToBuilding = this;
                WorkerArrivesAtBuilding(worker);
            }
        }

        /// <summary>
        /// The list never holds duplicates, but every call still consumes a promise (floored at
        /// zero) and lays out the positions again.
        /// </summary>
        public void WorkerArrivesAtBuilding(WorkerController worker)
        {
            worker.RemoveFromPathfinding();
            worker.currentBuilding = this;

            if (!arrivedWorkers.Contains(worker))
            {
                arrivedWorkers.Add(worker);
            }

            PromisedWorkers--;
            PromisedWorkers = Math.Max(0, PromisedWorkers);
            UpdateVisualPositionOfWorkers();
        }

        /// <summary>
        /// Returns the worker's place to the promised pool, capped at the requirement so repeated
        /// departures cannot overshoot it.
        /// </summary>
        public void WorkerDepartsFromBuilding(WorkerController worker)
        {
            worker.currentBuilding = null;
            arrivedWorkers.Remove(worker);
            PromisedWorkers++;
            PromisedWorkers = Math.Min(PromisedWorkers, workersRequiredAccessor);
            UpdateVisualPositionOfWorkers();
        }

        /// <summary>
        /// Places worker i at location i; workers beyond the location count share the last
        /// location.
        /// </summary>
        private void UpdateVisualPositionOfWorkers()
        {
            // Updates existing workers.
            for (var i = 0; i < workerLocationsAccessor.Count; i++)
            {
                if (i == arrivedWorkers.Count)
                    break;

                var currentWorker = arrivedWorkers[i];
                var workerPosition = workerLocationsAccessor[Math.Min(i, workerLocationsAccessor.Count - 1)];

                currentWorker.SetPositionInBuilding(workerPosition);
            }

            // If there are more workers than positions, update remaining at last position.
            var lastPosition = workerLocationsAccessor.Last();
            for (var i = workerLocationsAccessor.Count; i < arrivedWorkers.Count; i++)
            {
                arrivedWorkers[i].SetPositionInBuilding(lastPosition);
            }
        }

        /// <summary>
        /// Creates the slot list before anything reads it. A building with no accepted inputs stops
        /// here with no recipe, before visuals are hidden and events are subscribed. Otherwise the
        /// first available recipe is selected.
        /// </summary>
        protected void Awake()
        {
            SelectedAcceptedInputs = new List<ResourceBase>();
            if (!AcceptedInputs.Any())
            {
                SelectedRecipe = null;
                return;
            }

            if (AvailableRecipes.Any())
                SetRecipe(AvailableRecipes[0].InnerResource);

            DontShowIfNotEnoughWorkers.ForEach(x => x.SetActive(false));
            NightLights.ForEach(x => x.SetActive(false));
            audioSource = GetComponent<AudioSource>();
            MonoSingleton<EventManager>.Instance.StationSFXChanged += OnStationSFXVolumeChanged;
            MonoSingleton<UnlockablesManager>.Instance.newMaterialUnlocked += OnMaterialUnlocked;
            MonoSingleton<UnlockablesManager>.Instance.newItemUnlocked += OnItemUnlocked;
        }

        /// <summary>
        /// Makes the building live: it subscribes OnTick, enables audio and status checks, sets the
        /// grid identity and registers the night lights. Each call adds another Tick subscription.
        /// </summary>
        public void RegisterBuilding(Guid id, Facing facing, int x, int z)
        {
            MonoSingleton<EventManager>.Instance.Tick += OnTick;
            buildingRegistered = true;
            _id = id;
            Facing = facing;
            GridX = x;
            GridZ = z;
            MonoSingleton<DayNightManager>.Instance.RegisterLights(NightLights);
            if (BuildingDefinition == null)
                BuildingDefinition = (ModCore.IBuildingDefinition)GridManager.GridBuilder.GetBuildingGridObjectForId(_id).GridTypeDefinition;
        }

        /// <summary>
        /// Per-tick order is audio, mod interception, status icon, generation, fuel top-up, then
        /// crafting when a recipe is selected. The window refreshes on both paths, but AfterOnTick
        /// only follows crafting.
        /// </summary>
        protected virtual void OnTick(object sender, EventArgs e)
        {
            HandleAudio();

            if (BuildingDefinition == null)
                BuildingDefinition = (ModCore.IBuildingDefinition)GridManager.GridBuilder.GetBuildingGridObjectForId(_id).GridTypeDefinition;

            if (BeforeUnityOnTick(BuildingDefinition))
                return;

            UpdateBuildingStatus();
            HandleItemGeneration();
            HandleHeatSource();
            if (SelectedRecipe == null)
            {
                if (WindowInstance != null)
                    WindowInstance.OnTick();
                return;
            }

            HandleItemCreation();
            if (WindowInstance != null)
                WindowInstance.OnTick();
            BuildingDefinition?.AfterOnTick(_id);
        }

        /// <summary>
        /// Returns true when the mod's OnTick replaced the built-in tick, in which case AfterOnTick
        /// is called here.
        /// </summary>
        private bool BeforeUnityOnTick(ModCore.IBuildingDefinition buildingDefinition)
        {
            buildingDefinition?.BeforeOnTick(_id);

            if (buildingDefinition?.OnTick(_id) ?? false)
            {
                buildingDefinition?.AfterOnTick(_id);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts a player's requests for one resource: true increments, false decrements, and an
        /// entry at zero or below is removed. Example: two true calls give 2, one false leaves 1,
        /// and another false removes the key.
        /// </summary>
        public void SetOptionalRequired(ResourceBase resourceBase, bool value)
        {
            if (!RequiredOptionalResources.ContainsKey(resourceBase)) RequiredOptionalResources.Add(resourceBase, 0);
            if (value)
                RequiredOptionalResources[resourceBase]++;
            else
                RequiredOptionalResources[resourceBase]--;
            if (RequiredOptionalResources[resourceBase] <= 0)
                RequiredOptionalResources.Remove(resourceBase);
        }

        public void ClearAllOptionalRequired()
        {
            RequiredOptionalResources.Clear();
        }

        /// <summary>
        /// The Tick and light registrations exist only for registered buildings, while the other
        /// three handlers are removed unconditionally.
        /// </summary>
        private void OnDestroy()
        {
            if (buildingRegistered)
            {
                MonoSingleton<EventManager>.Instance.Tick -= OnTick;
                MonoSingleton<DayNightManager>.Instance.RemoveLights(NightLights);
            }
            MonoSingleton<EventManager>.Instance.StationSFXChanged -= OnStationSFXVolumeChanged;
            MonoSingleton<UnlockablesManager>.Instance.newMaterialUnlocked -= OnMaterialUnlocked;
            MonoSingleton<UnlockablesManager>.Instance.newItemUnlocked -= OnItemUnlocked;
        }

        public override string ToString()
        {
            return $"{GetType().Name} - Worker Count: {arrivedWorkers.Count}";
        }

        /// <summary>
        /// Turns the status icon toward the main camera every frame while it is visible.
        /// </summary>
        private void Update()
        {
            if (BuildingStatusImageGo == null || !BuildingStatusImageGo.activeSelf) return;
            BuildingStatusImageGo.transform.rotation = Quaternion.LookRotation(Camera.main.transform.forward);
        }

        /// <summary>
        /// Checks run in priority order through short-circuiting: missing workers, then missing
        /// fuel, then a full inventory, and only the first true check sets the sprite. The worker
        /// check runs every tick and also toggles the worker-dependent visuals.
        /// </summary>
        private void UpdateBuildingStatus()
        {
            InitializeBuildingStatusImage();
            if (!BuildingStatusImage) return;

            if (UpdateNotEnoughWorkersVisuals() || UpdateHeatSourceRequired() || UpdateInventoryFull())
                BuildingStatusImageGo.SetActive(true);
            else
                BuildingStatusImageGo.SetActive(false);
        }

        private void InitializeBuildingStatusImage()
        {
            if (BuildingStatusImageGo) return;
            // Synchronous Addressables instantiation that blocks until the prefab exists; the icon
            // then sits above the floor's parent at height 10.
            BuildingStatusImageGo = Addressables.InstantiateAsync("BuildingStatusMessage", gameObject.transform, false).WaitForCompletion();
            BuildingStatusImage = BuildingStatusImageGo.GetComponent<Image>();
            var floorParentLocalPos = Floor.transform.parent.localPosition;
            BuildingStatusImageGo.transform.localPosition = new Vector3(floorParentLocalPos.x, 10, floorParentLocalPos.z);
        }

        /// <summary>
        /// The popup duration argument is 2 divided by ticks per second, for example 0.5 at 4 ticks
        /// per second.
        /// </summary>
        protected void ShowItemFinished(ResourceBase resource)
        {
            // Creating cached floating popup
            if (CachedFloatingPopup == null)
            {
                CachedFloatingPopup =
                    Addressables.InstantiateAsync("BuildingPopup", gameObject.transform, false)
                                .WaitForCompletion();
                CachedFloatingPopup.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
                // Placed relative to the definition's width and height, so BuildingDefinition must
                // be set by this point.
                CachedFloatingPopup.transform.localPosition =
                    new Vector3(BuildingDefinition.Width, 10, BuildingDefinition.Height * (2.5f));
            }

            CachedFloatingPopup.GetComponent<FloatingPopup>()
                               .ShowItem(resource,
                                         2f / MonoSingleton<TickManager>.Instance.TicksPerSecond);
        }

        /// <summary>
        /// Returns true when understaffed, showing the worker-missing sprite and stopping the
        /// worker-dependent visuals. Otherwise it restores them, animating only when animations are
        /// enabled.
        /// </summary>
        private bool UpdateNotEnoughWorkersVisuals()
        {
            if (buildingRegistered && arrivedWorkers.Count < workersRequiredAccessor)
            {
                if (!WorkerMissingSprite) WorkerMissingSprite = Addressables.LoadAssetAsync<Sprite>("worker_missing").WaitForCompletion();

                BuildingStatusImage.sprite = WorkerMissingSprite;
                DontAnimateIfNotEnoughWorkers.ForEach(x => x.SetBool("EnoughWorkers", false));
                DontShowIfNotEnoughWorkers.ForEach(x => x.SetActive(false));
                return true;
            }

            if (MonoSingleton<GameOptionsManager>.Instance.EnableAnimations)
                DontAnimateIfNotEnoughWorkers.ForEach(x => x.SetBool("EnoughWorkers", true));
            DontShowIfNotEnoughWorkers.ForEach(x => x.SetActive(true));
            return false;
        }

        /// <summary>
        /// Flags a heat-capable building whose heat buffer is empty.
        /// </summary>
        private bool UpdateHeatSourceRequired()
        {
            if (!buildingRegistered || !HasHeatSourceSupport || HeatSourceBuffer.HasItems()) return false;

            if (!HeatSourceRequiredSprite) HeatSourceRequiredSprite = Addressables.LoadAssetAsync<Sprite>("heatsource_missing").WaitForCompletion();
            BuildingStatusImage.sprite = HeatSourceRequiredSprite;
            return true;
        }

        /// <summary>
        /// Flags full storage. An input buffer with MaxPerStack 1 is full when HasRoom fails.
        /// Otherwise each input stack must fit one more unit and stay below MaxPerStack times the
        /// number of slots selecting it. Example: MaxPerStack 20, two iron slots and 40 stored
        /// gives 40 &lt; 40 false, so the building is full. Each output stack must also fit one
        /// more unit.
        /// </summary>
        private bool UpdateInventoryFull()
        {
            if (!buildingRegistered)
                return false;

            if (!InventoryFullSprite) InventoryFullSprite = Addressables.LoadAssetAsync<Sprite>("storage_missing").WaitForCompletion();

            var roomForInput = true;
            if (GetInputBuffer().MaxPerStack == 1)
            {
                roomForInput = GetInputBuffer().HasRoom();
            }
            else if (GetInputBuffer().MaxStacks > 0)
            {
                foreach (var input in GetInputBuffer().GetAsList())
                {
                    // Combined slots match on ItemTypeId when the stack's first material is None
                    // or equals the slot's first material; other slots match on
                    // SpecificItemTypeId.
                    roomForInput = GetInputBuffer().FitsInInventory(new ResourceRequirement(input.InnerResource, 1, input.IsMultipleOptional))
                                   && (!SelectedAcceptedInputs.Any()
                                       || GetInputBuffer().GetCount(input.InnerResource)
                                       < GetInputBuffer().MaxPerStack * SelectedAcceptedInputs.Count(x => x.Combined
                                                                                                              ? input.InnerResource.ItemTypeId == x.ItemTypeId && ( input.InnerResource.MaterialItemTypeIds.FirstOrDefault() == (long)MaterialItemType.None ||
                                                                                                                input.InnerResource.MaterialItemTypeIds.FirstOrDefault()
                                                                                                                     == x.MaterialItemTypeIds.FirstOrDefault())
                                                                                                              : input.InnerResource.SpecificItemTypeId
                                                                                                                == x.SpecificItemTypeId));
                    if (!roomForInput)
                        break;
                }
            }

            if (roomForInput && GetOutputBuffer().MaxStacks > 0)
            {
                foreach (var output in GetOutputBuffer().GetAsList())
                {
                    roomForInput = GetOutputBuffer().FitsInInventory(new ResourceRequirement(output.InnerResource, 1, false));
                    if (!roomForInput)
                        break;
                }
            }

            if (roomForInput)
                return false;

            BuildingStatusImage.sprite = InventoryFullSprite;

            return true;
        }
    }
}
