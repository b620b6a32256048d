/*
 * Drives a fresh game through UI command strings and checks the market place's effect on gold, its
 * output buffer, its history and the item stats. The helpers start a game with the Events option
 * clicked, place a building by selecting its grid asset and clicking a tile, and turn buffers and
 * history into strings, so each assertion compares plain text. Market() leaves the market window
 * open, and the window paths used afterwards depend on that. SetGold pins the gold total before
 * checks where the exact amount matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Economy;
using Example;
using ModCore;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using TMPro;
using Xunit;

namespace Tests
{
    /// <summary>The market place: buying, selling, buy orders, the history tab, and the price rules behind them.</summary>
    public class MarketTests
    {
        /// <summary>
        /// Rows are picked by name and a 1-based index among siblings of that name, so the category
        /// headers don't count: MarketPlaceItem(Clone)[1] is Oak Log, [2] Coal and [5] Silver Ore.
        /// </summary>
        private const string Window = "UI/Windows/MarketplaceWindow(Clone)/";
        private const string Editor = "UI/Windows/EditBuyOrderWindow(Clone)/";

        /// <summary>A new game with world events off (they change prices) and the welcome dialog closed; the lines run before Start.</summary>
        private static void NewGame(params string[] options)
        {
            // The Events click is appended after the caller's options, so it runs in every game,
            // whatever level or difficulty lines come first.
            Engine.NewGame("Bob", options.Append("click MainMenu/NewGamePanel/Events").ToArray());
            // The welcome dialog is closed here because the later clicks go to the map and windows
            // beneath it.
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
        }

        private static T Place<T>(string name, int x, int z) where T : BaseBuilding
        {
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Ui.Asset<IGridTypeDefinition>($"Assets/Adressables/{name}.asset"), 0);
            Engine.Click(x, z);
            // The result is null if no building stands on the tile, or if the one there has no
            // component of type T.
            return GridManager.GridBuilder.grid.GetGridObjectBuilding(x, z)?.Instance.GetComponent<T>();
        }

        /// <summary>A market place east of the recreation area, with its window open.</summary>
        private static MarketPlace Market()
        {
            var market = Place<MarketPlace>("Buildings/Marketplace", 97, 74);
            // Clicking a tile next to the placement origin lands on the building and opens its
            // window, and the window paths used afterwards rely on that.
            Engine.Click(98, 75);
            return market;
        }

        /// <summary>
        /// The asset's internal resource is duplicated for the given material, and the item has no
        /// material when none is passed. The result can then be passed to the price and stats
        /// queries.
        /// </summary>
        private static ResourceBase Item(string key, MaterialItemType material = null) =>
            Ui.Asset<ResourceDefinition>($"Assets/Adressables/Items/{key}.asset").InternalResource.DuplicateForMaterial(material ?? MaterialItemType.None);

        /// <summary>
        /// Uses the localised name of the first material type id. The expected strings such as
        /// "Coal" therefore depend on the game language.
        /// </summary>
        private static string Name(ResourceBase item) => item.GetResourceKey(item.MaterialItemTypeIds.First()).Localised;

        /// <summary>A buffer as "count name" entries, e.g. "1 Oak Log, 5 Coal".</summary>
        private static string Contents(ResourceManager buffer) =>
            string.Join(", ", buffer.GetAsList().Select(r => $"{r.Count} {Name(r.InnerResource)}"));

        /// <summary>The market's history, oldest first, as "type count name price" entries.</summary>
        private static string[] History(BaseBuilding market) =>
            BuyHistoryManager.Instance.History[market._id].Select(h => $"{h.Type} {h.Quantity} {Name(h.ResourceDef)} {h.GoldCost}").ToArray();

        /// <summary>
        /// Reads the text of every toast currently under the ToastManager, including any shown
        /// earlier in the test.
        /// </summary>
        private static string[] Toasts() => ToastManager.Instance.GetComponentsInChildren<Toast>().Select(t => t.Text.text).ToArray();

        /// <summary>
        /// Removes the difference between the current gold and the target. For example, with 250
        /// gold, SetGold(100) removes 150.
        /// </summary>
        private static void SetGold(int gold) => GoldHelper.RemoveGold(GoldHelper.GetGold() - gold);

        [Fact]
        public void TheWindowListsTheGoodsWithTheirPrices_OneFiveWithShiftAndTenWithCtrlAreBought_TooLittleGoldBuysNothing()
        {
            NewGame();
            var market = Market();
            // Section headers and item names come back in list order, because only texts with one
            // of the four names are kept.
            Assert.Equal(new[] { "Goods", "Oak Log", "Coal", "Charcoal", "Metals", "Copper Ore", "Silver Ore", "Special items", "Ruby", "Diamond" },
                Commands.Find(Window + "Buy/List").GetComponentsInChildren<TMP_Text>().Where(t => t.name is "Name" or "NonMetals" or "Metals" or "SpecialItems").Select(t => t.text));
            Assert.Equal("<sprite=0>6", Engine.Text(Window + "Buy/List/MarketPlaceItem(Clone)[5]/Price"));
            var gold = GoldHelper.GetGold();

            // A plain click buys one unit, a click while Repeat is held buys five, and a click
            // while MultiSelect is held buys ten.
            Engine.Run($"click {Window}Buy/List/MarketPlaceItem(Clone)[1]/Buy");
            Engine.Run("press Repeat");
            Engine.Run($"click {Window}Buy/List/MarketPlaceItem(Clone)[2]/Buy");
            Engine.Run("release Repeat");
            Engine.Run("press MultiSelect");
            Engine.Run($"click {Window}Buy/List/MarketPlaceItem(Clone)[5]/Buy");
            Engine.Run("release MultiSelect");
            // 1 oak log at 4, 5 coal at 3 and 10 silver ore at 6 cost 4 + 15 + 60 = 79, which is
            // also the buy gold stat checked below.
            Assert.Equal(gold - 4 - 5 * 3 - 10 * 6, GoldHelper.GetGold());
            Assert.Equal("1 Oak Log, 5 Coal, 10 Silver Ore", Contents(market.GetOutputBuffer()));
            Assert.Equal(new[] { "Buy 1 Oak Log 4", "Buy 5 Coal 15", "Buy 10 Silver Ore 60" }, History(market));
            Assert.Equal((79, 5), (ItemStatsManager.Instance.GetGoldStat(BuyHistoryType.Buy), ItemStatsManager.Instance.GetBuySellStat(Item("Coal"), BuyHistoryType.Buy)));
            // The third stock slot holds the silver ore and shows its count over the slot's limit.
            Assert.Equal("10/20", Engine.Text(Window + "Stock/InventorySlot(Clone)[3]/Quantity/Text"));

            SetGold(100);
            // 40 coal at 3 cost 120 against 100 gold, so the purchase below must be refused as a
            // whole.
            Engine.Run($"type {Window}Buy/List/MarketPlaceItem(Clone)[2]/Quantity/Amount 40");
            Assert.Equal("<sprite=0>120", Engine.Text(Window + "Buy/List/MarketPlaceItem(Clone)[2]/Total"));
            Engine.Run($"click {Window}Buy/List/MarketPlaceItem(Clone)[2]/Buy");
            Assert.Equal(100, GoldHelper.GetGold());
            Assert.Equal("1 Oak Log, 5 Coal, 10 Silver Ore", Contents(market.GetOutputBuffer()));
            // The refused purchase writes no history entry, so the count stays at the three
            // earlier buys.
            Assert.Equal(3, History(market).Length);
            Assert.Contains("Not enough gold for this purchase.", Toasts());
        }

        /// <summary>
        /// A diamond (120) costs the level's and the difficulty's share of its price more or less, rounded up (Snowy Peaks 1.2,
        /// Desert 1.3; Easy 0.8, Hard 1.25); it sells for the difficulty's sell share (Easy 1.2, Hard 0.8), whatever the level.
        /// </summary>
        [Theory]
        [InlineData("SnowyPeaks", "Normal", 144, 120)]
        [InlineData("Plains", "Hard", 150, 96)]
        [InlineData("Desert", "Easy", 132, 144)]
        public void BuyPricesFollowTheLevelAndTheDifficulty_SellPricesTheDifficultyOnly(string level, string difficulty, int buy, int sell)
        {
            // Both options are clicked on the new game panel before Start, after which the prices
            // are read directly from EconomyService.
            NewGame($"click MainMenu/NewGamePanel/Level/{level}Frame/Holder/{level}", $"click MainMenu/NewGamePanel/Difficulty/{difficulty}Frame/Holder/{difficulty}");
            var diamond = Item("Diamond");
            // For example, Plains on Hard gives 120 × 1.25 = 150 per unit. Three units cost
            // exactly three times that.
            Assert.Equal((buy, 3 * buy), (EconomyService.Instance.CalculateBuyPriceForItem(diamond), EconomyService.Instance.CalculateBuyPriceForItem(diamond, 3)));
            // The sell price ignores the level. On Hard a diamond sells for 120 × 0.8 = 96, and on
            // Easy for 120 × 1.2 = 144.
            Assert.Equal((sell, 3 * sell), (EconomyService.Instance.CalculateSellPriceForItem(diamond, 1), EconomyService.Instance.CalculateSellPriceForItem(diamond, 3)));
        }

        /// <summary>
        /// A faction's price is the market's dynamic price for one unit times its relation's share (at -2 to 2: 1.5, 1.2, 1,
        /// 0.9, 0.8), rounded, times the count; without a faction no share applies.
        /// </summary>
        [Fact]
        public void AFactionsPriceFollowsItsRelationLevel()
        {
            NewGame();
            var diamond = Item("Diamond");
            var east = FactionManager.Instance.GetFactionDefinition(Faction.East);
            // Passing a null faction gives the base dynamic price, with no relation share applied.
            var plain = EconomyService.Instance.CalculateDynamicPriceForItem(diamond, null);
            // Each score is paired with the share the summary gives for the relation level that
            // score falls in.
            foreach (var (score, share) in new[] { (-12000, 1.5), (-4000, 1.2), (0, 1), (4001, 0.9), (12001, 0.8) })
            {
                east.FactionScore = score;
                // The share is applied to one unit and rounded before multiplying by the count. If
                // the plain price were 125, the 1.2 share would give 150, and two units 300.
                Assert.Equal(2 * (int)Math.Round(plain * share), EconomyService.Instance.CalculateDynamicPriceForItem(diamond, Faction.East, 2));
            }
        }

        [Fact]
        public void ARouteAllowedToSellSellsItsLoadOnArrival_TheStocksClearButtonSellsASlot()
        {
            NewGame();
            // Pressing at one point and releasing at another drags a dirt road along x = 96,
            // running past the quarry and the market placed next.
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Ui.Asset<IGridTypeDefinition>("Assets/Adressables/Roads/DirtRoad.asset"), 0);
            Engine.Run("point 96 81");
            Engine.Run("press InteractPrimary");
            Engine.Run("point 96 71");
            Engine.Run("release InteractPrimary");
            var quarry = Place<Quarry>("Buildings/Quarry", 97, 79);
            var market = Market();
            // The market window is closed so the later click reaches the quarry.
            Engine.Run($"click {Window}Header/Close");
            // Three coal are put straight into the quarry's output, so the route has a load to
            // carry without waiting for production.
            quarry.GetOutputBuffer().AddResource(new ResourceRequirement(Item("Coal"), 3));
            // Speed is clicked three times to shorten the wait for the worker's trip.
            for (var i = 0; i < 3; i++)
                Engine.Run("click UI/HUD/Speed");
            Engine.Click(97, 79);
            Engine.Run("click UI/Windows/QuarryWindow(Clone)/Header/NewRoute");
            Engine.Run("click UI/Windows/QuarryWindow(Clone)/Header/Close");
            Engine.Run("set UI/Windows/NewRouteWindow(Clone)/Steps/RouteStep[2]/Building Market Place");
            Engine.Run("set UI/Windows/NewRouteWindow(Clone)/Steps/RouteStep[1]/Item/Dropdown Coal");
            Engine.Run("click UI/Windows/NewRouteWindow(Clone)/SellItems/Toggle");
            // Finishing with the SellItems toggle on sets AllowSellItemsAtMarketPlace, which the
            // next line checks.
            Engine.Run("click UI/Windows/NewRouteWindow(Clone)/Finish");
            Assert.True(RouteManager.Instance.GetAllRoutes().Single().AllowSellItemsAtMarketPlace);
            var gold = GoldHelper.GetGold();
            // Advances one frame at a time until the market has any history. The 1200-frame bound
            // keeps the test from hanging if no sale happens.
            for (var i = 0; i < 1200 && !BuyHistoryManager.Instance.History.ContainsKey(market._id); i++)
                Engine.Run("frames 1");
            // One coal was sold at 3, and that single sale is the only history the market has.
            Assert.Equal(new[] { "Sell 1 Coal 3" }, History(market));
            Assert.Equal(gold + 3, GoldHelper.GetGold());
            Assert.Empty(market.GetOutputBuffer().GetAsList());
            // Collects the inventories of all workers on a route. The list must be empty, meaning
            // none of them is still carrying goods.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<RensaTro.Pathfinding.WorkerController>().Where(w => w.Route != null).SelectMany(w => w.Inventory.GetAsList()));

            market.GetOutputBuffer().AddResource(new ResourceRequirement(Item("Diamond"), 4));
            Engine.Click(98, 75);
            gold = GoldHelper.GetGold();
            // Clear sells the whole first slot, here four diamonds at 120 each, so 480 is added to
            // the gold.
            Engine.Run($"click {Window}Stock/InventorySlot(Clone)[1]/Clear");
            Assert.Equal(gold + 4 * 120, GoldHelper.GetGold());
            Assert.Empty(market.GetOutputBuffer().GetAsList());
            Assert.Equal("Sell 4 Diamond 480", History(market).Last());
            // The sell gold stat adds up both sales: 3 for the coal and 480 for the diamonds,
            // giving 483.
            Assert.Equal((483, 4), (ItemStatsManager.Instance.GetGoldStat(BuyHistoryType.Sell), ItemStatsManager.Instance.GetBuySellStat(Item("Diamond"), BuyHistoryType.Sell)));
        }

        [Fact]
        public void ABuyOrderMadeInItsWindowBuysUpToItsMaximum_ItIsEditedSavedLoadedAndDeleted()
        {
            NewGame();
            var market = Market();
            // The Orders tab shows the NoOrders text until the first order is saved.
            Engine.Run($"click {Window}Tabs/Orders");
            Assert.Equal("No buy orders yet.", Engine.Text(Window + "Orders/NoOrders"));
            Engine.Run($"click {Window}Orders/Add");
            // The first item row is created with the editor, and Add creates a second row, indexed
            // [2], whose quantity is left at its default of 1.
            Engine.Run($"set {Editor}Items/SelectableBuyOrderItem(Clone)/Dropdown Charcoal");
            Engine.Run($"type {Editor}Items/SelectableBuyOrderItem(Clone)/Quantity/Amount 2");
            Engine.Run($"click {Editor}Items/Add");
            Engine.Run($"set {Editor}Items/SelectableBuyOrderItem(Clone)[2]/Dropdown Copper Ore");
            Engine.Run($"type {Editor}MaxQuantity 4");
            // A wait of 0 ticks lets the order buy on every tick.
            Engine.Run($"type {Editor}EveryTicks 0");
            Engine.Run($"click {Editor}Save");
            // The name is built from the items, and the cost is 2 × 2 for the charcoal plus 1 for
            // the copper ore, giving 5.
            Assert.Equal(new[] { "2x Charcoal + 1x Copper Ore", "<sprite=0>5", "4", "0" },
                new[] { "Name", "Cost", "Max", "Ticks" }.Select(t => Engine.Text(Window + "Orders/List/BuyOrder(Clone)/" + t)));
            Engine.Run("frames 600");
            // The maximum of 4 applies to each item. Charcoal reaches it after two buys of 2,
            // copper ore after four buys of 1, and then each item is left out of further buys.
            Assert.Equal("4 Charcoal, 4 Copper Ore", Contents(market.GetOutputBuffer()));
            // 2 + 4 = 6 entries means one history entry per item each time it is bought. These
            // purchases total 8 items, the custom stat on the next line.
            Assert.Equal(6, History(market).Count(h => h.StartsWith("BuyOrder")));
            Assert.Equal(8, ItemStatsManager.Instance.GetCustomStat("items_bought_through_buyorders"));

            Engine.Run($"click {Window}Orders/List/BuyOrder(Clone)/Edit");
            Assert.Equal("Copper Ore", Engine.Text(Editor + "Items/SelectableBuyOrderItem(Clone)[2]/Dropdown/Label"));
            // Raising the maximum to 6 allows one more charcoal buy and two more copper ore buys.
            Engine.Run($"type {Editor}MaxQuantity 6");
            Engine.Run($"click {Editor}Save");
            Engine.Run("frames 300");
            Assert.Equal("6 Charcoal, 6 Copper Ore", Contents(market.GetOutputBuffer()));

            Engine.Run($"click {Window}Header/Close");
            // QuickSave, returning to the main menu and Continue reload the saved game.
            Engine.Run("key QuickSave");
            Engine.Run("key Menu");
            Engine.Run("click UI/PauseMenu/Content/Main/MainMenu");
            Engine.Run("click MainMenu/Main/Continue");
            Engine.Run("frames 15");
            // The market is looked up again because the game was reloaded, so the old reference no
            // longer points at the live building.
            market = (MarketPlace)GridManager.GridBuilder.grid.GetGridObjectBuilding(97, 74).Instance.GetComponent<BaseBuilding>();
            var order = BuyOrderManager.Instance.GetBuyOrdersForMarketplace(market._id).Single();
            // The reloaded order keeps its name, maximum and wait, and links back to the reloaded
            // market building.
            Assert.Equal(("2x Charcoal + 1x Copper Ore", 6, 0, market), (order.Name, order.MaxQuantity, order.TicksRequired, order.building));
            Engine.Click(98, 75);
            Engine.Run($"click {Window}Tabs/Orders");
            // Deleting the only order brings the NoOrders text back.
            Engine.Run($"click {Window}Orders/List/BuyOrder(Clone)/Delete");
            Assert.Empty(BuyOrderManager.Instance.GetBuyOrdersForMarketplace(market._id));
            Assert.True(Commands.Find(Window + "Orders/NoOrders").activeSelf);
        }

        /// <summary>
        /// On Hard a coal costs 4 and sells for 3. An order buys when its countdown is 0 and then waits its ticks; an inactive
        /// one neither buys nor counts down; an item whose count would pass the maximum is left out; with too little gold for
        /// the whole order nothing is bought.
        /// </summary>
        [Fact]
        public void AnOrderWaitsItsTicksBetweenBuys_SkipsAnItemPastItsMaximum_AndBuysNothingWithoutGoldForAll()
        {
            NewGame("click MainMenu/NewGamePanel/Difficulty/HardFrame/Holder/Hard");
            var market = Market();
            // The game is paused so only the manual CallTickEvent calls below drive the order.
            Engine.Run("click UI/HUD/Pause");
            // The order has a maximum of 5 and waits 2 ticks, buying two coal each time. Its
            // countdown starts at 0, so the first tick buys.
            var order = new BuyOrder(market._id, "coal", true, 5, 2, new List<ResourceRequirement> { new(Item("Coal"), 2) });
            BuyOrderManager.Instance.AddBuyOrder(order);
            var counts = new List<int>();
            for (var i = 0; i < 8; i++)
            {
                EventManager.Instance.CallTickEvent();
                counts.Add(market.HowManyInInventory(new ResourceRequirement(Item("Coal"), 1)));
            }
            // Ticks 1 and 4 buy, and ticks 2, 3, 5 and 6 count down. On tick 7 a third buy would
            // reach 6 coal, past the maximum of 5, so the coal is left out. Tick 8 leaves the
            // countdown at 1.
            Assert.Equal(new[] { 2, 2, 2, 4, 4, 4, 4, 4 }, counts);
            Assert.Equal(1, order.TicksUntilNextBuy);

            order.Active = false;
            EventManager.Instance.CallTickEvent();
            // The inactive order keeps its countdown of 1 and buys nothing.
            Assert.Equal((1, 4), (order.TicksUntilNextBuy, market.HowManyInInventory(new ResourceRequirement(Item("Coal"), 1))));

            market.GetOutputBuffer().Clear();
            SetGold(10);
            // Three coal at 4 cost 12 against 10 gold, so Buy returns false.
            Assert.False(market.Buy(new List<ResourceRequirement> { new(Item("Coal"), 3) }));
            Assert.Equal(10, GoldHelper.GetGold());
            Assert.Empty(market.GetOutputBuffer().GetAsList());
        }

        [Fact]
        public void TheHistoryTabListsTheNewestFirst_AtMostFifty_AndAddsANewOneWhileOpen()
        {
            NewGame();
            var market = Market();
            var coal = Ui.Asset<ResourceDefinition>("Assets/Adressables/Items/Coal.asset");
            for (var count = 1; count <= 55; count++)
                market.Buy(coal, count % 2 + 1);
            Engine.Run("frames 60");
            Engine.Run($"click {Window}Tabs/History");
            var rows = Commands.Find(Window + "History/List").transform;
            const string first = Window + "History/List/BuyHistoryItem(Clone)[1]/";
            // Only the newest 50 of the 55 buys are listed.
            Assert.Equal(50, rows.childCount);
            // The newest row comes first: 2 coal at 3 each, shown as a cost of 6.
            Assert.Equal(new[] { "Bought", "Coal", "2", "<sprite=0>-6" }, new[] { "Type", "Item", "Quantity", "Price" }.Select(t => Engine.Text(first + t)));
            Assert.Equal("1", Engine.Text(Window + "History/List/BuyHistoryItem(Clone)[2]/Quantity"));

            // Selling while the tab is open adds a row to the top, so the open list grows to 51.
            Engine.Run($"click {Window}Stock/InventorySlot(Clone)[1]/Clear");
            Assert.Equal(51, rows.childCount);
            Assert.Equal(new[] { "Sold", "20", "<sprite=0>+60" }, new[] { "Type", "Quantity", "Price" }.Select(t => Engine.Text(first + t)));
            // The manager still keeps only 50 entries; only the open list shows 51 rows.
            Assert.Equal(50, BuyHistoryManager.Instance.History[market._id].Count);
        }
    }
}
