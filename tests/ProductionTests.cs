/*
 * End-to-end tests of a running game's production, hiring, routes, wages and statistics, driven
 * through the same text commands a player's input would give. Each test starts a fresh game with
 * the private NewGame helper, which lays a dirt road from (96, 81) south to (96, 71). Buildings
 * are then placed on cells just east of that road, at x = 97, so that workers can reach them. Most
 * tests switch to Fast speed and run a number of frames, then read buffers, windows, toasts and
 * managers. The helpers below turn buffers and items into the display names the assertions
 * compare.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using ModCore;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using RensaTro.Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tests share game-wide state through managers reached by Instance and through static
    /// fields such as MenuParts.BuildFlags. The Engine helper's assembly attribute turns off
    /// parallel test runs, so each test sees only the state it built.
    /// </summary>
    public class ProductionTests
    {
        /// <summary>
        /// Prefix of the scene path that building, route and duplicate windows open under; it is
        /// joined with window and control names in the commands below.
        /// </summary>
        private const string Windows = "UI/Windows/";

        /// <summary>A new game with the welcome dialog closed and a road south of the recreation area, from (96, 81) to (96, 71), a cell short of the abandoned atelier.</summary>
        private static void NewGame()
        {
            Engine.NewGame();
            // The Confirmation Canvas holds the welcome dialog that a new game opens; it is closed
            // first, before the road is drawn.
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Ui.Asset<IGridTypeDefinition>("Assets/Adressables/Roads/DirtRoad.asset"), 0);
            // Pressing at one end and releasing at the other drags the road across the cells
            // between; with both ends at x = 96, it runs 81 - 71 + 1 = 11 cells.
            Engine.Run("point 96 81");
            Engine.Run("press InteractPrimary");
            Engine.Run("point 96 71");
            Engine.Run("release InteractPrimary");
            Engine.Run("key Menu");
        }

        /// <summary>
        /// Selects the building's asset for placement and clicks the cell to build it. It then
        /// reads the component back from the grid at that same cell. The cast throws if the asset
        /// builds a different BaseBuilding type than T.
        /// </summary>
        private static T Place<T>(string name, int x, int z) where T : BaseBuilding
        {
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Ui.Asset<IGridTypeDefinition>($"Assets/Adressables/Buildings/{name}.asset"), 0);
            Engine.Click(x, z);
            return (T)GridManager.GridBuilder.grid.GetGridObjectBuilding(x, z).Instance.GetComponent<BaseBuilding>();
        }

        /// <summary>Eight ticks a second, as the HUD's speed button gives after three clicks.</summary>
        private static void Fast()
        {
            // Each click moves the HUD's speed button on by one step; three clicks from the start
            // of a game reach the fastest speed.
            for (var i = 0; i < 3; i++)
                Engine.Run("click UI/HUD/Speed");
        }

        /// <summary>
        /// Builds a requirement for count items from an item asset's key, copied for one material;
        /// with no material given, MaterialItemType.None is used. Keys under Combined/ are the ones
        /// the tests pair with a metal or wood, such as Combined/Ingot with Copper.
        /// </summary>
        private static ResourceRequirement Item(string key, int count, MaterialItemType material = null) =>
            new ResourceRequirement(Ui.Asset<ResourceDefinition>($"Assets/Adressables/Items/{key}.asset").InternalResource
                .DuplicateForMaterial(material ?? MaterialItemType.None), count);

        /// <summary>
        /// Uses the first material id of the item, so a copper ingot reads "Copper Ingot". The
        /// order of the entries follows GetAsList.
        /// </summary>
        private static string Name(ResourceBase item) => item.GetResourceKey(item.MaterialItemTypeIds.First()).Localised;

        /// <summary>A buffer as "count name" entries, e.g. "2 Copper Ingot, 1 Coal".</summary>
        private static string Contents(ResourceManager buffer) =>
            string.Join(", ", buffer.GetAsList().Select(r => $"{r.Count} {Name(r.InnerResource)}"));

        /// <summary>
        /// Reads every TMP_Text under the ToastManager, so messages shown earlier in the test stay
        /// in the list; Last() gives the newest of them.
        /// </summary>
        private static string[] Toasts() =>
            Commands.Find("Managers/ToastManager").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

        /// <summary>The sprite the building's status message shows, or null while it is hidden.</summary>
        private static string Status(BaseBuilding building)
        {
            // Passing true includes inactive children, so the message is found even while hidden;
            // First throws if the building has no such child.
            var message = building.GetComponentsInChildren<Image>(true).First(i => i.name == "BuildingStatusMessage(Clone)");
            return message.gameObject.activeSelf ? message.sprite.name : null;
        }

        /// <summary>
        /// Workers who have somewhere to go but are not inside any building, that is, those walking
        /// at that moment.
        /// </summary>
        private static WorkerController[] Walkers() =>
            Object.FindObjectsOfType<WorkerController>().Where(w => w.targets.Any() && w.currentBuilding == null).ToArray();

        [Fact]
        public void AGeneratorAndAKilnRunOnTicks_TheirStatusFollowsWorkersFuelAndStorage_StatsCountWhatWasMade()
        {
            // The quarry is at (97, 79) and the kiln at (97, 76), both next to the road. After 60
            // frames at the starting speed, no worker has reached either of them yet.
            NewGame();
            var quarry = Place<Quarry>("Quarry", 97, 79);
            var kiln = Place<Kiln>("Kiln", 97, 76);
            Engine.Run("frames 60");
            Assert.Equal("worker_missing", Status(quarry));
            Assert.Equal("worker_missing", Status(kiln));

            // At Fast speed, workers arrive and the quarry runs with no status shown. The kiln
            // shows heatsource_missing because it has been given no fuel.
            Fast();
            Engine.Run("frames 240");
            Assert.Null(Status(quarry));
            Assert.Equal("heatsource_missing", Status(kiln));
            // Nothing moves the quarry's output and nothing else is made, so its created count,
            // its output total and the all-time total must all be the same number.
            var made = ItemStatsManager.Instance.GetStatsForBuilding(quarry._id).ItemsCreated;
            Assert.True(made >= 2);
            Assert.Equal(made, quarry.GetOutputBuffer().GetTotalCount());
            Assert.Equal(made, ItemStatsManager.Instance.GetAllTimeTotalAmount());

            // Three oak logs and one coal go into the kiln. After 120 frames, two charcoal have
            // been made and one log is left over.
            kiln.GetInputBuffer().AddResources(new List<ResourceRequirement> { Item("Combined/Log", 3, MaterialItemType.Oak), Item("Coal", 1) });
            Engine.Run("frames 120");
            Assert.Equal("2 Charcoal", Contents(kiln.GetOutputBuffer()));
            Assert.Equal("1 Oak Log", Contents(kiln.GetInputBuffer()));
            Assert.Equal(2, ItemStatsManager.Instance.GetCurrentStat(Item("Charcoal", 1).InnerResource));

            // AddResource returns false once the output buffer is full; the empty loop runs until
            // then. The next few frames must then switch the status to storage_missing.
            while (kiln.GetOutputBuffer().AddResource(Item("Charcoal", 1)))
            {
            }
            Engine.Run("frames 10");
            Assert.Equal("storage_missing", Status(kiln));
        }

        [Fact]
        public void AStationsWindowChangesItsRecipeInputsOptionalsAndName_TheBuildingAndItsSaveDataKeepThem()
        {
            NewGame();
            // The forge is at (97, 79) and the jeweller at (97, 76). Clicking the forge's cell
            // opens its window, and its recipe dropdown starts on Copper Blade.
            var forge = Place<ForgeStation>("ForgeStation", 97, 79);
            var jeweller = Place<JewelryStation>("JewelryStation", 97, 76);
            Engine.Click(97, 79);
            Assert.Equal("Copper Blade", Engine.Text(Windows + "ForgeWindow(Clone)/Craft/Recipe/Dropdown/Label"));

            // The second input slot is picked with the [1] suffix. The path is quoted because it
            // contains spaces, so that the command takes it as one argument.
            Engine.Run($"set {Windows}ForgeWindow(Clone)/Craft/Recipe/Dropdown Silver Blade");
            Engine.Run($"set \"{Windows}ForgeWindow(Clone)/Craft/Inputs/SelectableInventorySlot(Clone)[1]/Dropdown\" Silver Ingot");
            Engine.Run($"type {Windows}ForgeWindow(Clone)/Header/CustomTitle Big Forge");
            Assert.Equal("Silver Blade", Name(forge.SelectedRecipe.InternalResource));
            Assert.Equal("Silver Ingot", Name(forge.SelectedAcceptedInputs[0]));
            Assert.Equal("Big Forge", forge.Name);
            // The save data must carry the custom name and the chosen recipe, not only the live
            // building.
            var saved = forge.OnSave();
            Assert.Equal("Big Forge", saved.Name);
            Assert.Equal("Silver Blade", Name(saved.CurrentRecipe));

            Engine.Click(97, 76);
            Engine.Run($"set {Windows}JewelryStationWindow(Clone)/Craft/Gem1/Dropdown Ruby");
            Engine.Run($"set {Windows}JewelryStationWindow(Clone)/Craft/Gem2/Dropdown Diamond");
            // The gems picked in the two dropdowns become the optional resources, listed in
            // dropdown order.
            Assert.Equal(new[] { "Ruby", "Diamond" }, jeweller.RequiredOptionalResources.Keys.Select(Name));
            jeweller.GetInputBuffer().AddResources(new List<ResourceRequirement>
                { Item("Combined/Ingot", 1, MaterialItemType.Copper), Item("Ruby", 1), Item("Diamond", 1) });
            Fast();
            Engine.Run("frames 240");
            // Single throws unless exactly one kind of item was made. The ring's components list
            // the ingot and then both chosen gems.
            var ring = jeweller.GetOutputBuffer().GetAsList().Single().InnerResource;
            Assert.Equal("Copper Ring", Name(ring));
            Assert.Equal(new[] { "Copper Ingot", "Ruby", "Diamond" }, ring.Components.Select(Name));
        }

        [Fact]
        public void TheAlloyStationMakesBronzeFromTwoCopperAndOneSilverIngot_AMixThatFitsNoRecipeGivesAFailedAlloy()
        {
            NewGame();
            var alloy = Place<AlloyStation>("AlloyStation", 97, 79);
            // Both inputs start at one each, so one copper and one silver ingot (1:1) fit no
            // recipe. After 180 frames, the station has made a Failed Alloy.
            Engine.Click(97, 79);
            Engine.Run($"set {Windows}AlloyStationWindow(Clone)/Craft/Input1/Dropdown Copper Ingot");
            Engine.Run($"set {Windows}AlloyStationWindow(Clone)/Craft/Input2/Dropdown Silver Ingot");
            alloy.GetInputBuffer().AddResources(new List<ResourceRequirement>
                { Item("Combined/Ingot", 1, MaterialItemType.Copper), Item("Combined/Ingot", 1, MaterialItemType.Silver) });
            Fast();
            Engine.Run("frames 180");
            Assert.Equal("1 Failed Alloy", Contents(alloy.GetOutputBuffer()));

            // Increase1 raises the first input's quantity from 1 to 2. The 2:1 mix of copper and
            // silver then gives a Bronze Ingot and uses up the whole input buffer.
            Engine.Run($"click {Windows}AlloyStationWindow(Clone)/Craft/Increase1");
            Assert.Equal(2, alloy.input1Quantity);
            alloy.GetInputBuffer().AddResources(new List<ResourceRequirement>
                { Item("Combined/Ingot", 2, MaterialItemType.Copper), Item("Combined/Ingot", 1, MaterialItemType.Silver) });
            Engine.Run("frames 120");
            Assert.Equal("1 Failed Alloy, 1 Bronze Ingot", Contents(alloy.GetOutputBuffer()));
            Assert.False(alloy.GetInputBuffer().HasItems());
        }

        [Fact]
        public void AlloyRecipesMatchEitherOrderAndExactCounts_IdenticalInputsStartNothing()
        {
            NewGame();
            // Gold is unlocked first so that a gold ingot can be chosen as an input.
            UnlockablesManager.Instance.UnlockMaterial("Gold");
            var alloy = Place<AlloyStation>("AlloyStation", 97, 79);
            Fast();
            Engine.Run("frames 120");
            var gold = Item("Combined/Ingot", 2, MaterialItemType.Gold);
            var copper = Item("Combined/Ingot", 1, MaterialItemType.Copper);
            alloy.GetInputBuffer().AddResources(new List<ResourceRequirement> { gold, copper });
            // No input has been chosen on this station yet, so after 60 frames the two gold ingots
            // and one copper ingot are all still in the buffer.
            Engine.Run("frames 60");
            Assert.Equal("2 Gold Ingot, 1 Copper Ingot", Contents(alloy.GetInputBuffer()));
            // Builds an ingot of several materials, so that the same materials in a different
            // order can be compared.
            ResourceBase Mixed(params long[] materials) => new(materials.ToList(), ItemType.Ingot, SpecificItemType.None);
            var inputs = new ResourceManager();
            inputs.AddResource(new ResourceRequirement(Mixed(MaterialItemType.Gold, MaterialItemType.Copper), 1));
            // The buffer's count for the reversed order (Copper, Gold) must find the item added as
            // (Gold, Copper).
            Assert.Equal(1, inputs.GetCount(Mixed(MaterialItemType.Copper, MaterialItemType.Gold)));

            // With two gold and one copper chosen, the buffer's exact counts match, and the
            // station gives Rose Gold.
            alloy.SetInput1(gold.InnerResource);
            alloy.SetInput1Quantity(2);
            alloy.SetInput2(copper.InnerResource);
            Engine.Run("frames 120");
            Assert.Equal("1 Rose Gold Ingot", Contents(alloy.GetOutputBuffer()));

            // Three gold against one copper is set as the quantity, so the mix is 3:1. That fits
            // no recipe, and the result is a Failed Alloy.
            alloy.GetInputBuffer().AddResources(new List<ResourceRequirement> { Item("Combined/Ingot", 3, MaterialItemType.Gold), copper });
            alloy.SetInput1Quantity(3);
            Engine.Run("frames 120");
            Assert.Equal("1 Rose Gold Ingot, 1 Failed Alloy", Contents(alloy.GetOutputBuffer()));
        }

        [Fact]
        public void TheRecyclingStationNeedsFuel_ThenGivesAScrapForEachMetalLeafOfAnItem()
        {
            NewGame();
            var recycling = Place<RecyclingStation>("RecyclingStation", 97, 79);
            // A copper blade made of two copper ingots and an oak grip make up a sword. The ring
            // is silver, made of one silver ingot and a ruby.
            var blade = Item("Combined/Blade", 1, MaterialItemType.Copper).InnerResource;
            blade.AddComponent(Item("Combined/Ingot", 1, MaterialItemType.Copper).InnerResource, 2);
            var sword = Item("Sword", 1).InnerResource;
            sword.AddComponent(blade, 1);
            sword.AddComponent(Item("Combined/Grip", 1, MaterialItemType.Oak).InnerResource, 1);
            // The checks here, before recycling starts, compare the loaded Sword asset with a
            // fresh sword. They also check that AddComponent stores the very instance it is given,
            // and that two sprite lookups for the same key return the same object.
            var loaded = Ui.Asset<ResourceDefinition>("Assets/Adressables/Items/Sword.asset").InternalResource;
            Assert.True(loaded.IsSameTypeAndComponents(Item("Sword", 1).InnerResource));
            var made = new ResourceBase();
            made.AddComponent(blade);
            Assert.Same(blade, made.Components.Single());
            Assert.Same(blade.GetResourceKey(MaterialItemType.Copper).Sprite, blade.GetResourceKey(MaterialItemType.Copper).Sprite);
            var ring = Item("Combined/Ring", 1, MaterialItemType.Silver).InnerResource;
            ring.AddComponent(Item("Combined/Ingot", 1, MaterialItemType.Silver).InnerResource, 1);
            ring.AddComponent(Item("Ruby", 1).InnerResource, 1);
            recycling.GetInputBuffer().AddResources(new List<ResourceRequirement> { new(sword, 1), new(ring, 1) });
            Fast();
            // Without fuel, 240 frames at Fast change nothing: the output stays empty and both
            // items stay in the input.
            Engine.Run("frames 240");
            Assert.False(recycling.GetOutputBuffer().HasItems());
            Assert.Equal("1 Sword, 1 Silver Ring", Contents(recycling.GetInputBuffer()));

            // Once coal is added, the two copper ingots inside the blade give 2 Copper Scrap and
            // the ring's ingot gives 1 Silver Scrap. The oak grip and the ruby give none. Input
            // and progress buffers both end empty.
            recycling.GetInputBuffer().AddResource(Item("Coal", 1));
            Engine.Run("frames 120");
            Assert.Equal("2 Copper Scrap, 1 Silver Scrap", Contents(recycling.GetOutputBuffer()));
            Assert.False(recycling.GetInputBuffer().HasItems() || recycling.GetProgressBuffer().HasItems());
        }

        [Fact]
        public void HiringFromTheHudTheKeyAndTheRecreationAreaCostsTheWorkerPrice_FiringRemovesAnIdleWorker()
        {
            NewGame();
            // Three hires, one each from the HUD button, the key and the recreation area window at
            // (93, 82). Each costs 175, so gold drops by 3 × 175 = 525 and the count goes from 5
            // workers to 8.
            var gold = GoldHelper.GetGold();
            Engine.Run("click UI/HUD/Hire");
            Engine.Run("key QuickHireWorker");
            Engine.Click(93, 82);
            Engine.Run($"click {Windows}RecreationAreaWindow(Clone)/Hire");
            Assert.Equal(gold - 3 * 175, GoldHelper.GetGold());
            Assert.Equal((8, 8), WorkerManager.Instance.GetWorkers());
            Assert.Equal(8, Object.FindObjectOfType<RecreationArea>().arrivedWorkers.Count);

            // Firing from the window leaves 7 workers. The HUD shows 7/7, and only 7 worker
            // objects are left in the scene.
            Engine.Run($"click {Windows}RecreationAreaWindow(Clone)/Fire");
            Assert.Equal((7, 7), WorkerManager.Instance.GetWorkers());
            Assert.Equal(7, Object.FindObjectsOfType<WorkerController>().Length);
            Assert.Equal("7/7", Engine.Text("UI/HUD/Workers/Amount"));
        }

        [Theory]
        [InlineData(false, 25)]
        [InlineData(true, 50)]
        public void ARecreationAreaHoldsTwentyFiveWorkersOrFiftyInALimitedBuild_MoreAreRefusedForFree(bool limited, int cap)
        {
            // BuildFlags is read while the new game starts, then reset at once so that later tests
            // start without the flag.
            MenuParts.BuildFlags = limited ? new[] { "LimitedBuild=true" } : new string[0];
            NewGame();
            MenuParts.BuildFlags = new string[0];
            // A new game starts with 5 workers, so this loop hires until the cap is reached. The
            // next hire is refused, keeps the gold and shows the no-room toast.
            for (var i = 5; i < cap; i++)
                Engine.Run("key QuickHireWorker");
            var gold = GoldHelper.GetGold();
            Engine.Run("key QuickHireWorker");
            Assert.Equal(cap, WorkerManager.Instance.GetHiredWorkers());
            Assert.Equal(gold, GoldHelper.GetGold());
            Assert.Contains("No room for more workers. Build another recreation area.", Toasts());

            // Leaves 100 gold, which is less than the 175 a hire costs in the hire test. After one
            // worker is fired there is room again, but the hire now fails for lack of gold.
            GoldHelper.RemoveGold(GoldHelper.GetGold() - 100);
            WorkerManager.Instance.FireWorker(Object.FindObjectOfType<RecreationArea>());
            Engine.Run("key QuickHireWorker");
            Assert.Equal(cap - 1, WorkerManager.Instance.GetHiredWorkers());
            Assert.Contains("Not enough gold to hire a worker.", Toasts());
        }

        [Fact]
        public void APlacedStationGetsTheNearestFreeWorkerWhoWalksTheRoad_DeletingItSendsHimBack()
        {
            NewGame();
            // The mine at (97, 70) is promised one worker as soon as it is placed. The pair drops
            // from (5, 5) to (4, 5), while the second number stays at 5.
            var mine = Place<Mine>("Mine", 97, 70);
            Assert.Equal(1, mine.PromisedWorkers);
            Assert.Equal((4, 5), WorkerManager.Instance.GetWorkers());
            Fast();
            Engine.Run("frames 30");
            // Single throws unless exactly one worker is on his way; he must be the one assigned
            // to the mine.
            var walker = Walkers().Single();
            Assert.Same(mine, walker.assginedToBuilding);
            Engine.Run("frames 60");
            // Partway through the walk, he is centred on the road column at x = 96.5 and south of
            // the recreation area's z = 81.
            Assert.Equal(96.5f, walker.transform.position.x);
            Assert.True(walker.transform.position.z < 81);
            Engine.Run("frames 60");
            Assert.Equal(new[] { walker }, mine.arrivedWorkers);
            Assert.Equal(0, mine.PromisedWorkers);

            // A right-click opens the radial menu; its second option, with a confirmation, deletes
            // the mine. The worker is released at once, giving (5, 5), and is back in the
            // recreation area 120 frames later.
            Engine.Run("point 97 70");
            Engine.Run("press InteractSecondary");
            Engine.Run("release InteractSecondary");
            Engine.Run("click UI/RadialMenu/Option(Clone)[1]");
            Engine.Run("click Confirmation Canvas/Dialog(Clone)/Confirm");
            Assert.Empty(mine.arrivedWorkers);
            Assert.Equal((5, 5), WorkerManager.Instance.GetWorkers());
            Engine.Run("frames 120");
            Assert.Same(Object.FindObjectOfType<RecreationArea>(), walker.currentBuilding);
        }

        [Fact]
        public void ClickingAWalkingWorkerShowsHisPanelAndTheCameraFollows_BootSendsHimToARecreationArea()
        {
            NewGame();
            var quarry = Place<Quarry>("Quarry", 97, 70);
            Fast();
            Engine.Run("frames 60");
            var walker = Walkers().Single();
            var position = walker.transform.position;
            // The walker's position is truncated to a cell so that the click lands on him while he
            // is walking.
            Engine.Run($"point {(int)position.x} {(int)position.z}");
            Engine.Run("press InteractPrimary");
            Engine.Run("release InteractPrimary");
            Assert.True(WorkerAttributeUI.Instance.IsOpen());
            Assert.Equal(walker.Id, WorkerAttributeUI.Instance.openWorkerId);
            Assert.EndsWith(walker.name, Engine.Text("UI/WorkerPanel/Content/Name"));
            var camera = Object.FindObjectOfType<CameraController>();
            // Opening the worker's panel makes the camera follow his transform; closing the panel
            // at the end clears that target.
            Assert.Same(walker.transform, camera.targetFollow);

            // Paused, so that the quarry does not take him back on the next tick.
            Engine.Run("click UI/HUD/Pause");
            Engine.Run("click UI/WorkerPanel/Content/Boot");
            Engine.Run("click Confirmation Canvas/Dialog(Clone)/Confirm");
            // After the boot is confirmed, he is assigned back to the recreation area, and the
            // quarry again wants a worker.
            Assert.Same(Object.FindObjectOfType<RecreationArea>(), walker.assginedToBuilding);
            Assert.True(quarry.NeedsMoreWorkers);
            Engine.Run("click UI/WorkerPanel/Content/Close");
            Assert.Null(camera.targetFollow);
        }

        /// <summary>Opens the building's window there, then its new-route window, and picks the second step's building.</summary>
        private static void NewRoute(int x, int z, string window, string to)
        {
            // Closing the building's window leaves the new-route window open, where step 1 is
            // already the building clicked. Step 2's building is picked by its display name.
            Engine.Click(x, z);
            Engine.Run($"click {Windows}{window}/Header/NewRoute");
            Engine.Run($"click {Windows}{window}/Header/Close");
            Engine.Run($"set {Windows}NewRouteWindow(Clone)/Steps/RouteStep[2]/Building {to}");
        }

        [Fact]
        public void ARouteFromAWindowCarriesItsItem_ItIsEditedPausedDuplicatedAndDeleted()
        {
            NewGame();
            var quarry = Place<Quarry>("Quarry", 97, 79);
            // The quarry is at (97, 79) and the kiln at (97, 73), both along the road.
            var kiln = Place<Kiln>("Kiln", 97, 73);
            // Coal in stock, whatever the quarry's weighted draws bring.
            quarry.GetOutputBuffer().AddResource(Item("Coal", 4));
            Fast();
            NewRoute(97, 79, "QuarryWindow(Clone)", "Kiln");
            Engine.Run($"set {Windows}NewRouteWindow(Clone)/Steps/RouteStep[1]/Item/Dropdown Coal");
            // The name field is filled in from the two steps' building names.
            Assert.Equal("Quarry -> Kiln", Commands.Find(Windows + "NewRouteWindow(Clone)/Name").GetComponent<TMP_InputField>().text);
            Engine.Run($"click {Windows}NewRouteWindow(Clone)/Finish");
            var route = RouteManager.Instance.GetAllRoutes().Single();
            Assert.Equal(new[] { quarry._id, kiln._id }, route.Steps.Select(s => s.BuildingId));
            Assert.Equal("Coal", Name(route.Steps[0].ItemToCarry));
            // Three of the five workers are taken by the time the route is finished.
            Assert.Equal((2, 5), WorkerManager.Instance.GetWorkers());

            Engine.Run("frames 400");
            // The carried coal may be counted in the kiln's input or in its fuel buffer, so the
            // two are added together.
            Assert.True(kiln.GetInputBuffer().GetTotalCount() + kiln.GetFuelBuffer().GetTotalCount() >= 2);
            Assert.True(route.Steps[0].LastRouteStepResult == RouteStepResult.Success);

            Engine.Click(97, 79);
            Engine.Run($"click {Windows}QuarryWindow(Clone)/Tabs/Routes");
            Assert.Equal("Quarry -> Kiln", Engine.Text(Windows + "QuarryWindow(Clone)/Routes/List/RouteSummary(Clone)/Name"));
            Engine.Run($"click {Windows}QuarryWindow(Clone)/Routes/List/RouteSummary(Clone)/Edit");
            Assert.Equal("Edit route", Engine.Text(Windows + "NewRouteWindow(Clone)/Title"));
            // The duplicate gets its own name and keeps the same building steps. Paused is then
            // set on the route being edited, before Finish saves it.
            Engine.Run($"click {Windows}NewRouteWindow(Clone)/Duplicate");
            Engine.Run($"type {Windows}DuplicateRouteWindow(Clone)/Name Coal run 2");
            Engine.Run($"click {Windows}DuplicateRouteWindow(Clone)/Finish");
            Engine.Run($"click {Windows}NewRouteWindow(Clone)/Paused");
            Engine.Run($"click {Windows}NewRouteWindow(Clone)/Finish");
            Assert.True(route.Paused);
            var copy = RouteManager.Instance.GetAllRoutes().Single(r => r != route);
            Assert.Equal("Coal run 2", copy.Name);
            Assert.Equal(route.Steps.Select(s => s.BuildingId), copy.Steps.Select(s => s.BuildingId));
            // After 200 more frames, the paused route is still listed among the paused routes.
            Engine.Run("frames 200");
            Assert.Contains(route, RouteManager.Instance.GetAllPausedRoutes());

            // [2] is the second route summary in the list, the duplicate; deleting it marks it
            // Deleted and shows a toast with its name.
            Engine.Run($"click {Windows}QuarryWindow(Clone)/Routes/List/RouteSummary(Clone)[2]/Delete");
            Assert.Contains("Route deleted: Coal run 2", Toasts());
            Assert.True(copy.Deleted);
        }

        [Fact]
        public void ARouteWithoutANameWithOneStepOrWithoutARoadIsRefused()
        {
            NewGame();
            Place<Quarry>("Quarry", 97, 79);
            // The crate at (104, 75) is away from the road, so no estimate can be made and the
            // window shows "/".
            Place<StorageCrate>("StorageCrate", 104, 75);
            const string window = Windows + "NewRouteWindow(Clone)";
            NewRoute(97, 79, "QuarryWindow(Clone)", "Storage Crate");
            Assert.Equal("/", Engine.Text(window + "/EstimatedTime"));
            Engine.Run($"click {window}/Finish");
            Assert.Equal("No road connects these buildings.", Toasts().Last());

            // Typing with no text clears the name, so the next Finish is refused for the missing
            // name.
            Engine.Run($"type {window}/Name");
            Engine.Run($"click {window}/Finish");
            Assert.Equal("The route needs a name.", Toasts().Last());
            Engine.Run($"type {window}/Name Lonely");
            Engine.Run($"click {window}/Steps/RouteStep[2]/Remove");
            Engine.Run($"click {window}/Finish");
            Assert.Equal("A route needs at least two steps.", Toasts().Last());
            // None of the three refusals creates a route, and the window stays open each time.
            Assert.Empty(RouteManager.Instance.GetAllRoutes());
            Assert.NotNull(GameObject.Find("NewRouteWindow(Clone)"));
        }

        [Fact]
        public void EachMidnightPaysTheWages_WhenTheGoldIsShortTheGameIsOverAndItsButtonLeadsToTheMenu()
        {
            NewGame();
            var dayNight = Object.FindObjectOfType<DayNightManager>();
            // Exactly 125 gold is left, 5 × 25, the amount the first midnight's wages toast shows.
            // SetHour(23) puts the clock an hour before midnight. 780 frames is 13 s at the fixed
            // 1/60 s frame step.
            GoldHelper.RemoveGold(GoldHelper.GetGold() - 5 * 25);
            dayNight.SetHour(23);
            Engine.Run("frames 780");
            Assert.Equal(2, dayNight.DayNumber);
            Assert.Equal(0, GoldHelper.GetGold());
            Assert.Contains("Wages paid (125<sprite=0>)", Toasts());
            Assert.False(Commands.Find("UI/GameOver").activeSelf);

            // At the second midnight no gold is left to pay, so the game-over screen opens and
            // timeScale is set to 0.
            dayNight.SetHour(23);
            Engine.Run("frames 780");
            Assert.True(Commands.Find("UI/GameOver").activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("3", Engine.Text("UI/GameOver/Stats/Workstations"));
            // The road from (96, 81) to (96, 71) covers 11 cells.
            Assert.Equal("11", Engine.Text("UI/GameOver/Stats/Roads"));
            Engine.Run("click UI/GameOver/MainMenu");
            Engine.Run("frames 30");
            Assert.True(Commands.Find("MainMenu/Main").activeInHierarchy);
        }

        [Fact]
        public void TheStatisticsTabShowsProductionRevenueAndWorkerCost_RefreshedOnTicks()
        {
            NewGame();
            Place<Quarry>("Quarry", 97, 79);
            Engine.Click(97, 79);
            const string stats = Windows + "QuarryWindow(Clone)/Stats";
            Engine.Run($"click {Windows}QuarryWindow(Clone)/Tabs/Stats");
            // Before the quarry has made anything, the Stats tab shows its NoStats panel, and the
            // Craft panel is hidden.
            Assert.True(Commands.Find(stats + "/NoStats").activeSelf);
            Assert.False(Commands.Find(Windows + "QuarryWindow(Clone)/Craft").activeSelf);

            Fast();
            Engine.Run("frames 300");
            Assert.False(Commands.Find(stats + "/NoStats").activeSelf);
            var made = int.Parse(Engine.Text(stats + "/ItemsCreated/Value"));
            Assert.True(made >= 3);
            Assert.Equal("6", Engine.Text(stats + "/AverageTicks/Value"));
            // 0.17 is 1/6 items per tick rounded to two places, which matches the 6-tick average.
            Assert.Equal("0.17", Engine.Text(stats + "/ItemsPerTick/Value"));
            Assert.Equal("<sprite=0>-0.08", Engine.Text(stats + "/WorkerCost/Value"));
            Assert.StartsWith("<sprite=0>", Engine.Text(stats + "/GoldPerTick/Value"));
            Engine.Run("frames 60");
            // Sixty more frames must raise the created count shown, so the tab is refreshed while
            // it stays open.
            Assert.True(int.Parse(Engine.Text(stats + "/ItemsCreated/Value")) > made);
        }

        [Fact]
        public void AHeatRecipeProgressesOnlyWhileFuelBurns_FuelIsTakenFromTheInputsAndSpentPerProgressTick()
        {
            NewGame();
            var forge = Place<ForgeStation>("ForgeStation", 97, 79);
            Fast();
            Engine.Run("frames 120");
            forge.GetInputBuffer().AddResource(Item("Combined/Ingot", 2, MaterialItemType.Copper));
            Engine.Run("frames 60");
            // The ingots start a recipe, but with no fuel the tick count stays at 0 and the status
            // is heatsource_missing.
            Assert.NotNull(forge.CurrentlyCraftingRecipe);
            Assert.Equal(0, forge.tickCount);
            Assert.Equal("heatsource_missing", Status(forge));

            forge.GetInputBuffer().AddResource(Item("Charcoal", 1));
            Engine.Run("frames 30");
            // The charcoal is moved from the input buffer into the fuel buffer and burns for up to
            // 10 ticks. The ticks left are 10 minus the progress ticks spent so far.
            Assert.Equal("1 Charcoal", Contents(forge.GetFuelBuffer()));
            Assert.False(forge.GetInputBuffer().HasItems());
            Assert.Equal(10, forge.tickCountMaxForFuel);
            Assert.Equal(forge.tickCountMaxForFuel - forge.tickCount, forge.tickCountRemainingForFuel);
            Engine.Run("frames 60");
            Assert.Equal("1 Copper Blade", Contents(forge.GetOutputBuffer()));
            // Once the blade is made, 2 of the 10 fuel ticks are left, so 8 were spent on
            // progress.
            Assert.Equal(2, forge.tickCountRemainingForFuel);
        }
    }
}
