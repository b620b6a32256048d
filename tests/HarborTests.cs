/*
 * These tests drive a new game through the harbor window by clicks, typed values and whole days of
 * frames. Each test first rebuilds the abandoned harbor, then checks shipments to the factions,
 * store bids, the request board, marriage proposals, the tasks that count these down, and whether
 * they carry on across a quick save and load. The helpers read results from the window's texts,
 * tooltips and toasts and from the managers' singletons. Days advances the clock and is the only
 * way time passes here, apart from the frame-based tick checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using Marriage;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HarborTests
    {
        /// <summary>
        /// Path prefix of the open harbor window; the paths below are appended to it, and "[n]"
        /// picks the n-th clone from 1, while a path without an index takes the first.
        /// </summary>
        private const string Window = "UI/Windows/HarborWindow(Clone)/";

        /// <summary>
        /// A new game without world events (they change prices) whose abandoned harbor is rebuilt as its window's restore does it (HarborAbandonedWindow.Unlock):
        /// the ruin is deleted and a harbor is loaded in its place with the ruin's id and goods.
        /// </summary>
        private static Harbor NewGameWithAHarbor()
        {
            // The extra line runs before Start and clicks the new-game panel's Events option.
            Engine.NewGame("Bob", "click MainMenu/NewGamePanel/Events");
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
            var ruin = UnityEngine.Object.FindObjectOfType<HarborAbandoned>();
            // The restore is paid from the ruin's own input buffer, so 30 oak logs and 10 coal are
            // put there before its window is opened.
            ruin.GetInputBuffer().AddResources(new List<ResourceRequirement>
                { new ResourceRequirement(Item("Combined/Log", MaterialItemType.Oak), 30), new ResourceRequirement(Item("Coal"), 10) });
            Engine.Run($"point {ruin.GridX} {ruin.GridZ}");
            Engine.Run("press InteractPrimary");
            Engine.Run("release InteractPrimary");
            Engine.Run("click UI/Windows/HarborAbandonedWindow(Clone)/Restore");
            // The ruin object is gone after the restore, so the harbor is read back from the grid
            // manager rather than from the ruin.
            return GridManager.Instance.Harbor;
        }

        /// <summary>A click on the harbor's cell opens its window.</summary>
        private static void Open(Harbor harbor)
        {
            // The point is one cell in on both axes from the harbor's grid position, a cell the
            // click then lands on.
            Engine.Run($"point {harbor.GridX + 1} {harbor.GridZ + 1}");
            Engine.Run("press InteractPrimary");
            Engine.Run("release InteractPrimary");
        }

        /// <summary>The next midnight, as the cheat set_time 23 and 760 frames bring it.</summary>
        private static void Days(int count)
        {
            // Each pass is one day: count 2 moves the game to the second midnight from now.
            for (var i = 0; i < count; i++)
            {
                DayNightManager.Instance.SetHour(23);
                Engine.Run("frames 760");
            }
        }

        /// <summary>A click on a board entry or a map region while the pointer is over it.</summary>
        private static void Pick(string path)
        {
            // The pointer must be over the entry when the key goes down, so hover comes first and
            // the key press second.
            Engine.Run("hover " + Window + path);
            Engine.Run("key InteractPrimary");
        }

        /// <summary>
        /// The item's definition asset is loaded by key and duplicated for the material, so that,
        /// for example, Combined/Log with Oak gives an oak log; without a material it uses None.
        /// </summary>
        private static ResourceBase Item(string key, MaterialItemType material = null) =>
            Ui.Asset<ResourceDefinition>($"Assets/Adressables/Items/{key}.asset").InternalResource.DuplicateForMaterial(material ?? MaterialItemType.None);

        /// <summary>
        /// A broadsword assembled by hand: no material of its own and an iron grip as its one
        /// component, the shape the shipment, request and proposal tests use.
        /// </summary>
        private static readonly ResourceBase Broadsword = new ResourceBase(new List<long> { (long)MaterialItemType.None }, (long)ItemType.None, (long)SpecificItemType.Broadsword,
            components: new List<ResourceBase> { new ResourceBase(new List<long> { (long)MaterialItemType.Iron }, (long)ItemType.Grip, (long)SpecificItemType.None) });

        /// <summary>
        /// Lists the stock as "count name" pairs, naming each entry by its first material, so 8
        /// iron ingots read "8 Iron Ingot".
        /// </summary>
        private static string Contents(ResourceManager buffer) =>
            string.Join(", ", buffer.GetAsList().Select(r => $"{r.Count} {r.InnerResource.GetResourceKey(r.InnerResource.MaterialItemTypeIds.First()).Localised}"));

        /// <summary>The shown texts under the object, a line each.</summary>
        private static string[] Texts(string path) =>
            Commands.Find(path).GetComponentsInChildren<TMP_Text>(true).Where(t => t.gameObject.activeInHierarchy && t.text != "").Select(t => t.text).ToArray();

        /// <summary>
        /// Reads the tooltip's header, not its content; the level icons show their level there.
        /// </summary>
        private static string Tooltip(string path) => Engine.Find<RensaTro.UI.Tooltip.TextTooltipTrigger>(Window + path).header;

        /// <summary>
        /// East, West, North and South scores start at 0 in a new game, so an asserted score is the
        /// sum of the changes so far.
        /// </summary>
        private static int Score(Faction faction) => FactionManager.Instance.GetFactionDefinition(faction).FactionScore;

        /// <summary>
        /// Every toast text still under the toast manager, including ones not yet faded.
        /// </summary>
        private static string[] Toasts() =>
            Commands.Find("Managers/ToastManager").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

        [Fact]
        public void AShipmentSellsTheStorageGoodsAndBidsInTheStore_ItArrivesAfterTheFactionsDaysAndComesBackWithTheGoodsAndGold()
        {
            // The harbor starts with 15000 gold, which the failure test below confirms.
            var harbor = NewGameWithAHarbor();
            harbor.GetInputBuffer().AddResource(new ResourceRequirement(Item("Combined/Ingot", MaterialItemType.Iron), 20));
            Open(harbor);
            Engine.Run($"click {Window}Shipments/Storage/InventorySlot(Clone)/Toggle");
            Engine.Run($"type {Window}Shipments/Manifest/List/ShipmentItem(Clone)/Quantity/Value 12");
            // The manifest line shows the sale value at the day's sell price: 12 ingots at 18 each
            // give 216.
            Assert.Equal(new[] { "Iron Ingot", "216<sprite=0>" }, Texts(Window + "Shipments/Manifest/List").Take(2));

            Engine.Run($"click {Window}Tabs/Store");
            Engine.Run($"set {Window}Store/Faction The East");
            Engine.Run($"click {Window}Store/Items/List/StoreItem(Clone)[1]/Add");
            Engine.Run($"type {Window}Store/ReturnManifest/List/ReturnManifestItem(Clone)/Quantity/Value 50");
            Engine.Run($"type {Window}Store/ReturnManifest/List/ReturnManifestItem(Clone)/AskingPrice/Value 6");
            Engine.Run($"click {Window}Store/Items/List/StoreItem(Clone)[2]/Add");
            Engine.Run($"type {Window}Store/ReturnManifest/List/ReturnManifestItem(Clone)[2]/AskingPrice/Value 1");
            // Items cost is 50 logs at 6 plus 1 charcoal at 1, 301; with the ship cost of 200 the
            // total is 501.
            Assert.Equal(new[] { "<sprite=0>301", "<sprite=0>200", "<sprite=0>216", "<sprite=0>501" },
                new[] { "ItemsCost/Value", "ShipCost/Value", "SaleValue/Value", "Ship/Total" }.Select(p => Engine.Find<TMP_Text>(Window + "Store/ReturnManifest/" + p).text));
            Engine.Run($"click {Window}Store/ReturnManifest/Ship");
            // 15000 less the 501 total leaves 14499; 12 of the 20 ingots left, leaving 8, and the
            // boat is shown gone.
            Assert.Equal((14499, "8 Iron Ingot", true), (GoldHelper.GetGold(), Contents(harbor.GetInputBuffer()), Commands.Find(Window + "Shipments/BoatGone").activeInHierarchy));
            Assert.Equal(1, ItemStatsManager.Instance.GetCustomStat("ships_embarked"));

            Days(2);
            // After two days the ship has reached the East: the sale has added 500 to its score,
            // and the log stock has been drawn down by the 50 bought.
            Assert.Equal((500, 10), (Score(Faction.East), FactionManager.Instance.GetStockForItem(Faction.East, Item("Combined/Log", MaterialItemType.Oak))));
            Assert.True(harbor.IsShipping());
            Days(2);
            // After the return trip, the 50 bought logs sit in storage beside the 8 ingots.
            Assert.Equal((14216, "8 Iron Ingot, 50 Oak Log"), (GoldHelper.GetGold(), Contents(harbor.GetInputBuffer())));
            Assert.Equal(new[] { "The ship is back", "The East (+500)", "Sold", "Iron Ingot", "12x18<sprite=0>=216<sprite=0>", "Delivered for requests", "Nothing",
                    "Bought", "Oak Log", "50x6<sprite=0>=300<sprite=0>", "Not bought", "Charcoal", "1x1<sprite=0>=1<sprite=0>", "Confirm" },
                Texts(Window + "Shipments/Returned"));

            // Confirming clears the unseen-return flag, goes back to the manifest view and empties
            // the shipment list.
            Engine.Run($"click {Window}Shipments/Returned/Confirm");
            Assert.Equal((false, true, false), (harbor.ShipmentReturnedButNotSeen(), Commands.Find(Window + "Shipments/Manifest").activeSelf, Commands.Find(Window + "Shipments/Returned").activeSelf));
            Assert.Empty(Engine.Find<ShipmentUIManager>(Window + "Shipments").ListItems);
        }

        [Fact]
        public void ALimitedBuildOpensTheComingSoonWindow_WithoutEnoughGoldOrGoodsNothingShips()
        {
            var harbor = NewGameWithAHarbor();
            // With the limited-build flag on, the click opens the coming-soon window instead of
            // the harbor window; the flag is turned off again before the next opening.
            BuildFeatureManager.Instance.LimitedBuild = true;
            Open(harbor);
            Assert.Equal(new[] { "Harbor", "Close", "Trade with the factions is coming soon." }, Texts("UI/Windows/ComingSoonWindow(Clone)"));
            Engine.Run("click UI/Windows/ComingSoonWindow(Clone)/Header/Close");
            BuildFeatureManager.Instance.LimitedBuild = false;

            harbor.GetInputBuffer().AddResource(new ResourceRequirement(Item("Coal"), 10));
            Open(harbor);
            Engine.Run($"click {Window}Shipments/Storage/InventorySlot(Clone)/Toggle");
            Engine.Run($"click {Window}Tabs/Store");
            Engine.Run($"click {Window}Store/Items/List/StoreItem(Clone)[1]/Add");
            // 999 units at 9999 each is far beyond the 15000 gold, so Ship is disabled and its
            // total shown red; the click that follows ships nothing.
            Engine.Run($"type {Window}Store/ReturnManifest/List/ReturnManifestItem(Clone)/Quantity/Value 999");
            Engine.Run($"type {Window}Store/ReturnManifest/List/ReturnManifestItem(Clone)/AskingPrice/Value 9999");
            Assert.False(Engine.Find<Button>(Window + "Store/ReturnManifest/Ship").interactable);
            Assert.Equal(Color.red, Engine.Find<TMP_Text>(Window + "Store/ReturnManifest/Ship/Total").color);
            Engine.Run($"click {Window}Store/ReturnManifest/Ship");
            Assert.Equal((15000, false), (GoldHelper.GetGold(), harbor.IsShipping()));

            // The button was enabled for the gold there was; the gold and then the goods are gone by the time it is clicked.
            Engine.Run($"type {Window}Store/ReturnManifest/List/ReturnManifestItem(Clone)/Quantity/Value 1");
            // This Ship click comes while the gold is short. After the gold is given back, 5 of
            // the 10 coal are taken, and the second click finds too few goods. Both fail, with one
            // toast each, the two counted below.
            GoldHelper.RemoveGold(14900);
            Engine.Run($"click {Window}Store/ReturnManifest/Ship");
            GoldHelper.AddGold(14900);
            harbor.GetInputBuffer().RemoveResource(new ResourceRequirement(Item("Coal"), 5));
            Engine.Run($"click {Window}Store/ReturnManifest/Ship");
            Assert.Equal((15000, "5 Coal", false), (GoldHelper.GetGold(), Contents(harbor.GetInputBuffer()), harbor.IsShipping()));
            Assert.Equal(2, Toasts().Count(t => t == "Not enough gold or goods for this shipment."));
        }

        [Fact]
        public void BidsBelowTheDayPriceOrBeyondTheGoldAreSkipped_TheStockLimitsTheRest_ManySoldGoodsFetchLessEach()
        {
            var harbor = NewGameWithAHarbor();
            var log = Item("Combined/Log", MaterialItemType.Oak);
            var charcoal = Item("Charcoal");
            var ingot = Item("Combined/Ingot", MaterialItemType.Iron);
            // The day's prices: East buys logs at 4 and charcoal at 2, and the player sells an
            // iron ingot at 18.
            Assert.Equal((4, 2, 18), (Economy.EconomyService.Instance.CalculateDynamicPriceForItem(log, Faction.East),
                Economy.EconomyService.Instance.CalculateDynamicPriceForItem(charcoal, Faction.East), Economy.EconomyService.Instance.CalculateDynamicPriceForItem(ingot, null, sell: true)));

            // 60 logs at 5 (the stock is 40), charcoal at 1 (below its price of 2); 100 ingots are sold; 200 gold go along
            harbor.StartShipment(new List<ResourceRequirement> { new ResourceRequirement(ingot, 100) },
                new List<MarketOrder> { new MarketOrder(log, 60, 5), new MarketOrder(charcoal, 5, 1) }, Faction.East, 200);
            // The log store stops regenerating, so after 40 logs are bought its stock stays at 0
            // for the check below.
            FactionManager.Instance.GetFactionStoreDefinitions(Faction.East)[0].MaxRegenAmountPerDay = 0;
            Days(2);
            // The 100 ingots sell at 14 each, not the 18 quoted: a large sale lowers the price,
            // and the next check shows 14 as the new sell price.
            Assert.Equal(new[] { "100x14" }, harbor.Shipment.soldItems.Select(o => $"{o.Count}x{o.OfferedPrice}"));
            // The 5 bid beats the log price of 4, but only the 40 in stock are bought; the
            // charcoal bid of 1 is under its price of 2 and is dropped.
            Assert.Equal(new[] { "40x5" }, harbor.ReturnShipment.boughtItems.Select(o => $"{o.Count}x{o.OfferedPrice}"));
            Assert.Equal((400, 0, 40), (harbor.Shipment.totalFactionScoreIncrease, FactionManager.Instance.GetStockForItem(Faction.East, log), FactionManager.Instance.GetFactionsStock(log)));
            Assert.Equal(14, Economy.EconomyService.Instance.CalculateDynamicPriceForItem(ingot, null, sell: true));

            // the sales decay by about a tenth a day; a bid the gold that goes along can't pay is skipped
            Days(2);
            // The player's sold stock has fallen from 100 to 80, and the ingot price has risen
            // back to 15.
            Assert.Equal((80, 15), (FactionManager.Instance.GetPlayerStock(ingot), Economy.EconomyService.Instance.CalculateDynamicPriceForItem(ingot, null, sell: true)));
            Engine.Run("frames 1");
            harbor.CleanShipments();
            // 10 charcoal at 5 cost 50, one more than the 49 gold sent along, so the bid is
            // skipped.
            harbor.StartShipment(new List<ResourceRequirement>(), new List<MarketOrder> { new MarketOrder(charcoal, 10, 5) }, Faction.East, 49);
            Days(2);
            Assert.Empty(harbor.ReturnShipment.boughtItems);
        }

        [Fact]
        public void EachDayTheStockRegeneratesAndOldSalesDecay_TheStoresStockAndLevelIconsFollow()
        {
            var harbor = NewGameWithAHarbor();
            // Store definitions are indexed per faction; for the East, index 0 is oak logs and
            // index 1 charcoal.
            var logs = FactionManager.Instance.GetFactionStoreDefinitions(Faction.East)[0];
            logs.CurrentInStock = 75;
            var charcoal = FactionManager.Instance.GetFactionStoreDefinitions(Faction.East)[1];
            charcoal.CurrentInStock = 10;
            var log = Item("Combined/Log", MaterialItemType.Oak);
            FactionManager.Instance.RemoveCountFromFactionStock(log, Faction.East, 5);
            FactionManager.Instance.AddPlayerStock(Item("Coal"), 30);
            Open(harbor);
            Engine.Run($"click {Window}Tabs/Store");
            Engine.Run($"set {Window}Store/Faction The East");
            // The tooltips show a high log stock, a low charcoal stock, and a neutral standing at
            // score 0.
            Assert.Equal(("High", "Low", "Neutral"), (Engine.Find<RensaTro.UI.Tooltip.TextTooltipTrigger>(Window + "Store/Items/List/StoreItem(Clone)[1]/Stock").content,
                Engine.Find<RensaTro.UI.Tooltip.TextTooltipTrigger>(Window + "Store/Items/List/StoreItem(Clone)[2]/Stock").content, Tooltip("Store/Level")));

            Days(1);
            // One day's regeneration takes logs from 75 to 80 and charcoal from 10 to 16.
            Assert.Equal((80, 16), (logs.CurrentInStock, charcoal.CurrentInStock));
            // The player's coal stock decays from 30 to 26 overnight.
            Assert.Equal((26, 4), (FactionManager.Instance.GetPlayerStock(Item("Coal")), FactionManager.Instance.GetFactionsStock(log)));
            Assert.Equal("Medium", Engine.Find<RensaTro.UI.Tooltip.TextTooltipTrigger>(Window + "Store/Items/List/StoreItem(Clone)[2]/Stock").content);

            // levels by score: -12000 and below enemy, -4000 untrusted, 4000 neutral, 12000 associate, above friendly;
            // the score stays within 15000 either way
            var levels = new List<(int, string)>();
            // The changes add up in turn to -12000, -11999, -4000, -3999, 4000, 4001, 12000, 12001
            // and 30000. The last is held at 15000, so each threshold is checked just at and just
            // past its value.
            foreach (var change in new[] { -12000, 1, 7999, 1, 7999, 1, 7999, 1, 17999 })
            {
                FactionManager.Instance.IncreaseFactionScore(Faction.East, change);
                // Switching to another faction and back redraws the store panel, so the level
                // tooltip shows the new score.
                Engine.Run($"set {Window}Store/Faction The North");
                Engine.Run($"set {Window}Store/Faction The East");
                levels.Add((FactionManager.Instance.GetFactionLevel(Faction.East), Tooltip("Store/Level")));
            }
            Assert.Equal(new[] { (-2, "Enemy"), (-1, "Untrusted"), (-1, "Untrusted"), (0, "Neutral"), (0, "Neutral"), (1, "Associate"), (1, "Associate"), (2, "Friendly"), (2, "Friendly") }, levels);
            Assert.Equal(15000, Score(Faction.East));
            Assert.Equal("3<sprite=0>", Engine.Find<TMP_Text>(Window + "Store/Items/List/StoreItem(Clone)[1]/Price").text);
        }

        [Fact]
        public void TheBoardListsSixRequestsAndOneMoreEachDay_AcceptedOnesAreDeliveredByShipment_ResultsAreCollected_OthersAreCancelledOrRunOut()
        {
            var harbor = NewGameWithAHarbor();
            harbor.GetInputBuffer().AddResources(new List<ResourceRequirement> { new ResourceRequirement(Broadsword, 4), new ResourceRequirement(Item("Combined/Ingot", MaterialItemType.Iron), 20) });
            Open(harbor);
            Engine.Run($"click {Window}Tabs/Requests");
            var board = Commands.Find(Window + "Requests/RequestBoardList/List");
            // The board's six entries, in order. The picks below take index 5 (the broadsword
            // request), 2 (copper ingots), 1 (diamond) and 3 (coal).
            Assert.Equal(new[] { "Diamond", "Copper Ingot", "Coal", "Ruby", "Broadsword", "Ruby" },
                board.GetComponentsInChildren<InventoryItemUI>().Select(i => i.GetComponent<RensaTro.UI.Tooltip.TextTooltipTrigger>().content));

            Pick("Requests/RequestBoardList/List/FactionRequest(Clone)[5]");
            Assert.Equal(new[] { "The South", "The South asks for Broadsword", "0/3", "Broadsword", "10 days left", "300", "Accept" }, Texts(Window + "Requests/Request"));
            Engine.Run($"click {Window}Requests/Request/Pane/Accept");
            // Accepting the broadsword request grants its item blueprint at once, and the pane
            // says so.
            Assert.True(UnlockablesManager.Instance.HasUnlockedItemBlueprint("item_broadsword"));
            Assert.True(Commands.Find(Window + "Requests/Request/Pane/NewBlueprint").activeSelf);
            Pick("Requests/RequestBoardList/List/FactionRequest(Clone)[2]");
            Engine.Run($"click {Window}Requests/Request/Pane/Accept");
            Pick("Requests/RequestBoardList/List/FactionRequest(Clone)[1]");
            Engine.Run($"click {Window}Requests/Request/Pane/Accept");
            Pick("Requests/RequestBoardList/List/FactionRequest(Clone)[3]");
            Engine.Run($"click {Window}Requests/Request/Pane/Accept");
            // The coal request is accepted, then cancelled with the dialog's confirmation. With
            // nothing delivered it ends as a critical failure, for 0 gold and -1500 North score;
            // collecting it leaves 5 entries on the board.
            Engine.Run($"click {Window}Requests/Request/Pane/Cancel");
            Engine.Run("click Confirmation Canvas/Dialog(Clone)/Confirm");
            Assert.Equal(new[] { "The North", "The North asks for Coal", "0/8", "Coal", "Hardly anything arrived. The faction is displeased.", "0", "Collect" }, Texts(Window + "Requests/Request"));
            Engine.Run($"click {Window}Requests/Request/Pane/Collect");
            Assert.Equal((-1500, 5), (Score(Faction.North), board.transform.childCount));

            Engine.Run($"click {Window}Tabs/Shipments");
            // The two storage slots hold the broadswords and the ingots; both are put on the
            // manifest and shipped to the South without any store bids.
            Engine.Run($"click {Window}Shipments/Storage/InventorySlot(Clone)[1]/Toggle");
            Engine.Run($"click {Window}Shipments/Storage/InventorySlot(Clone)[2]/Toggle");
            Engine.Run($"click {Window}Tabs/Store");
            Engine.Run($"set {Window}Store/Faction The South");
            Engine.Run($"click {Window}Store/ReturnManifest/Ship");
            Days(4);
            Assert.Equal(new[] { "A request is finished: collect its result on the request board.", "A request is finished: collect its result on the request board." },
                Toasts().Where(t => t.StartsWith("A request")));
            // Six at the start plus one for each of the four days, less the collected coal request
            // and the two finished ones, leaves 7 open requests.
            Assert.Equal(6 + 4 - 1 - 2, FactionRequestManager.Instance.GetFactionRequests(null).Count);
            Engine.Run($"click {Window}Header/Close");
            Open(harbor);
            Engine.Run($"click {Window}Tabs/Requests");
            var gold = GoldHelper.GetGold();
            Assert.Equal("Finished", Engine.Text(Window + "Requests/RequestBoardList/List/FactionRequest(Clone)[1]/Deadline"));
            Pick("Requests/RequestBoardList/List/FactionRequest(Clone)[1]");
            // The copper ingot request is complete, a plain success worth 200 gold and 1000 South
            // score.
            Assert.Equal(new[] { "The South", "The South asks for Ingot", "9/9", "Copper Ingot", "The request was fulfilled.", "200", "Collect" }, Texts(Window + "Requests/Request"));
            Engine.Run($"click {Window}Requests/Request/Pane/Collect");
            Pick("Requests/RequestBoardList/List/FactionRequest(Clone)[1]");
            // The broadswords arrived early, so this is the critical success with an unlock: 300
            // gold, 1500 score, and the Workbench as its reward.
            Assert.Equal(new[] { "The South", "The South asks for Broadsword", "3/3", "Broadsword", "Delivered early! As thanks you receive a new blueprint.", "300", "Collect" }, Texts(Window + "Requests/Request"));
            Assert.Equal(("New building", "Workbench"), (Tooltip("Requests/Request/Pane/OtherReward"), Engine.Find<RensaTro.UI.Tooltip.TextTooltipTrigger>(Window + "Requests/Request/Pane/OtherReward").content));
            Engine.Run($"click {Window}Requests/Request/Pane/Collect");
            // 200 plus 300 gold, and 1000 plus 1500 score, make the asserted 500 and 2500.
            Assert.Equal((gold + 500, 2500, true), (GoldHelper.GetGold(), Score(Faction.South), UnlockablesManager.Instance.HasUnlockedBuilding("Workbench")));
            Assert.Equal(2, ItemStatsManager.Instance.GetCustomStat("requests_completed_south"));

            // the diamond's six days run out on the seventh: with nothing delivered, a critical failure
            Days(2);
            var diamond = FactionRequestManager.Instance.GetFinishedRequests(Faction.South).Single();
            Assert.Equal(("request_result_critical_failure", 0, 0), (FactionRequestManager.Instance.GetResultForFinishedRequest(diamond).resultMessage, diamond.DurationLeft, diamond.deliveredItemCount));
        }

        [Fact]
        public void AResultFollowsTheShareDeliveredAndTheTimeLeft()
        {
            NewGameWithAHarbor();
            // Builds an accepted ten-ruby request with a set delivery and duration, finishes it at
            // once, and returns the result that the request manager works out.
            FactionRequestResult Finish(int delivered, int duration)
            {
                var request = new FactionRequestTask(Guid.NewGuid(), TaskTimeUnit.Day, 10, "request_title_south", Faction.South,
                    new ResourceRequirement(Item("Ruby"), 10), null, 20, 300) { accepted = true, deliveredItemCount = delivered, duration = duration };
                FactionRequestManager.Instance.FinishRequest(request);
                return FactionRequestManager.Instance.GetResultForFinishedRequest(request);
            }

            // All ten delivered at durations 20 and 21 land on either side of the critical-success
            // boundary. The partial deliveries of 5, 2 and 1 give smaller rewards, and scores fall
            // from -250 to -1500.
            var results = new[] { Finish(10, 20), Finish(10, 21), Finish(5, 10), Finish(2, 10), Finish(1, 10) };
            Assert.Equal(new[]
            {
                ("request_result_critical_success_unlock", 300, 1500), ("request_result_success", 300, 1000), ("request_result_failure", 100, -250),
                ("request_result_failure", 40, -1000), ("request_result_critical_failure", 10, -1500)
            }, results.Select(r => (r.resultMessage, r.reward, r.factionScoreChange)));
            Assert.NotNull(results[0].unlockedBuilding ?? (object)results[0].unlockedBlueprint);

            // With the Workbench and the broadsword blueprint already unlocked, the same critical
            // success pays gold instead: 450, half again the 300 reward.
            UnlockablesManager.Instance.UnlockGridItem("Workbench");
            UnlockablesManager.Instance.UnlockItemBlueprint("item_broadsword");
            var gold = Finish(10, 20);
            Assert.Equal(("request_result_critical_success_gold", 450), (gold.resultMessage, gold.reward));
        }

        [Fact]
        public void AProposalTakesAHarborGoodToAPrincess_AfterTheFactionsDaysTheAnswerComes_AMarriageRaisesTheScore()
        {
            var harbor = NewGameWithAHarbor();
            Open(harbor);
            Engine.Run($"click {Window}Tabs/World");
            Pick("World/Map/East");
            // Lines beginning with "Pick" are hint texts, left out before the details are
            // compared.
            Assert.Equal(new[] { "The East", "Traders of the river lands who deal in timber and fuel.", "Timber and fuel", "6000", "Riverspeak", "River lands", "Mild", "Marriage", "Requests" },
                Texts(Window + "World").Where(t => !t.StartsWith("Pick")));
            Engine.Run($"click {Window}World/Details/Marriage");
            // With nothing in storage to give, the proposal does not start.
            Engine.Run($"click {Window}World/Proposal/Propose");
            Assert.False(MarriageManager.Instance.IsCourting());
            Engine.Run($"click {Window}Header/Close");

            harbor.GetInputBuffer().AddResource(new ResourceRequirement(Broadsword, 2));
            Open(harbor);
            Engine.Run($"click {Window}Tabs/World");
            Pick("World/Map/East");
            Engine.Run($"click {Window}World/Details/Marriage");
            Assert.Equal("Broadsword", Engine.Find<TMP_Text>(Window + "World/Proposal/Item/Dropdown/Label").text);
            Engine.Run($"click {Window}World/Proposal/Propose");
            // Proposing takes one of the two broadswords out of storage; the answer is due in two
            // days.
            Assert.Equal(("2 days waiting for an answer from Princess Mei", 1), (Engine.Find<TMP_Text>(Window + "World/Proposal/Waiting").text, harbor.GetInputBuffer().GetTotalCount()));

            Days(1);
            Assert.Equal("1 days waiting for an answer from Princess Mei", Engine.Find<TMP_Text>(Window + "World/Proposal/Waiting").text);
            Days(1);
            // The accepted proposal adds 5000 to the East's score; by the thresholds checked in
            // the level test, that makes it Associate.
            Assert.Equal((true, 5000), (UnlockablesManager.Instance.HasUnlockedMarriage("faction_east_princess"), Score(Faction.East)));
            Assert.Equal("The proposal was accepted!", Engine.Find<TMP_Text>(Window + "World/Proposal/Feedback").text);
            Assert.Contains("An answer has come from Princess Mei", Toasts());
            Engine.Run($"click {Window}World/Proposal/AcceptResult");
            Engine.Run($"click {Window}World/Proposal/Faction");
            Assert.Equal("Associate", Tooltip("World/Details/Level"));
            Engine.Run($"click {Window}World/Details/Marriage");
            Engine.Run($"click {Window}World/Proposal/History");
            Assert.Equal(new[] { "Broadsword" }, Texts(Window + "World/History/List"));
        }

        [Fact]
        public void AGiftWorthTooLittleIsAnInsult_OtherwiseTheSeededRollDecides_EachAnswerChangesTheScore()
        {
            NewGameWithAHarbor();
            var answers = new List<(MarriageSuccess, int)>();
            foreach (var gift in new[] { Item("Coal"), Broadsword, Broadsword })
            {
                MarriageManager.Instance.StartMarriageProposal("faction_east_princess", gift);
                Days(2);
                var result = MarriageManager.Instance.GetLastResultForFaction(Faction.East);
                answers.Add((result.marriageSuccess, Score(Faction.East)));
            }
            // a coal is worth 3 (under 25); a broadsword 69, at -5000 score 57.5: chance 23, the roll 58 beats 57;
            // at 0 score 69: chance 27.6, the roll 47 is under 52.4
            Assert.Equal(new[] { (MarriageSuccess.LargeFailure, -5000), (MarriageSuccess.Successful, 0), (MarriageSuccess.SmallFailure, -500) }, answers);
            Assert.Equal(3, MarriageManager.Instance.GetMarriageResultsForCandidate("faction_east_princess").Count);
        }

        [Fact]
        public void TasksCountDownInDaysOrInADebugBuildInTicks_EachRunsOnceWhenItsTimeIsUp()
        {
            var harbor = NewGameWithAHarbor();
            var updates = 0;
            // The request runs for three days, is already accepted, and is never shown on the
            // board; only the task manager counts it down.
            var request = new FactionRequestTask(Guid.NewGuid(), TaskTimeUnit.Day, 3, "request_title_east", Faction.East,
                new ResourceRequirement(Item("Coal"), 5), null, 3, 50) { accepted = true };
            FactionRequestManager.Instance.factionRequestUpdated += (_, updated) => updates += updated == request ? 1 : 0;
            Days(2);
            // Each day's countdown raises one update event, so after two days there have been two
            // updates and one day is left.
            Assert.Equal((1, false, 2), (request.DurationLeft, FactionRequestManager.Instance.IsRequestFinished(request), updates));
            Days(1);
            // On the third day the countdown event comes with a finish event, making four.
            Assert.Equal((0, true, 4), (request.DurationLeft, FactionRequestManager.Instance.IsRequestFinished(request), updates));
            Days(1);
            // A finished task is not counted again: the fourth day changes nothing, yet the task
            // stays registered.
            Assert.Equal((0, 4), (request.DurationLeft, updates));
            Assert.Same(request, TimeBasedTaskManager.Instance.GetTask(request.Id));

            // Debug builds time shipments in ticks, 3 ticks out and 13 back, so frames alone bring
            // the ship in.
            BuildFeatureManager.Instance.DebugAllowed = true;
            harbor.StartShipment(new List<ResourceRequirement>(), new List<MarketOrder>(), Faction.North, 0);
            Assert.Equal((TaskTimeUnit.Tick, 3), (harbor.Shipment.TimeUnit, harbor.Shipment.DurationLeft));
            while (harbor.Shipment.DurationLeft > 0)
                Engine.Run("frames 1");
            Assert.Equal((0, TaskTimeUnit.Tick, 13), (harbor.Shipment.DurationLeft, harbor.ReturnShipment.TimeUnit, harbor.ReturnShipment.DurationLeft));
            BuildFeatureManager.Instance.DebugAllowed = false;
        }

        [Fact]
        public void ShipmentsRequestsAndProposalsGoOnAfterASaveAndALoad()
        {
            var harbor = NewGameWithAHarbor();
            var ruby = Item("Ruby");
            harbor.GetInputBuffer().AddResource(new ResourceRequirement(ruby, 3));
            var request = FactionRequestManager.Instance.GetFactionRequests(Faction.West).Single();
            FactionRequestManager.Instance.AcceptRequest(request);
            // StartShipment does not take the goods from storage, so the three rubies are taken
            // out by hand below, as the window's Ship does.
            harbor.StartShipment(new List<ResourceRequirement> { new ResourceRequirement(ruby, 3) }, new List<MarketOrder> { new MarketOrder(Item("Combined/Ingot", MaterialItemType.Copper), 5, 20) }, Faction.West, 100);
            harbor.GetInputBuffer().RemoveResource(new ResourceRequirement(ruby, 3));
            MarriageManager.Instance.StartMarriageProposal("faction_north_princess", Broadsword);

            // Loading creates new objects, so the harbor and the request are looked up again
            // afterwards; the task is found by its id.
            void SaveAndLoad()
            {
                Engine.QuickSaveAndContinue();
                harbor = GridManager.Instance.Harbor;
                request = (FactionRequestTask)TimeBasedTaskManager.Instance.GetTask(request.Id);
            }

            Days(1);
            SaveAndLoad();
            // After one day and a reload, the counts go on from where they were: shipment 2,
            // request 9, proposal response 2.
            Assert.Equal((2, true, 9, 2), (harbor.Shipment.DurationLeft, request.accepted, request.DurationLeft, MarriageManager.Instance.DurationForResponse()));
            Days(2);
            // The shipment has delivered two rubies toward the West's request, and the West score
            // stands at 150.
            Assert.Equal((2, 150), (request.deliveredItemCount, Score(Faction.West)));
            Assert.Equal(MarriageSuccess.LargeFailure, MarriageManager.Instance.GetLastResultForFaction(Faction.North).marriageSuccess);

            SaveAndLoad();
            Days(3);
            Assert.True(FactionRequestManager.Instance.IsRequestFinished(request));
            // The five copper ingots bought at 20 each have reached storage; the window's return
            // summary lists them.
            Assert.Equal("5 Copper Ingot", Contents(harbor.GetInputBuffer()));
            Open(harbor);
            Assert.Equal(new[] { "The ship is back", "The West (+0)", "Sold", "Nothing", "Delivered for requests", "Nothing", "Bought", "Copper Ingot", "5x20<sprite=0>=100<sprite=0>", "Not bought", "Nothing", "Confirm" },
                Texts(Window + "Shipments/Returned"));
            var tasks = new[] { harbor.Shipment.Id, harbor.ReturnShipment.Id };
            Assert.All(tasks, id => Assert.NotNull(TimeBasedTaskManager.Instance.GetTask(id)));
            // Confirming the returned shipment removes both its outbound and its return tasks from
            // the task manager.
            Engine.Run($"click {Window}Shipments/Returned/Confirm");
            Assert.All(tasks, id => Assert.Null(TimeBasedTaskManager.Instance.GetTask(id)));
            Assert.False(harbor.ShipmentReturnedButNotSeen());
        }
    }
}
