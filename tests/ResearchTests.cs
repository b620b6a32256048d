/*
 * Runs the game through scripted engine commands, such as new games, cell clicks, UI paths, typed
 * values and frame counts, and then checks the singleton managers and the UI objects those
 * commands change. The tests cover four areas: restoring ruins into working buildings, building
 * research in the atelier, material research in the foundry and its result rules, and the unlock
 * registry's defaults, events and save round trip. The helpers share one path. `NewGame` or
 * `Engine.NewGame` must run first so that the ruin, grid and managers exist. `OpenAtelier` then
 * turns the ruin into the atelier whose window the later clicks and text reads address.
 */
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace;
using Example;
using ModCore;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Audio;
using RensaTro.Items;
using RensaTro.SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ResearchTests
    {
        /// <summary>
        /// Path prefixes of the cloned window objects; each UI path is this prefix followed by a
        /// child's path, such as "Research/Unlock".
        /// </summary>
        private const string Atelier = "UI/Windows/ArchitectAtelierWindow(Clone)/";
        private const string Foundry = "UI/Windows/MaterialFoundryWindow(Clone)/";

        /// <summary>
        /// Loads the item's asset under the Items folder, duplicates its resource for the given
        /// material and pairs it with the count. Omitting the material gives
        /// `MaterialItemType.None`.
        /// </summary>
        private static ResourceRequirement Item(string key, int count, MaterialItemType material = null) =>
            new ResourceRequirement(Ui.Asset<ResourceDefinition>($"Assets/Adressables/Items/{key}.asset").InternalResource
                .DuplicateForMaterial(material ?? MaterialItemType.None), count);

        /// <summary>
        /// The count of 1 only serves to build the resource; what is counted is the amount of that
        /// resource, in that material, held in the building's input buffer.
        /// </summary>
        private static int Count(BaseBuilding building, string key, MaterialItemType material = null) =>
            building.GetInputBuffer().GetCount(Item(key, 1, material).InnerResource);

        /// <summary>A click on one of the building's cells (a turned building's cells lie on another side of its origin).</summary>
        private static void Click(BaseBuilding building)
        {
            // Scans the 9 by 9 square from GridX-4 to GridX+4 and GridZ-4 to GridZ+4. `First`
            // throws if no cell in that square holds the building.
            var cells = from x in Enumerable.Range(building.GridX - 4, 9) from z in Enumerable.Range(building.GridZ - 4, 9) select (x, z);
            var (cellX, cellZ) = cells.First(c => GridManager.GridBuilder.grid.GetGridObjectBuilding(c.x, c.z)?.Instance == building.gameObject);
            Engine.Click(cellX, cellZ);
        }

        /// <summary>
        /// Returns the text of every TMP_Text under the toast manager, so tests check membership
        /// with `Contains`.
        /// </summary>
        private static string[] Toasts() =>
            Commands.Find("Managers/ToastManager").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

        /// <summary>Whether the build menu's buildings category shows the building.</summary>
        private static bool Shown(string building) =>
            Commands.Find("UI/SideBar/BuildMenu/Groups").GetComponentsInChildren<GridObjectTooltipTrigger>().Any(g => g.header == building);

        private static void NewGame(params string[] options)
        {
            // Passes "Bob" and any menu commands given as options, such as a level choice, to the
            // engine's new game.
            Engine.NewGame("Bob", options);
            // Closes the welcome dialog that the new game shows, so later clicks reach the grid
            // and windows.
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
        }

        /// <summary>The atelier restored from its ruin, which got its goods and 10 logs more; its window open on the given tree slot.</summary>
        private static ArchitectAtelier OpenAtelier(int slot)
        {
            var ruin = Object.FindObjectOfType<ArchitectAtelierAbandoned>();
            // The ruin gets 30 oak logs and 10 coal. The first test expects 10 logs and 0 coal to
            // remain after restoring, so the restoration uses 20 logs and all 10 coal.
            ruin.GetInputBuffer().AddResources(new List<ResourceRequirement> { Item("Combined/Log", 30, MaterialItemType.Oak), Item("Coal", 10) });
            // The first click on the ruin's cell opens the ruin's window, which holds the Restore
            // button.
            Engine.Click(ruin.GridX, ruin.GridZ);
            Engine.Run("click UI/Windows/ArchitectAtelierAbandonedWindow(Clone)/Restore");
            // After the restore, the same cell holds the atelier, so this second click opens the
            // atelier's window.
            Engine.Click(ruin.GridX, ruin.GridZ);
            // The bracketed index picks which cloned research slot is selected, which decides the
            // research shown under "Research/".
            Engine.Run($"click {Atelier}Tree/Content/BuildingResearchSlot(Clone)[{slot}]");
            return GridManager.Instance.ArchitectAtelier;
        }

        /// <summary>
        /// `Single` throws unless exactly one expansion milestone has this title key.
        /// </summary>
        private static MilestoneDefinition Milestone(string name) =>
            MilestoneManager.Instance.GetMilestonesForCategory(MilestoneCategory.Expansion).Single(m => m.TitleKey == $"milestone_{name}_title");

        /// <summary>The ruin's goods restore the atelier in its place, with its id and the goods left over; Move is offered since.</summary>
        [Fact]
        public void DeliveredGoodsRestoreTheAtelierInPlaceOfItsRuin()
        {
            NewGame();
            var ruin = Object.FindObjectOfType<ArchitectAtelierAbandoned>();
            // No atelier is registered on the grid until the ruin is restored.
            Assert.Null(GridManager.Instance.ArchitectAtelier);
            var atelier = OpenAtelier(1);
            // The atelier takes over the ruin's id and grid cell.
            Assert.Equal((ruin._id, ruin.GridX, ruin.GridZ), (atelier._id, atelier.GridX, atelier.GridZ));
            Assert.Null(Object.FindObjectOfType<ArchitectAtelierAbandoned>());
            // 30 logs minus the 20 used leaves 10; 10 coal minus 10 leaves 0.
            Assert.Equal((10, 0), (Count(atelier, "Combined/Log", MaterialItemType.Oak), Count(atelier, "Coal")));
            Assert.True(Commands.Find(Atelier + "Header/Move").activeSelf);
        }

        /// <summary>
        /// The Woodsaw's research takes the atelier's logs and the gold, unlocks it, shows it in the build menu and its
        /// slot white, and tells the tutorial and the milestones.
        /// </summary>
        [Fact]
        public void ResearchTakesTheAteliersGoodsAndGoldAndTellsTheMenuTutorialAndMilestones()
        {
            NewGame();
            // Opens the buildings quick-select, so `Shown` can look for Woodsaw there before and
            // after the research.
            Engine.Run("key QuickSelectBuildings");
            // Puts the tutorial on "Tutorial04" through its load path, so the research can be seen
            // to advance the tutorial at the end.
            TutorialManager.Instance.OnLoad(new SaveData { currentTutorialName = "Tutorial04" });
            MilestoneManager.Instance.UnlockMilestone(Milestone("ten_buildings"));
            Assert.False(Shown("Woodsaw"));
            var atelier = OpenAtelier(3);
            Assert.Equal("Woodsaw", Engine.Text(Atelier + "Research/Title"));
            Engine.Run("click " + Atelier + "Research/Unlock");
            Assert.True(UnlockablesManager.Instance.HasUnlockedBuilding("Woodsaw"));
            // A new game starts with 15000 gold, as the next test's numbers show. Woodsaw's
            // research takes 500 of it, leaving 14500, and takes the atelier's 10 remaining oak
            // logs.
            Assert.Equal((14500, 0), (GoldHelper.GetGold(), Count(atelier, "Combined/Log", MaterialItemType.Oak)));
            Assert.True(Shown("Woodsaw"));
            var slot = Engine.Find<BuildingResearchUISlot>(Atelier + "Tree/Content/BuildingResearchSlot(Clone)[3]");
            // A finished research's slot shows the slot's `unlockedColor`.
            Assert.Equal(slot.unlockedColor, slot.GetComponent<Image>().color);
            Assert.Equal("Open for Trade 0/1", Engine.Text("UI/Tutorial/Window/Title"));
            Assert.True(Milestone("research_woodsaw").Achieved);
        }

        /// <summary>
        /// A research needs its prerequisite, the goods in the atelier and the gold; a refusal takes nothing and says why; a
        /// research plays its sound.
        /// </summary>
        [Fact]
        public void ResearchNeedsItsPrerequisiteTheGoodsAndTheGold()
        {
            NewGame();
            var atelier = OpenAtelier(5);
            Assert.Equal("Workbench", Engine.Text(Atelier + "Research/Title"));
            // Slot 5 (Workbench) cannot be unlocked yet, because its prerequisite research is not
            // done.
            Assert.False(Engine.Find<Button>(Atelier + "Research/Unlock").interactable);

            // Slot 2 is the MaterialFoundry research, which needs 10 coal and 1500 gold.
            Engine.Run($"click {Atelier}Tree/Content/BuildingResearchSlot(Clone)[2]");
            Assert.Equal(new[] { "Coal (<b>10</b>)", "Gold (<b>1500</b>)" }, Commands.Find(Atelier + "Research/Requirements")
                .GetComponentsInChildren<TMP_Text>().Select(t => t.text));
            // The restoration used all the atelier's coal, so this first attempt is refused for
            // missing goods.
            Engine.Run("click " + Atelier + "Research/Unlock");
            Assert.Contains("The atelier lacks the goods or you lack the gold for this research.", Toasts());
            atelier.GetInputBuffer().AddResource(Item("Coal", 10));
            // 15000 minus 14000 leaves 1000 gold, below the 1500 needed.
            GoldHelper.RemoveGold(14000);
            Engine.Run("click " + Atelier + "Research/Unlock");
            // A refusal keeps the 10 coal and the 1000 gold.
            Assert.Equal((false, 10, 1000), (UnlockablesManager.Instance.HasUnlockedBuilding("MaterialFoundry"), Count(atelier, "Coal"), GoldHelper.GetGold()));
            // With 1500 gold, the next attempt takes the 10 coal and all 1500 gold, leaving 0 of
            // each.
            GoldHelper.AddGold(500);
            Engine.Run("click " + Atelier + "Research/Unlock");
            Assert.Equal((true, 0, 0), (UnlockablesManager.Instance.HasUnlockedBuilding("MaterialFoundry"), Count(atelier, "Coal"), GoldHelper.GetGold()));
            Assert.Equal("building_research_complete", SoundManager.Instance.EffectsSource.clip.name);
        }

        /// <summary>A research with two prerequisites is drawn once under the first; the second joins it and draws no line to an empty place.</summary>
        [Fact]
        public void AResearchWithTwoPrerequisitesIsDrawnOnceAndJoinedToBoth()
        {
            NewGame();
            var unlocks = UnlockablesManager.Instance.buildingUnlocks;
            // Adds MaterialFoundry as a second prerequisite of Workbench on the registry's list
            // before the atelier window builds its tree.
            unlocks.Single(u => u.ItemToUnlock.Name == "Workbench").PrerequisiteResearches.Add(unlocks.Single(u => u.ItemToUnlock.Name == "MaterialFoundry"));
            OpenAtelier(1);
            var content = Commands.Find(Atelier + "Tree/Content").transform;
            var children = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name).ToList();
            // The tree still has 6 slot objects, so Workbench is drawn only once, together with 10
            // line objects.
            Assert.Equal((6, 10), (children.Count(n => n == "BuildingResearchSlot(Clone)"), children.Count(n => n == "ResearchLine(Clone)")));
        }

        /// <summary>
        /// A limited build refuses research on buildings outside its whitelist, such as
        /// MaterialFoundry, and marks them with the "NotInDemo" label, while Woodsaw stays open to
        /// research.
        /// </summary>
        [Fact]
        public void ALimitedBuildResearchesOnlyTheWhitelistedBuildings()
        {
            // `BuildFlags` is static. The flag is set before `NewGame` so the new game starts
            // limited, and it is cleared right after so later tests run without it.
            MenuParts.BuildFlags = new[] { "LimitedBuild=true" };
            NewGame();
            MenuParts.BuildFlags = new string[0];
            var atelier = OpenAtelier(2);
            // The coal is added so that the refusal below comes from the whitelist and not from
            // missing goods; the gold was not spent.
            atelier.GetInputBuffer().AddResource(Item("Coal", 10));
            Assert.True(Engine.Find<TMP_Text>(Atelier + "Research/NotInDemo").enabled);
            Engine.Run("click " + Atelier + "Research/Unlock");
            Assert.False(UnlockablesManager.Instance.HasUnlockedBuilding("MaterialFoundry"));

            Engine.Run($"click {Atelier}Tree/Content/BuildingResearchSlot(Clone)[3]");
            Assert.False(Engine.Find<TMP_Text>(Atelier + "Research/NotInDemo").enabled);
            Engine.Run("click " + Atelier + "Research/Unlock");
            Assert.True(UnlockablesManager.Instance.HasUnlockedBuilding("Woodsaw"));
        }

        /// <summary>Each level's shipment ruin stays while a good is missing, and its goods restore the working building as the grid's harbor.</summary>
        [Theory]
        [InlineData("Plains", typeof(HarborAbandoned), typeof(Harbor))]
        [InlineData("Desert", typeof(BazaarAbandoned), typeof(Bazaar))]
        [InlineData("SnowyPeaks", typeof(GondolaAbandoned), typeof(Gondola))]
        public void AShipmentRuinRestoresOnlyWithEveryGoodDelivered(string level, System.Type ruinType, System.Type restoredType)
        {
            NewGame($"click MainMenu/NewGamePanel/Level/{level}Frame/Holder/{level}");
            // The Bazaar and Gondola ruins are found as `HarborAbandoned`, so they derive from it.
            // `IsType` then checks the exact type for each level.
            var ruin = Object.FindObjectOfType<HarborAbandoned>();
            Assert.IsType(ruinType, ruin);
            // Each ruin type has its own window, named after the type.
            var window = $"UI/Windows/{ruinType.Name}Window(Clone)/";
            Click(ruin);
            var goods = Engine.Find<RequirementVisualizer>(window + "Requirements").ListItems.ToList();
            // Delivers every listed good in full except the last one, which is delivered one short
            // below.
            ruin.GetInputBuffer().AddResources(goods.Take(goods.Count - 1).ToList());
            ruin.GetInputBuffer().AddResource(new ResourceRequirement(goods.Last().InnerResource, goods.Last().Count - 1));
            Engine.Run("click " + window + "Restore");
            // With one unit missing, the restore is refused and no harbor is registered.
            Assert.Null(GridManager.Instance.Harbor);
            Assert.Contains("Deliver every good it needs before restoring it.", Toasts());

            // Adding 2 more puts the last good one unit over its requirement. That extra unit is
            // the 1 expected in the restored building's buffer.
            ruin.GetInputBuffer().AddResource(new ResourceRequirement(goods.Last().InnerResource, 2));
            Engine.Run("click " + window + "Restore");
            var harbor = GridManager.Instance.Harbor;
            Assert.IsType(restoredType, harbor);
            // The restored building takes over the ruin's id and grid cell.
            Assert.Equal((ruin._id, ruin.GridX, ruin.GridZ), (harbor._id, harbor.GridX, harbor.GridZ));
            Assert.Equal(1, harbor.GetInputBuffer().GetCount(goods.Last().InnerResource));
        }

        /// <summary>
        /// Copper ingots and coal chosen in the foundry's window are taken, the research waits for fuel, then runs its
        /// 20 ticks and unlocks iron with a toast.
        /// </summary>
        [Fact]
        public void TheFoundryResearchesSelectedMaterialsOnFuelledTicks()
        {
            NewGame();
            UnlockablesManager.Instance.UnlockGridItem("MaterialFoundry");
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Ui.Asset<IGridTypeDefinition>("Assets/Adressables/Buildings/MaterialFoundry.asset"), 0);
            // With the foundry selected for placement, this click places it at cell (101, 72).
            Engine.Click(101, 72);
            var foundry = GridManager.GridBuilder.grid.GetGridObjectBuilding(101, 72).Instance.GetComponent<MaterialFoundry>();
            // Pauses the game while it is stocked and the research is chosen; the second Pause
            // click unpauses it.
            Engine.Run("click UI/HUD/Pause");
            // 20 copper ingots and 9 coal are stocked; the research below chooses 18 ingots and 9
            // coal.
            foundry.GetInputBuffer().AddResources(new List<ResourceRequirement> { Item("Combined/Ingot", 20, MaterialItemType.Copper), Item("Coal", 9) });
            Engine.Click(101, 72);
            Engine.Run("click " + Foundry + "Materials/Alloy");
            Engine.Run("type " + Foundry + "Materials/First/Quantity/Amount 18");
            Engine.Run("set " + Foundry + "Materials/Second/Dropdown Coal");
            Engine.Run("type " + Foundry + "Materials/Second/Quantity/Amount 9");
            Engine.Run("click " + Foundry + "Research/Start");
            Engine.Run("click UI/HUD/Pause");
            // 20 minus 18 leaves 2 ingots, and all 9 coal are taken, so no coal is left to burn as
            // fuel.
            Assert.Equal((2, 0), (Count(foundry, "Combined/Ingot", MaterialItemType.Copper), Count(foundry, "Coal")));
            Assert.Equal("Researching...", Engine.Text(Foundry + "Research/Title"));
            Engine.Run("frames 300");
            // After 300 frames without fuel, all 20 ticks remain.
            Assert.Equal(20, MaterialResearchManager.Instance.TicksUntilCompletion(foundry._id));

            // One coal is enough fuel for the 1260 frames in which the research completes and
            // unlocks iron.
            foundry.GetInputBuffer().AddResource(Item("Coal", 1));
            Engine.Run("frames 1260");
            Assert.True(UnlockablesManager.Instance.HasUnlockedMaterial("Iron"));
            Assert.Contains("A new material was discovered!", Toasts());
            Assert.Equal("Iron", Engine.Text(Foundry + "Research/Title"));
        }

        /// <summary>
        /// Materials match a definition in its order and with its materials, anything else is the unknown research, which
        /// always fails; the amounts must be the same multiple of the definition's; then a roll of the seeded generator
        /// decides, with 10 points better odds a multiple (at best 90 in 100); an achieved material always succeeds.
        /// </summary>
        [Fact]
        public void MaterialsMatchTheirDefinitionAndTheAmountsAndARollDecide()
        {
            NewGame();
            var research = MaterialResearchManager.Instance;
            var foundry = System.Guid.NewGuid();
            // Starts the research, ends it at once and returns its result. This skips the ticks
            // and fuel that the foundry test runs through.
            MaterialResearchResult? Research(params ResourceRequirement[] ingredients)
            {
                research.StartResearch(foundry, ingredients.ToList());
                research.FinishResearch(foundry);
                return research.ResearchResult(foundry);
            }
            ResourceRequirement Copper(int count) => Item("Combined/Ingot", count, MaterialItemType.Copper);

            // The Iron definition is 2 copper ingots then 1 coal; the Gold definition is 3 iron
            // ingots then 1 ruby.
            Assert.Equal("Iron", research.StartResearch(foundry, new List<ResourceRequirement> { Copper(2), Item("Coal", 1) }).ItemToUnlock.Name);
            Assert.Equal("Gold", research.StartResearch(foundry, new List<ResourceRequirement> { Item("Combined/Ingot", 3, MaterialItemType.Iron), Item("Ruby", 1) }).ItemToUnlock.Name);
            // The same goods in reverse order, and silver ingots in place of copper, both match no
            // definition, so `StartResearch` returns null.
            Assert.Null(research.StartResearch(foundry, new List<ResourceRequirement> { Item("Coal", 1), Copper(2) }));
            Assert.Null(research.StartResearch(foundry, new List<ResourceRequirement> { Item("Combined/Ingot", 2, MaterialItemType.Silver), Item("Coal", 1) }));
            // A research that matches no definition reports `Failure`.
            Assert.Equal(MaterialResearchResult.Failure, Research(Item("Coal", 1), Copper(2)));
            // 3 copper is no multiple of 2, so the first amount fails.
            Assert.Equal(MaterialResearchResult.FailureAmountFirst, Research(Copper(3), Item("Coal", 1)));
            // 4 copper (twice) with 1 coal (once) fails on the second amount; 2 copper (once) with
            // 2 coal (twice) fails on the first.
            Assert.Equal(MaterialResearchResult.FailureAmountSecond, Research(Copper(4), Item("Coal", 1)));
            Assert.Equal(MaterialResearchResult.FailureAmountFirst, Research(Copper(2), Item("Coal", 2)));
            Assert.False(UnlockablesManager.Instance.HasUnlockedMaterial("Iron"));

            // Builds a generator with the same seed the test expects the manager to use, so each
            // expected roll matches the manager's.
            var rolls = new System.Random(GameOptionsManager.Instance.Options.Seed?.GetHashCode() ?? "SELVOVAN".GetHashCode());
            foreach (var multiple in new[] { 1, 1, 1, 2, 2, 9, 9, 9 })
            {
                // The threshold is max(10, 80 - 10 × multiple): 70 for multiple 1, 60 for multiple
                // 2 and 10 from multiple 7 up. For example, a roll of 65 succeeds at multiple 2
                // but not at multiple 1.
                var success = rolls.Next(0, 100) > System.Math.Max(10, 80 - 10 * multiple);
                Assert.Equal(MaterialResearchResult.FailureChance, Research(Copper(2 * multiple), Item("Coal", multiple)));
                // The roll's outcome is checked through whether iron is now unlocked.
                Assert.Equal(success, UnlockablesManager.Instance.HasUnlockedMaterial("Iron"));
                // Stops at the first success, because any later research would find iron already
                // known.
                if (success)
                    break;
            }
            Assert.True(UnlockablesManager.Instance.HasUnlockedMaterial("Iron"));
            // Researching an achieved material still records Iron as the last research and shows
            // the already-known toast.
            Research(Copper(2), Item("Coal", 1));
            Assert.Equal("Iron", research.LastResearch(foundry).ItemToUnlock.Name);
            Assert.Contains("This material is already known.", Toasts());
        }

        /// <summary>
        /// A new game has the atelier and the materials that need no research; each unlock raises its event once and marks
        /// its definition; the sets come back from a quick save.
        /// </summary>
        [Fact]
        public void TheRegistryStartsWithItsDefaultsRaisesOneEventAnUnlockAndKeepsItsSetsInTheSave()
        {
            Engine.NewGame();
            var unlocks = UnlockablesManager.Instance;
            // Takes the registry's save data straight after a new game.
            var start = (UnlockablesSaveData)unlocks.OnSave();
            Assert.Equal(new[] { "ArchitectAtelier" }, start.unlockedBuildings);
            // Sorted before comparing, because the saved materials are not checked in any given
            // order.
            Assert.Equal(new[] { "Bronze", "Copper", "None", "Oak", "RoseGold", "Silver" }, start.unlockedMaterials.OrderBy(m => m));
            Assert.Empty(start.unlockedItems);
            var raised = new List<string>();
            unlocks.newGridItemUnlocked += (_, _) => raised.Add("building");
            unlocks.newItemUnlocked += (_, _) => raised.Add("item");
            unlocks.newMaterialUnlocked += (_, _) => raised.Add("material");
            unlocks.newMarriageUnlocked += (_, _) => raised.Add("marriage");
            // Each unlock runs twice. Only the first run raises an event, so four names are
            // recorded in total, one per kind.
            foreach (var twice in new[] { 1, 2 })
            {
                unlocks.UnlockGridItem("Woodsaw");
                unlocks.UnlockItemBlueprint("item_broadsword");
                unlocks.UnlockMaterial("Iron");
                unlocks.UnlockMarriage("faction_east_princess");
            }
            Assert.Equal(new[] { "building", "item", "material", "marriage" }, raised);
            Assert.True(unlocks.buildingUnlocks.Single(b => b.ItemToUnlock.Name == "Woodsaw").Achieved);
            Assert.True(unlocks.GetMaterial("Iron").Achieved);
            Assert.True(unlocks.GetMarriageCandidate("faction_east_princess").Married);

            // After a quick save and reload, the registry instance is taken again, then its sets
            // and `Achieved` flags are checked.
            Engine.QuickSaveAndContinue();
            unlocks = UnlockablesManager.Instance;
            Assert.True(unlocks.HasUnlockedBuilding("Woodsaw") && unlocks.HasUnlockedItemBlueprint("item_broadsword") &&
                        unlocks.HasUnlockedMaterial("Iron") && unlocks.HasUnlockedMarriage("faction_east_princess"));
            Assert.True(unlocks.buildingUnlocks.Single(b => b.ItemToUnlock.Name == "Woodsaw").Achieved);
            Assert.True(unlocks.GetMaterial("Iron").Achieved);
            // Workbench was never unlocked and stays locked after the reload.
            Assert.False(unlocks.HasUnlockedBuilding("Workbench"));
        }
    }
}
