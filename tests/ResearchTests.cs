using System.Linq;
using DefaultNamespace;
using Example;
using ModCore;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ResearchTests
    {
        private const string Atelier = "UI/Windows/ArchitectAtelierWindow(Clone)/";
        private const string Ruin = "UI/Windows/ArchitectAtelierAbandonedWindow(Clone)/";

        private static ResourceRequirement Item(string key, int count, MaterialItemType material = null) =>
            new ResourceRequirement(Ui.Asset<ResourceDefinition>($"Assets/Adressables/Items/{key}.asset").InternalResource
                .DuplicateForMaterial(material ?? MaterialItemType.None), count);

        private static void Click(int x, int z)
        {
            Engine.Run($"point {x} {z}");
            Engine.Run("press InteractPrimary");
            Engine.Run("release InteractPrimary");
        }

        private static string[] Toasts() =>
            Commands.Find("Managers/ToastManager").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

        /// <summary>Whether the build menu's buildings category shows the building.</summary>
        private static bool Shown(string building) =>
            Commands.Find("UI/SideBar/BuildMenu/Groups").GetComponentsInChildren<GridObjectTooltipTrigger>().Any(g => g.header == building);

        /// <summary>A new game with the welcome dialog closed and the atelier's ruin restored from its delivered goods.</summary>
        private static ArchitectAtelier RestoredAtelier(System.Collections.Generic.List<ArchitectAtelierAbandoned> ruins = null, params string[] options)
        {
            Engine.NewGame("Bob", options);
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
            var ruin = Object.FindObjectOfType<ArchitectAtelierAbandoned>();
            ruins?.Add(ruin);
            ruin.GetInputBuffer().AddResources(new[] { Item("Combined/Log", 30, MaterialItemType.Oak), Item("Coal", 10) }.ToList());
            Click(ruin.GridX, ruin.GridZ);
            Engine.Run("click " + Ruin + "Restore");
            return GridManager.Instance.ArchitectAtelier;
        }

        /// <summary>J47: the ruin's goods restore the atelier in its place, with the same id and the goods left over.</summary>
        [Fact]
        public void DeliveredGoodsRestoreTheAtelierInPlaceOfItsRuin()
        {
            var ruins = new System.Collections.Generic.List<ArchitectAtelierAbandoned>();
            var atelier = RestoredAtelier(ruins);
            Assert.Equal((ruins[0]._id, ruins[0].GridX, ruins[0].GridZ), (atelier._id, atelier.GridX, atelier.GridZ));
            Assert.Null(Object.FindObjectOfType<ArchitectAtelierAbandoned>());
            Assert.Equal(10, atelier.GetInputBuffer().GetCount(Item("Combined/Log", 1, MaterialItemType.Oak).InnerResource));
        }

        /// <summary>J45: the Woodsaw's research takes the atelier's logs and the gold, unlocks it and shows it in the build menu.</summary>
        [Fact]
        public void ResearchTakesTheAteliersGoodsAndGoldAndTheBuildMenuShowsTheBuilding()
        {
            var atelier = RestoredAtelier();
            Engine.Run("key QuickSelectBuildings");
            Assert.False(Shown("Woodsaw"));
            Click(atelier.GridX, atelier.GridZ);
            Engine.Run("click " + Atelier + "Tree/Content/BuildingResearchSlot(Clone)[3]");
            Assert.Equal("Woodsaw", Engine.Find<TMP_Text>(Atelier + "Research/Title").text);
            Engine.Run("click " + Atelier + "Research/Unlock");
            Assert.True(UnlockablesManager.Instance.HasUnlockedBuilding("Woodsaw"));
            Assert.Equal(14500, GoldHelper.GetGold());
            Assert.Equal(0, atelier.GetInputBuffer().GetCount(Item("Combined/Log", 1, MaterialItemType.Oak).InnerResource));
            Assert.True(Shown("Woodsaw"));
        }

        /// <summary>J47: in the Desert the bazaar's ruin stays while a good is missing, and its goods restore a working bazaar.</summary>
        [Fact]
        public void TheBazaarsRuinRestoresOnlyWithEveryGoodDelivered()
        {
            Engine.NewGame("Bob", "click MainMenu/NewGamePanel/Level/DesertFrame/Holder/Desert");
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
            var ruin = Object.FindObjectOfType<BazaarAbandoned>();
            ruin.GetInputBuffer().AddResources(new[] { Item("Combined/Log", 30, MaterialItemType.Oak), Item("Coal", 20), Item("Ruby", 1) }.ToList());
            Click(ruin.GridX, ruin.GridZ);
            Engine.Run("click UI/Windows/BazaarAbandonedWindow(Clone)/Restore");
            Assert.Null(GridManager.Instance.Harbor);
            Assert.Contains("Deliver every good it needs before restoring it.", Toasts());
            ruin.GetInputBuffer().AddResource(Item("Ruby", 2));
            Engine.Run("click UI/Windows/BazaarAbandonedWindow(Clone)/Restore");
            var bazaar = GridManager.Instance.Harbor;
            Assert.IsType<Bazaar>(bazaar);
            Assert.Equal((ruin._id, ruin.GridX, ruin.GridZ), (bazaar._id, bazaar.GridX, bazaar.GridZ));
            Assert.Equal(1, bazaar.GetInputBuffer().GetCount(Item("Ruby", 1).InnerResource));
        }

        /// <summary>
        /// J46: two copper ingots and a coal researched at a fuelled foundry are consumed, the foundry works its ticks only
        /// with fuel, and iron is unlocked with a toast.
        /// </summary>
        [Fact]
        public void TheFoundryResearchesSelectedMaterialsOnFuelledTicks()
        {
            Engine.NewGame();
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
            UnlockablesManager.Instance.UnlockGridItem("MaterialFoundry");
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Ui.Asset<IGridTypeDefinition>("Assets/Adressables/Buildings/MaterialFoundry.asset"), 0);
            Click(101, 72);
            var foundry = GridManager.GridBuilder.grid.GetGridObjectBuilding(101, 72).Instance.GetComponent<MaterialFoundry>();
            foundry.GetInputBuffer().AddResources(new[] { Item("Combined/Ingot", 20, MaterialItemType.Copper), Item("Coal", 10) }.ToList());
            Click(101, 72);
            const string window = "UI/Windows/MaterialFoundryWindow(Clone)/";
            Engine.Run("click " + window + "Materials/Alloy");
            Engine.Run("set " + window + "Materials/First/Dropdown Copper Ingot");
            Engine.Run("type " + window + "Materials/First/Quantity/Amount 18");
            Engine.Run("set " + window + "Materials/Second/Dropdown Coal");
            Engine.Run("type " + window + "Materials/Second/Quantity/Amount 9");
            Engine.Run("click " + window + "Research/Start");
            Assert.Equal(2, foundry.GetInputBuffer().GetCount(Item("Combined/Ingot", 1, MaterialItemType.Copper).InnerResource));
            Engine.Run("frames 1260");
            Assert.Equal(0, MaterialResearchManager.Instance.TicksUntilCompletion(foundry._id));
            Assert.True(UnlockablesManager.Instance.HasUnlockedMaterial("Iron"));
            Assert.Contains("A new material was discovered!", Toasts());
        }

        /// <summary>
        /// J48: a new game has the atelier and the materials that need no research; each unlock raises its event once and marks
        /// its definition; the sets come back from a quick save.
        /// </summary>
        [Fact]
        public void TheRegistryStartsWithItsDefaultsRaisesOneEventAnUnlockAndKeepsItsSetsInTheSave()
        {
            Engine.NewGame();
            var unlocks = UnlockablesManager.Instance;
            var start = (UnlockablesSaveData)unlocks.OnSave();
            Assert.Equal(new[] { "ArchitectAtelier" }, start.unlockedBuildings);
            Assert.Equal(new[] { "Bronze", "Copper", "None", "Oak", "RoseGold", "Silver" }, start.unlockedMaterials.OrderBy(m => m));
            Assert.Empty(start.unlockedItems);
            var raised = new System.Collections.Generic.List<string>();
            unlocks.newGridItemUnlocked += (_, _) => raised.Add("building");
            unlocks.newItemUnlocked += (_, _) => raised.Add("item");
            unlocks.newMaterialUnlocked += (_, _) => raised.Add("material");
            unlocks.newMarriageUnlocked += (_, _) => raised.Add("marriage");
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

            Engine.Run("key QuickSave");
            Engine.Run("key Menu");
            Engine.Run("click UI/PauseMenu/Content/Main/MainMenu");
            Engine.Run("click MainMenu/Main/Continue");
            do
                Engine.Run("frames 1");
            while (LoadingScreenManager.Instance.loadingScreen.activeSelf);
            unlocks = UnlockablesManager.Instance;
            Assert.True(unlocks.HasUnlockedBuilding("Woodsaw") && unlocks.HasUnlockedItemBlueprint("item_broadsword") &&
                        unlocks.HasUnlockedMaterial("Iron") && unlocks.HasUnlockedMarriage("faction_east_princess"));
            Assert.True(unlocks.GetMaterial("Iron").Achieved);
            Assert.False(unlocks.HasUnlockedBuilding("Workbench"));
        }
    }
}
