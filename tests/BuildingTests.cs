/*
 * Tests of building, road and decor placement, deletion and moving that play a fresh game the way
 * a player would and then assert on the grid, gold, toasts, windows and game state. Every test
 * calls NewGame first and then drives the game with Engine.Run command strings (point, press,
 * release, key, click, frames), Engine.Click, or direct manager calls. Select, Drag and Place are
 * the shared steps: Select hands an asset to the placement event, Drag holds the primary button
 * across cells, and Place selects and clicks one cell, then reads back what stands there. Most
 * cells are offsets from the recreation area found in the scene, so results depend on the terrain
 * around it.
 */
using System.Linq;
using Example;
using ModCore;
using Pathfinding.CooperativePathfinding;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.UI.Tooltip;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BuildingTests
    {
        /// <summary>
        /// Hierarchy path of the build menu's group buttons; VisibleGroups and the bench lookup
        /// both index its Group(Clone) children through it.
        /// </summary>
        private const string Groups = "UI/SideBar/BuildMenu/Groups";

        /// <summary>
        /// Looked up again on each access, so after a delete attempt it reflects whether a
        /// RecreationArea is still in the scene; most tests place things at offsets from its GridX
        /// and GridZ.
        /// </summary>
        private static RecreationArea Start => Object.FindObjectOfType<RecreationArea>();

        /// <summary>A new game with the welcome dialog closed, as the player would have it before building.</summary>
        private static void NewGame()
        {
            Engine.NewGame();
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
        }

        /// <summary>Picks a building, road or decor for placement, as its build menu entry does.</summary>
        private static void Select(string key) =>
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Ui.Asset<IGridTypeDefinition>(key), 0);

        /// <summary>A drag from one cell to the next ones with the primary button held, and the modifier if any.</summary>
        private static void Drag(string modifier, params (int x, int z)[] cells)
        {
            // The first cell must exist, or the indexing throws. The modifier goes down after the
            // pointer reaches the first cell but before the primary press, and comes up only after
            // the primary release, so it is held for the whole drag.
            Engine.Run($"point {cells[0].x} {cells[0].z}");
            if (modifier != null)
                Engine.Run("press " + modifier);
            Engine.Run("press InteractPrimary");
            foreach (var (x, z) in cells.Skip(1))
                Engine.Run($"point {x} {z}");
            Engine.Run("release InteractPrimary");
            if (modifier != null)
                Engine.Run("release " + modifier);
        }

        /// <summary>
        /// Gives null when nothing stands on the clicked cell (the ?. stops at a null Instance) or
        /// when the component there is not a T; the failed-placement test depends on that null.
        /// </summary>
        private static T Place<T>(string name, int x, int z) where T : BaseBuilding
        {
            Select($"Assets/Adressables/Buildings/{name}.asset");
            Engine.Click(x, z);
            return GridManager.GridBuilder.grid.GetGridObjectBuilding(x, z).Instance?.GetComponent<BaseBuilding>() as T;
        }

        /// <summary>
        /// Every cell a building covers gives the same grid object, which lets the tests check a
        /// footprint with Assert.Same.
        /// </summary>
        private static GridBuilder.GridObject At(int x, int z) => GridManager.GridBuilder.grid.GetGridObject(x, z);

        /// <summary>
        /// Keeps only groups whose GameObject is activeSelf, in child order, and reports each one's
        /// tooltip header, so locked groups that the menu hides do not appear.
        /// </summary>
        private static string[] VisibleGroups() =>
            Enumerable.Range(0, Commands.Find(Groups).transform.childCount).Select(i => Commands.Find(Groups).transform.GetChild(i).gameObject)
                .Where(g => g.activeSelf).Select(g => g.GetComponent<GridObjectTooltipTrigger>().header).ToArray();

        /// <summary>
        /// The true argument also collects inactive TMP_Text children; empty strings are dropped so
        /// the results compare as plain lists of labels or toast messages.
        /// </summary>
        private static string[] Texts(string path) =>
            Commands.Find(path).GetComponentsInChildren<TMP_Text>(true).Select(t => t.text).Where(t => t != "").ToArray();

        /// <summary>
        /// Reads each option's tooltip content in child order; the tests click Option(Clone)[n]
        /// counting from 1 in that same order, e.g. [3] is Open in { Delete, New route, Open }.
        /// </summary>
        private static string[] RadialOptions() =>
            Commands.Find("UI/RadialMenu").GetComponentsInChildren<TextTooltipTrigger>().Select(t => t.content).ToArray();

        /// <summary>
        /// Roads and Buildings count what the grid's enumerables return, so placements and
        /// deletions can be checked by the change in count.
        /// </summary>
        private static int Roads() => GridManager.GridBuilder.grid.GetAllGridObjectsRoadsEnumerable().Count();

        private static int Buildings() => GridManager.GridBuilder.grid.GetAllGridObjectsBuildingsEnumerable().Count();

        [Fact]
        public void TheBuildMenuListsItsCategories_ACategoryShowsItsUnlockedGroups_HotkeysSelectOne_AnEntryStartsPlacing()
        {
            NewGame();

            // The roads category is shown first, so only the two road groups are visible before
            // any hotkey is used.
            Assert.Equal(new[] { "Roads", "Buildings", "Decor" }, Texts("UI/SideBar/BuildMenu/Categories"));
            Assert.Equal(new[] { "Dirt Road", "Wooden Road" }, VisibleGroups());
            // Woodsaw and Harbor are expected to stay hidden; unlocking Woodsaw must show its
            // group at once without reopening the category.
            Engine.Run("key QuickSelectBuildings");
            Assert.Contains("Quarry", VisibleGroups());
            Assert.DoesNotContain("Woodsaw", VisibleGroups());
            Assert.DoesNotContain("Harbor", VisibleGroups());
            UnlockablesManager.Instance.UnlockGridItem("Woodsaw");
            Assert.Contains("Woodsaw", VisibleGroups());
            Engine.Run("key QuickSelectDecor");
            Assert.Equal(new[] { "Bench", "Hedge" }, VisibleGroups());
            // Category(Clone)[1] is the first category, Roads, so its two road groups come back.
            Engine.Run("click UI/SideBar/BuildMenu/Categories/Category(Clone)[1]");
            Assert.Equal(new[] { "Dirt Road", "Wooden Road" }, VisibleGroups());

            // The bench has two models: its group opens the variations, an entry picks one.
            Engine.Run("key QuickSelectDecor");
            // Searches group indices 1 to 30 for the Bench header instead of assuming a position;
            // First throws if no index in that range has it.
            var bench = Enumerable.Range(1, 30).First(i => Commands.Find($"{Groups}/Group(Clone)[{i}]").GetComponent<GridObjectTooltipTrigger>().header == "Bench");
            Engine.Run($"click {Groups}/Group(Clone)[{bench}]");
            Assert.False(GridManager.GridBuilder.IsPlacingBuildingOrRoad());
            Assert.True(Commands.Find("UI/SideBar/BuildMenu/Variations").activeSelf);
            // Picks the variation entry at bench + 1, e.g. entry 3 when Bench is group 2; once a
            // variation is picked, placement starts and the variations panel closes.
            Engine.Run($"click UI/SideBar/BuildMenu/Variations/Content/Entry(Clone)[{bench + 1}]");
            Assert.True(GridManager.GridBuilder.IsPlacingBuildingOrRoad());
            Assert.Equal(GameState.BUILDING, StateManager.Instance().CurrentState);
            Assert.False(Commands.Find("UI/SideBar/BuildMenu/Variations").activeSelf);
        }

        [Fact]
        public void APlacedBuildingTakesItsRotatedCellsAndItsGold_AndAWorkerIsSentOverTheRoad()
        {
            NewGame();
            // The station goes 5 cells along x and 8 back along z from the start; the dirt road
            // runs along column x - 1 from the start's row to z, so the station has a road beside
            // it.
            int x = Start.GridX + 5, z = Start.GridZ - 8;
            Select("Assets/Adressables/Roads/DirtRoad.asset");
            Drag(null, (x - 1, Start.GridZ), (x - 1, z));

            Select("Assets/Adressables/Buildings/RailwayStation.asset");
            // Pointing before any press shows a preview object named RailwayStation(Clone); after
            // placement the Find is expected to return null, so the preview is gone.
            Engine.Run($"point {x} {z}");
            Assert.NotNull(GameObject.Find("RailwayStation(Clone)"));
            Engine.Run("key Rotate");
            // Gold is read after rotating and before the press, so the difference afterwards is
            // the placement price alone, 600.
            var gold = GoldHelper.GetGold();
            Engine.Run("press InteractPrimary");
            Engine.Run("release InteractPrimary");

            var station = (RailwayStation)At(x, z).Instance.GetComponent<BaseBuilding>();
            Assert.Equal(Facing.Backward, station.Facing);
            // After one Rotate the station faces Backward, and its footprint includes (x + 2, z +
            // 1) but not (x + 1, z + 2).
            Assert.Same(At(x, z), At(x + 2, z + 1));
            Assert.Null(At(x + 1, z + 2).Instance);
            Assert.Equal(gold - 600, GoldHelper.GetGold());
            Assert.Null(GameObject.Find("RailwayStation(Clone)"));
            Assert.Equal(1, station.PromisedWorkers);
            Assert.Equal((4, 5), WorkerManager.Instance.GetWorkers());
        }

        [Fact]
        public void PlacingOnAnOccupiedCellUnderwaterOnUnevenGroundOrWithoutTheGoldPlacesNothing()
        {
            NewGame();
            var world = World.Instance;
            int Height(int x, int z) => WorldDataHelper.GetHeightForGlobalPosition(world, x, z);
            // Cells north-east of the start, where the camera sees each cell's own ground.
            var cells = Enumerable.Range(Start.GridX + 6, 12).SelectMany(x => Enumerable.Range(Start.GridZ + 5, 24).Select(z => (x, z))).ToList();
            // water is the first cell below seaHeight; slope is the first dry cell whose neighbour
            // at x + 1 is lower. Both search a 12 by 24 block starting at (GridX + 6, GridZ + 5),
            // and First throws if it holds no such cell.
            var water = cells.First(c => Height(c.x, c.z) < world.seaHeight);
            var slope = cells.First(c => Height(c.x, c.z) >= world.seaHeight && Height(c.x + 1, c.z) < Height(c.x, c.z));
            var buildings = Buildings();
            var gold = GoldHelper.GetGold();

            // One cell off the start in both axes lies on the recreation area itself (the window
            // test clicks it), so this is the occupied case.
            Assert.Null(Place<Quarry>("Quarry", Start.GridX + 1, Start.GridZ + 1));
            Assert.Null(Place<Quarry>("Quarry", water.x, water.z));
            Assert.Null(Place<Quarry>("Quarry", slope.x, slope.z));
            // RemoveGold(gold - 100) leaves exactly 100, e.g. 1000 becomes 100, which the test
            // expects to be too little for a quarry; the cell is one where other tests place a
            // quarry successfully.
            GoldHelper.RemoveGold(gold - 100);
            Assert.Null(Place<Quarry>("Quarry", Start.GridX + 6, Start.GridZ - 10));

            // None of the four attempts may build anything or take gold, and the gold failure must
            // show its toast.
            Assert.Equal(buildings, Buildings());
            Assert.Equal(100, GoldHelper.GetGold());
            Assert.Contains("Not enough gold for this building.", Texts("Managers/ToastManager"));
        }

        [Fact]
        public void LineFreeAndRectangleDragsPlaceRoadsForTheirCostAndTheMaps_TheDeleteToolRemovesALine()
        {
            NewGame();
            int x = Start.GridX + 6, z = Start.GridZ;
            var gold = GoldHelper.GetGold();
            Select("Assets/Adressables/Roads/DirtRoad.asset");
            // An L-shaped line drag from (x, z) to (x, z + 2), then across to (x + 2, z + 2): 3 +
            // 2 = 5 tiles at 5 gold each, 25. The empty (x + 1, z) shows that the path follows the
            // drag and does not cut the corner.
            Drag(null, (x, z), (x, z + 2), (x + 2, z + 2));
            Assert.Equal(5, Roads());
            Assert.Equal(gold - 5 * 5, GoldHelper.GetGold());
            Assert.NotNull(At(x + 1, z + 2).Instance);
            Assert.Null(At(x + 1, z).Instance);
            // Each new road must also be registered in SpaceMap and counted by SpaceTimeMap, not
            // only set on the grid.
            Assert.True(SpaceMap.Instance.ContainsRoad(new Position3D(x + 2, z + 2, 0)));
            Assert.Equal(5, SpaceTimeMap.Instance.AmountOfRoads);

            // A free drag charges each of its tiles once.
            Select("Assets/Adressables/Roads/WoodenRoad.asset");
            gold = GoldHelper.GetGold();
            // Repeat held makes a free drag: the three cells visited add 3 wooden roads (5 + 3 =
            // 8) at 10 gold each, 30.
            Drag("Repeat", (x + 4, z), (x + 5, z), (x + 5, z + 1));
            Assert.Equal(8, Roads());
            Assert.Equal(gold - 10 * 3, GoldHelper.GetGold());

            gold = GoldHelper.GetGold();
            // MultiSelect fills the rectangle from (x, z + 4) to (x + 2, z + 5), 3 by 2 = 6 tiles,
            // so 8 + 6 = 14 roads and 60 gold.
            Drag("MultiSelect", (x, z + 4), (x + 2, z + 5));
            Assert.Equal(14, Roads());
            Assert.Equal(gold - 10 * 6, GoldHelper.GetGold());

            // With the delete tool on, the same kind of line drag over row z + 2, from x to x + 2,
            // removes 3 tiles (14 - 3 = 11) and gives no gold back; (x, z + 1) just below stays,
            // and both maps drop the removed tiles.
            Engine.Run("click UI/HUD/DestroyRoad");
            gold = GoldHelper.GetGold();
            Drag(null, (x, z + 2), (x + 2, z + 2));
            Assert.Equal(11, Roads());
            Assert.Equal(gold, GoldHelper.GetGold());
            Assert.False(SpaceMap.Instance.ContainsRoad(new Position3D(x + 2, z + 2, 0)));
            Assert.True(SpaceMap.Instance.ContainsRoad(new Position3D(x, z + 1, 0)));
            Assert.Equal(11, SpaceTimeMap.Instance.AmountOfRoads);
        }

        [Fact]
        public void AHedgeLineJoinsItsCornerAndStraightPieces_ABenchPlacesLikeABuilding()
        {
            NewGame();
            int x = Start.GridX + 6, z = Start.GridZ;
            var gold = GoldHelper.GetGold();
            Select("Assets/Adressables/Buildings/Decor/Hedge.asset");
            // The same L-shaped drag as the road test, so there are 5 hedge pieces with the corner
            // at (x, z + 2).
            Drag(null, (x, z), (x, z + 2), (x + 2, z + 2));

            // The piece model is the first child of the instance's first child; its name shows the
            // shape chosen: End where the line starts, Straight along a run, L at the corner.
            Transform Wall(int px, int pz) => At(px, pz).Instance.transform.GetChild(0);
            string Piece(int px, int pz) => Wall(px, pz).GetChild(0).name;
            Assert.Equal("End(Clone)", Piece(x, z));
            Assert.Equal("Straight(Clone)", Piece(x, z + 1));
            Assert.Equal("L(Clone)", Piece(x, z + 2));
            Assert.Equal("Straight(Clone)", Piece(x + 1, z + 2));
            // The straight pieces on the two legs of the L must turn differently, so their
            // rotations are compared.
            Assert.NotEqual(Wall(x, z + 1).localRotation, Wall(x + 1, z + 2).localRotation);
            Assert.Equal(gold - 5 * 5, GoldHelper.GetGold());

            Engine.Run("key Menu");
            var bench = Place<DecorBuilding>("Decor/Bench", x + 4, z);
            Assert.Equal(6002, bench.DecorativeBuildingTypeId);
            // 25 for the five hedge pieces at 5 each, then 50 for the bench, which is placed like
            // a building with a single click.
            Assert.Equal(gold - 25 - 50, GoldHelper.GetGold());

            // a free drag (Repeat held) charges each of its pieces too
            Select("Assets/Adressables/Buildings/Decor/Hedge.asset");
            // Three cells in a Repeat drag give three hedge pieces, 15 more gold.
            Drag("Repeat", (x, z + 4), (x + 1, z + 4), (x + 1, z + 5));
            Assert.NotNull(At(x + 1, z + 5).Instance);
            Assert.Equal(gold - 25 - 50 - 5 * 3, GoldHelper.GetGold());
        }

        [Fact]
        public void ClickingABuildingOpensItsWindow_RightClickingOpensTheRadialMenuWithItsTypesEntries()
        {
            NewGame();
            // This cell lies on the recreation area, so a plain click opens its window and the
            // state becomes IN_MENU.
            Engine.Click(Start.GridX + 1, Start.GridZ + 1);
            Assert.Equal("Recreation Area", Commands.Find("UI/Windows/RecreationAreaWindow(Clone)/Header/Title").GetComponent<TMP_Text>().text);
            Assert.Equal(GameState.IN_MENU, StateManager.Instance().CurrentState);
            Engine.Run("click UI/Windows/RecreationAreaWindow(Clone)/Header/Close");
            // The state is checked only after 40 frames have run following the Close click.
            Engine.Run("frames 40");
            Assert.Equal(GameState.OVERWORLD, StateManager.Instance().CurrentState);

            int x = Start.GridX + 6, z = Start.GridZ - 10;
            Place<Quarry>("Quarry", x, z);
            Engine.Click(x, z, "InteractSecondary");
            Assert.Equal(new[] { "Delete", "New route", "Open" }, RadialOptions());
            // Option 3 of { Delete, New route, Open } is Open, which shows the quarry window with
            // its editable title.
            Engine.Run("click UI/RadialMenu/Option(Clone)[3]");
            Assert.Equal("Quarry", Commands.Find("UI/Windows/QuarryWindow(Clone)/Header/CustomTitle").GetComponent<TMP_InputField>().text);
            Engine.Run("key Menu");
            Engine.Run("frames 40");
            // The window count and the state are paired so that one assertion checks both after
            // Menu closes the window.
            Assert.Equal((0, GameState.OVERWORLD), (Object.FindObjectsOfType<QuarryWindow>().Length, StateManager.Instance().CurrentState));

            Place<DecorBuilding>("Decor/Bench", x + 3, z);
            Engine.Click(x + 3, z, "InteractSecondary");
            // A decor bench offers only Delete, and the abandoned atelier offers no Delete.
            Assert.Equal(new[] { "Delete" }, RadialOptions());
            var atelier = Object.FindObjectOfType<ArchitectAtelierAbandoned>();
            Engine.Click(atelier.GridX, atelier.GridZ, "InteractSecondary");
            Assert.Equal(new[] { "New route", "Open" }, RadialOptions());
        }

        [Fact]
        public void TheRadialMenuDeletesAfterTheConfirmation_AnAreaSelectWithTheDeleteKeyDeletesAllButTheLastRecreationArea()
        {
            NewGame();
            int x = Start.GridX + 6, z = Start.GridZ - 10;
            Place<Quarry>("Quarry", x, z);
            Place<Quarry>("Quarry", x + 3, z);
            Place<Kiln>("Kiln", x + 6, z);

            Engine.Click(x, z, "InteractSecondary");
            // Option 1 is Delete; the quarry must stay until Confirm is clicked in the dialog.
            Engine.Run("click UI/RadialMenu/Option(Clone)[1]");
            Assert.NotNull(At(x, z).Instance);
            Engine.Run("click Confirmation Canvas/Dialog(Clone)/Confirm");
            Assert.Null(At(x, z).Instance);

            // The rectangle runs from the kiln at (x + 6, z) back to (x + 3, z + 1), so a
            // right-to-left drag selects the second quarry and the kiln, and Delete removes both.
            Drag("MultiSelect", (x + 6, z), (x + 3, z + 1));
            Engine.Run("key Delete");
            Assert.Null(At(x + 3, z).Instance);
            Assert.Null(At(x + 6, z).Instance);

            // A 3 by 3 box around the start cell covers the recreation area; Delete must leave it
            // in place and show the toast.
            Drag("MultiSelect", (Start.GridX - 1, Start.GridZ - 1), (Start.GridX + 1, Start.GridZ + 1));
            Engine.Run("key Delete");
            Assert.NotNull(Start);
            Assert.Contains("You need at least one recreation area.", Texts("Managers/ToastManager"));
        }

        [Fact]
        public void TryDeleteBuildingRefusesTheLastRecreationAreaTheHarborTheLastMarketPlaceAndAnUnresearchedWoodsaw()
        {
            NewGame();
            var builder = GridManager.GridBuilder;
            int x = Start.GridX + 6, z = Start.GridZ - 10;
            var harbor = Object.FindObjectOfType<HarborAbandoned>();
            var market = Place<MarketPlace>("Marketplace", x, z);
            var woodsaw = Place<Woodsaw>("Woodsaw", x + 4, z);

            // TryDeleteGridObject is called on each building's own cell; all four must survive,
            // which the && chain tests through Unity's object-to-bool conversion, and each refusal
            // must leave its toast.
            foreach (var building in new BaseBuilding[] { Start, harbor, market, woodsaw })
                builder.TryDeleteGridObject(At(building.GridX, building.GridZ));
            Assert.True(Start && harbor && market && woodsaw);
            foreach (var refusal in new[]
                     {
                         "You need at least one recreation area.", "The harbor can't be removed.", "You need at least one market place.",
                         "Keep one woodsaw until it is researched."
                     })
                Assert.Contains(refusal, Texts("Managers/ToastManager"));

            // A second market place and the Woodsaw unlock remove two of the refusals, so both
            // deletes must go through; one frame is run before market || woodsaw is checked
            // through the same conversion.
            Place<MarketPlace>("Marketplace", x, z + 4);
            UnlockablesManager.Instance.UnlockGridItem("Woodsaw");
            builder.TryDeleteGridObject(At(x, z));
            builder.TryDeleteGridObject(At(x + 4, z));
            Engine.Run("frames 1");
            Assert.False(market || woodsaw);
        }

        [Fact]
        public void WithTheAtelierRestoredAMoveChargesItsCostAndTheBuildingStandsOnItsNewCells()
        {
            // The flag is set only while NewGame runs and cleared right after, so BuildFlags is
            // empty again for the rest of the test and for later tests.
            MenuParts.BuildFlags = new[] { "DebugAllowed=true" };
            NewGame();
            MenuParts.BuildFlags = new string[0];
            var ruin = Object.FindObjectOfType<ArchitectAtelierAbandoned>();
            int x = Start.GridX + 6, z = Start.GridZ - 10;
            var quarry = Place<Quarry>("Quarry", x, z);
            Engine.Click(x, z, "InteractSecondary");
            // Move is not offered while the atelier is still a ruin.
            Assert.DoesNotContain("Move", RadialOptions());

            Engine.Click(ruin.GridX, ruin.GridZ);
            Engine.Run("click UI/Windows/ArchitectAtelierAbandonedWindow(Clone)/DebugRestore");
            Assert.NotNull(GridManager.Instance.ArchitectAtelier);
            // After DebugRestore, GridManager holds the atelier, and its GameObject stands on the
            // ruin's cell.
            Assert.Same(GridManager.Instance.ArchitectAtelier.gameObject, At(ruin.GridX, ruin.GridZ).Instance);

            Engine.Click(x, z, "InteractSecondary");
            Assert.Equal(new[] { "Delete", "Move", "New route", "Open" }, RadialOptions());
            var from = quarry.transform.position;
            // In { Delete, Move, New route, Open } option 2 is Move; the quarry is then pointed at
            // a new cell and rotated before the press.
            Engine.Run("click UI/RadialMenu/Option(Clone)[2]");
            Engine.Run($"point {x + 4} {z + 5}");
            Engine.Run("key Rotate");
            var gold = GoldHelper.GetGold();
            Engine.Run("press InteractPrimary");
            Engine.Run("release InteractPrimary");

            var to = GridManager.GridBuilder.grid.GetWorldPosition(x + 4, z + 5);
            // Expected cost: sqrt(4) times the square root of the distance from the old position
            // to the new cell, divided by 40 and capped at 0.9, then times 200 and floored. E.g. a
            // distance of 25 gives 2 * 5 / 40 = 0.25, so 50 gold; from a distance of 324 on, the
            // cap gives 180.
            var cost = (int)System.Math.Floor(System.Math.Min(System.Math.Sqrt(4) * System.Math.Sqrt(Vector3.Distance(to, from)) / 40, 0.9) * 200);
            Assert.Equal(gold - cost, GoldHelper.GetGold());
            Assert.True(cost > 0);
            // The quarry's own GameObject now covers (x + 4, z + 5) and (x + 5, z + 6), its old
            // cell is empty, and it keeps the Backward facing from the rotation.
            Assert.Same(quarry.gameObject, At(x + 4, z + 5).Instance);
            Assert.Same(quarry.gameObject, At(x + 5, z + 6).Instance);
            Assert.Null(At(x, z).Instance);
            Assert.Equal((x + 4, z + 5, Facing.Backward), (quarry.GridX, quarry.GridZ, quarry.Facing));
        }

        [Fact]
        public void TheHudToggleTheHotkeyAndTheOptionSwitchTheGridLines()
        {
            NewGame();
            Assert.False(World.Instance.GridLinesOn);
            Engine.Run("click UI/HUD/Grid");
            Assert.True(World.Instance.GridLinesOn);
            Engine.Run("key QuickToggleGrid");
            Assert.False(World.Instance.GridLinesOn);
            // PERMANENT switches the lines on; AUTO switches them off, and they return only while
            // something is selected for placement, until Menu is pressed.
            GameOptionsManager.Instance.GridLines = GridLineSettings.PERMANENT;
            Assert.True(World.Instance.GridLinesOn);
            GameOptionsManager.Instance.GridLines = GridLineSettings.AUTO;
            Assert.False(World.Instance.GridLinesOn);
            Select("Assets/Adressables/Roads/DirtRoad.asset");
            Assert.True(World.Instance.GridLinesOn);
            Engine.Run("key Menu");
            Assert.False(World.Instance.GridLinesOn);
        }
    }
}
