/*
 * Drives the game through the test engine's command strings (clicks, keys, pointer moves, frame
 * counts) and asserts on world events, milestones and the tutorial. The helpers start a game and
 * close its welcome dialog, place grid items through the event the build menu fires, step frames
 * until a condition holds, read the toasts, look milestones up by title key and parse the quick
 * save. World event rolls are made reproducible by calling Random.InitState right before each
 * tick. Engine.NewGame returns the data folder, which the tests later use to read the save files
 * and the Steam stats file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Economy;
using Example;
using ModCore;
using Newtonsoft.Json.Linq;
using RensaTro;
using RensaTro.Audio;
using RensaTro.Buildings;
using RensaTro.Items;
using RensaTro.SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using WorldEvent;
using Xunit;

namespace Tests
{
    /// <summary>World events and the notice board, milestones and their tree, the tutorial.</summary>
    public class ProgressTests
    {
        /// <summary>
        /// Prefix for pause menu paths; the tests append panel-relative names such as
        /// "Main/Milestones" or "OptionsPanel/Game/Tutorial".
        /// </summary>
        private const string Pause = "UI/PauseMenu/Content/";

        /// <summary>
        /// Options go straight to Engine.NewGame as extra commands; one test passes a click on the
        /// new-game Events toggle to start with events off. The returned folder holds saves/Bob and
        /// Steam/stats.json.
        /// </summary>
        private static string NewGame(params string[] options)
        {
            var data = Engine.NewGame("Bob", options);
            Engine.Run("click Confirmation Canvas/WelcomeDialog(Clone)/Close");
            return data;
        }

        /// <summary>Picks a building, road or decor as its build menu entry does, and drags it from one cell to another.</summary>
        private static void Place(string key, int x, int z, int toZ = -1)
        {
            // The asset key is appended to the addressables folder path as written, so
            // "Roads/DirtRoad" loads Assets/Adressables/Roads/DirtRoad.asset.
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(Ui.Asset<IGridTypeDefinition>("Assets/Adressables/" + key + ".asset"), 0);
            Engine.Run($"point {x} {z}");
            Engine.Run("press InteractPrimary");
            // With toZ given, the press is dragged along z at the same x before release, laying a
            // line of cells; 86 to 84 lays three, which is what the road requirement's (3, 3)
            // progress later shows.
            if (toZ >= 0)
                Engine.Run($"point {x} {toZ}");
            Engine.Run("release InteractPrimary");
        }

        /// <summary>Runs frame by frame until the condition holds (the special milestones are checked on a worker thread).</summary>
        private static void Until(System.Func<bool> condition)
        {
            // Capped at 600 frames: if the condition never holds the loop simply ends, and the
            // caller's next assertion fails instead of hanging.
            for (var i = 0; i < 600 && !condition(); i++)
                Engine.Run("frames 1");
        }

        /// <summary>
        /// GetComponentsInChildren skips inactive children by default, so only toasts currently
        /// showing are returned.
        /// </summary>
        private static string[] Toasts() => ToastManager.Instance.GetComponentsInChildren<Toast>().Select(t => t.Text.text).ToArray();

        /// <summary>
        /// Searches all three categories; Single throws unless exactly one milestone has the title
        /// key, so a misspelt name fails loudly.
        /// </summary>
        private static MilestoneDefinition Milestone(string name) =>
            new[] { MilestoneCategory.Creation, MilestoneCategory.Expansion, MilestoneCategory.Feat }
                .SelectMany(MilestoneManager.Instance.GetMilestonesForCategory).Single(m => m.TitleKey == $"milestone_{name}_title");

        /// <summary>
        /// Holds Move for 5 frames, then drags the pointer from x 100 to 108 with Alternative and
        /// the secondary button held; the requirement test shows this sets both HasMoved and
        /// HasRotated.
        /// </summary>
        private static void MoveAndRotateTheCamera()
        {
            Engine.Run("press Move 1 0");
            Engine.Run("frames 5");
            Engine.Run("release Move");
            Engine.Run("point 100 90");
            Engine.Run("press Alternative");
            Engine.Run("press InteractSecondary");
            Engine.Run("point 104 90");
            Engine.Run("point 108 92");
            Engine.Run("release InteractSecondary");
            Engine.Run("release Alternative");
        }

        /// <summary>
        /// Expects exactly one QuickSave file under the "Bob" profile that NewGame creates; Single
        /// throws if there is none or several.
        /// </summary>
        private static JObject LastSave(string data) =>
            JObject.Parse(File.ReadAllText(Directory.GetFiles(data + "/saves/Bob", "*QuickSave.save").Single()));

        /// <summary>The rolls seeded right before each tick, so the first draw (the rarity weight) is the seed's.</summary>
        private static (List<ResourceBase> resources, float newPrice, int ticksLeft, BuyHistoryType type, string endTranslationKey, string startTranslationKey) Roll(int seed)
        {
            // A tick may start no event, so the seed is reset before every tick; whichever tick
            // finally rolls, its draws come from the given seed. If an event is already active the
            // first tick returns it unchanged, which is why the caller ends each event before
            // rolling again.
            var events = WorldEventManager.Instance;
            do
            {
                Random.InitState(seed);
                events.CallTickEvent();
            }
            while (events.GetActiveEvent().resources == null);
            return events.GetActiveEvent();
        }

        [Fact]
        public void AnEventStartsAfterTheCooldownWithToastAndSound_ShowsOnTheNoticeBoard_RaisesItsPrice_AndEndsAfterItsTime_NoneWithEventsOff()
        {
            // Events are on by default here; the end of the test repeats with them off.
            NewGame();
            Place("Buildings/NoticeBoard", 102, 86);
            Engine.Run("frames 5");
            // Pressing and releasing with the pointer still on the placed board is what opens the
            // NoticeBoardWindow read below.
            Engine.Run("press InteractPrimary");
            Engine.Run("release InteractPrimary");
            var news = Object.FindObjectOfType<NoticeBoard>().newsItems.Single();
            var window = "UI/Windows/NoticeBoardWindow(Clone)/";
            var log = Ui.Asset<ResourceDefinition>("Assets/Adressables/Items/Combined/Log.asset").InternalResource;
            var price = EconomyService.Instance.CalculateSellPriceForItem(log, 1);
            // Before any event the board's news item and the window's article are both hidden.
            Assert.Equal((false, false), (news.activeSelf, Commands.Find(window + "Article").activeSelf));

            // Seed 0 draws 72 first: a common event, the timber demand (logs sell for twice their price).
            var events = WorldEventManager.Instance;
            // Same seeding as Roll, but by frames, so real ticks fire; seed 0 makes the first roll
            // the timber demand.
            var ticks = TickManager.Instance.CurrentTick;
            do
            {
                Random.InitState(0);
                Engine.Run("frames 1");
            }
            while (events.GetActiveEvent().resources == null);
            // The first event starts exactly 5 ticks after the game's start tick.
            Assert.Equal(5, TickManager.Instance.CurrentTick - ticks);
            Assert.Contains("Builders everywhere want timber: logs sell for more.", Toasts());
            Assert.Equal("world_event_start", SoundManager.Instance.EffectsSource.clip.name);
            Assert.True(news.activeSelf);
            Assert.Equal("Builders everywhere want timber: logs sell for more.", Engine.Text(window + "Event"));
            Assert.Equal(log, Commands.Find(window + "Article/Goods").GetComponentInChildren<InventoryItemUI>().resourceBase);
            // The timber demand's modifier doubles the log's sell price.
            Assert.Equal(2 * price, EconomyService.Instance.CalculateSellPriceForItem(log, 1));

            // Waits well past the 120 ticks an event lasts (the ticksLeft the next test asserts)
            // so it ends with its own toast.
            Engine.Run("frames " + 121 * 60);
            Assert.Contains("The demand for timber has calmed down.", Toasts());
            // Ending the event hides the news item and article again and restores the base price.
            Assert.Equal((false, false), (news.activeSelf, Commands.Find(window + "Article").activeSelf));
            Assert.Equal(price, EconomyService.Instance.CalculateSellPriceForItem(log, 1));

            // The added click flips the Events option off; 900 frames later nothing is active and
            // no toast was shown.
            NewGame("click MainMenu/NewGamePanel/Events");
            Engine.Run("frames 900");
            Assert.Null(WorldEventManager.Instance.GetActiveEvent().resources);
            Assert.Empty(Toasts());
        }

        /// <summary>
        /// The weight draws 0..99: 0-1 a very rare event, 2-5 a rare one, 6-30 an uncommon one, the rest a common one (seeds 35,
        /// 14, 1 and 0 draw 1, 4, 24 and 72). A sell event raises only the sell price of its goods, a buy event only the buy
        /// price, a flavour event neither; the next roll comes 5 to 9 ticks after an event's end, the same for the same seed.
        /// </summary>
        [Fact]
        public void RollsFollowTheRarityWeights_PricesFollowTheEventsType_TheCooldownLiesWithinItsBounds()
        {
            NewGame();
            // Pauses, so the only ticks are the explicit CallTickEvent calls below.
            Engine.Run("click UI/HUD/Pause");
            var events = WorldEventManager.Instance;
            // Loads every WorldEventDefinition under the "worldevents" label; goods lists each
            // resource any event names, with repeats if several events name it.
            var definitions = Addressables.LoadAssetsAsync<WorldEventDefinition>("worldevents", _ => { }).WaitForCompletion();
            var goods = definitions.SelectMany(d => d.resources).Select(d => d.InternalResource).ToList();
            int Sell(ResourceBase r) => EconomyService.Instance.CalculateSellPriceForItem(r, 1);
            int Buy(ResourceBase r) => EconomyService.Instance.CalculateBuyPriceForItem(r);
            // Base prices, taken before any event, to compare each event's effect against.
            var sell = goods.Select(Sell).ToList();
            var buy = goods.Select(Buy).ToList();
            var cooldowns = new List<int>();

            foreach (var (seed, rarity) in new[] { (35, EventRarity.VeryRare), (14, EventRarity.Rare), (1, EventRarity.Uncommon), (0, EventRarity.Common) })
            {
                var active = Roll(seed);
                var definition = definitions.Single(d => d.StartTranslationKey == active.startTranslationKey);
                Assert.Equal(rarity, definition.Rarity);
                // A flavour event rolls a modifier of 1; any other takes its definition's
                // priceModifier. Every event starts with 120 ticks.
                Assert.Equal((definition.FlavourEvent ? 1f : definition.priceModifier, 120), (active.newPrice, active.ticksLeft));
                for (var i = 0; i < goods.Count; i++)
                {
                    // A good counts as affected only when the event names it and is not flavour;
                    // the BuySell query returns the modifier whatever the event's type, while the
                    // real sell and buy prices rise only for a Sell or Buy event.
                    var named = active.resources.Contains(goods[i]) && !definition.FlavourEvent;
                    Assert.Equal(named ? active.newPrice : 1f, events.GetPriceModifierFromEvent(goods[i], BuyHistoryType.BuySell));
                    Assert.Equal(named && active.type == BuyHistoryType.Sell, Sell(goods[i]) > sell[i]);
                    Assert.Equal(named && active.type == BuyHistoryType.Buy, Buy(goods[i]) > buy[i]);
                }

                // 121 ticks run the 120-tick event out.
                for (var i = 0; i <= 120; i++)
                    events.CallTickEvent();
                Assert.Null(events.GetActiveEvent().resources);
                // calls starts at 1 and grows after each tick, so an event starting on the 6th
                // call leaves calls at 7 and records a cooldown of 5.
                var calls = 1;
                for (; events.GetActiveEvent().resources == null; calls++)
                    events.CallTickEvent();
                cooldowns.Add(calls - 2);
                // Runs this second, unseeded event out too, so the next seed's Roll starts a new
                // event rather than returning this one.
                for (var i = 0; i <= 120; i++)
                    events.CallTickEvent();
            }
            Assert.All(cooldowns, c => Assert.InRange(c, 5, 9));
            // With the last event over, every sell price is back at its base.
            Assert.Equal(goods.Select(Sell), sell);
        }

        [Fact]
        public void TenRoadsUnlockTheirMilestoneOnceWithToastAndSteamStat_ThePanelListsTheCategories_AchievedOnesAreSavedAndLoaded()
        {
            var data = NewGame();
            var roads = Milestone("first_roads");
            // The dragged line alone leaves the milestone locked; it unlocks only after the two
            // single cells that follow.
            Place("Roads/DirtRoad", 98, 86, 78);
            Assert.False(roads.Achieved);
            Place("Roads/DirtRoad", 98, 77);
            Place("Roads/DirtRoad", 97, 77);
            Assert.True(roads.Achieved);
            // Assert.Single with an expected value checks that exactly one toast carries the text,
            // so the unlock was announced once.
            Assert.Single(Toasts(), "<i>Paving the Way</i> unlocked!");
            // The unlock also wrote the stat into the Steam stats file in the data folder.
            Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(data + "/Steam/stats.json"))["FIRST_ROADS_STAT"]);

            // The first Menu key puts the road away, the second opens the pause menu.
            Engine.Run("key Menu");
            Engine.Run("key Menu");
            Engine.Run("click " + Pause + "Main/Milestones");
            MilestoneUISlot[] Slots() => Commands.Find(Pause + "MilestonesPanel/Scroll/Content").GetComponentsInChildren<MilestoneUISlot>();
            // The panel opens on the Expansion category, four milestones per category in a fixed
            // order.
            Assert.Equal("Expansion", Engine.Text(Pause + "MilestonesPanel/Category"));
            Assert.Equal(new[] { "ten_buildings", "research_woodsaw", "research_workbench", "scholar" }.Select(n => $"milestone_{n}_title"),
                Slots().Select(s => s.milestone.TitleKey));
            Engine.Run("click " + Pause + "MilestonesPanel/Categories/Creation");
            Assert.Equal(new[] { "first_roads", "first_woodsaw", "first_sales", "hire_workers" }.Select(n => $"milestone_{n}_title"),
                Slots().Select(s => s.milestone.TitleKey));
            // Only the achieved roads milestone is tinted with its slot's unlockedColor.
            Assert.Equal(new[] { true, false, false, false }, Slots().Select(s => s.GetComponent<Image>().color.Equals(s.unlockedColor)));
            Engine.Run("hover " + Pause + "MilestonesPanel/Scroll/Content/Slot(Clone)[1]");
            // The hovered slot's tooltip shows its progress as count over target.
            Assert.Equal("10/10", Engine.Text("Managers/TooltipManager/MilestoneTooltip/ProgressText"));
            Engine.Run("click " + Pause + "MilestonesPanel/Categories/Feats");
            Assert.Equal(4, Slots().Length);
            Engine.Run("click " + Pause + "Main/Continue");

            // After the quick save and reload, only the roads title key is saved, achieved state
            // comes back from it, and loading fires no toast.
            Engine.QuickSaveAndContinue();
            Assert.Equal(new[] { "milestone_first_roads_title" }, LastSave(data)["milestones"]["completedMilestones"].ToObject<string[]>());
            Assert.True(Milestone("first_roads").Achieved);
            Assert.False(Milestone("hire_workers").Achieved);
            Assert.Empty(Toasts());
        }

        /// <summary>Each requirement kind against the game's state, as the milestones and tutorial steps ask for it.</summary>
        [Fact]
        public void EachRequirementKindFollowsTheGame()
        {
            NewGame();
            // Pauses so the requirements are read against the state as set, with no ticks in
            // between.
            Engine.Run("click UI/HUD/Pause");
            var road = new RoadMilestoneRequirement(3, false, 0, false, false);
            var woodenRoad = new RoadMilestoneRequirement(1, true, Ui.Asset<IRoadDefinition>("Assets/Adressables/Roads/WoodenRoad.asset").RoadTypeId, false, false);
            var workers = new WorkerMilestoneRequirement(6);
            var buildings = new BuildingMilestoneRequirement(4, false, 0, false);
            var quarry = new BuildingMilestoneRequirement(1, true, RensaTro.Enums.BuildingType.Quarry, false);
            var atelier = new BuildingMilestoneRequirement(1, true, RensaTro.Enums.BuildingType.ArchitectAtelier, false);
            var research = new BuildingResearchMilestoneRequirement("Woodsaw");
            var stats = Milestone("first_shipment").StatsKeyRequirement;
            var gold = Milestone("first_sales").ResourceMilestoneRequirement;
            IMilestoneRequirement[] all = { road, woodenRoad, workers, buildings, quarry, atelier, research, stats, gold };
            Assert.All(all, r => Assert.False(r.HasAllRequirements()));
            // A fresh game has no roads, so progress is 0 of the 3 asked for.
            Assert.Equal((0, 3), road.GetProgress());
            // A fresh game already counts 3 buildings toward the 4 asked for, so the quarry below
            // completes it.
            Assert.Equal((3, 4), buildings.GetProgress());

            Place("Roads/DirtRoad", 98, 86, 84);
            // The game starts with 5 workers (five hires give 10 in the next test), so one hire
            // reaches the 6 asked for.
            Engine.Run("click UI/HUD/Hire");
            Place("Buildings/Quarry", 104, 76);
            UnlockablesManager.Instance.UnlockGridItem("Woodsaw");
            ItemStatsManager.Instance.UpdateCustomStat("ships_embarked", 1);
            var diamond = Ui.Asset<ResourceDefinition>("Assets/Adressables/Items/Diamond.asset").InternalResource;
            EconomyService.Instance.SellItem(System.Guid.Empty, new ResourceRequirement(diamond, 9));
            // Each action meets one requirement; only the wooden road (only dirt was laid) and the
            // atelier stay unmet.
            Assert.Equal(new[] { true, false, true, true, true, false, true, true, true }, all.Select(r => r.HasAllRequirements()));
            Assert.Equal((3, 3), road.GetProgress());
            Assert.Equal((4, 4), buildings.GetProgress());

            var camera = Camera.main.GetComponentInParent<CameraController>();
            Assert.False(SpecialMilestones.MoveCamera.GetSpecialRequirement().HasAllRequirements());
            // This second click on Pause resumes the game before the camera moves.
            Engine.Run("click UI/HUD/Pause");
            MoveAndRotateTheCamera();
            Assert.Equal((true, true), (camera.HasMoved, camera.HasRotated));
            Assert.True(SpecialMilestones.MoveCamera.GetSpecialRequirement().HasAllRequirements());
            Assert.True(SpecialMilestones.RotateCamera.GetSpecialRequirement().HasAllRequirements());
            Assert.False(SpecialMilestones.HarborPlaced.GetSpecialRequirement().HasAllRequirements());
            Assert.False(SpecialMilestones.Research10.GetSpecialRequirement().HasAllRequirements());
            // Each cheat is opened, typed and submitted through the console; unlocking all
            // buildings and materials satisfies Research10.
            Engine.Run("key Console");
            Engine.Run("type CheatConsole unlock_buildings");
            Engine.Run("key ConsoleEnter");
            Engine.Run("key Console");
            Engine.Run("type CheatConsole unlock_materials");
            Engine.Run("key ConsoleEnter");
            Assert.True(SpecialMilestones.Research10.GetSpecialRequirement().HasAllRequirements());
            Assert.Equal((0, -1), SpecialMilestones.BUILDING_RESEARCH_MILESTONE.GetSpecialRequirement().GetProgress());
        }

        /// <summary>
        /// A milestone is checked only while its prerequisites are achieved: ten workers don't unlock "A Growing Crew" before
        /// "Paving the Way", and a special check that unlocks "Sightseeing" doesn't unlock "A New Angle" in the same pass.
        /// </summary>
        [Fact]
        public void AMilestoneWhosePrerequisiteIsNotAchievedDoesNotUnlock()
        {
            NewGame();
            Engine.Run("click UI/HUD/Pause");
            // Five hires reach 10 workers, yet hire_workers stays locked because its prerequisite,
            // the roads milestone, is not achieved.
            for (var i = 0; i < 5; i++)
                Engine.Run("click UI/HUD/Hire");
            Assert.Equal(10, WorkerManager.Instance.GetHiredWorkers());
            Assert.False(Milestone("hire_workers").Achieved);
            Place("Roads/DirtRoad", 98, 86, 77);
            // The roads now meet their milestone; the next hire's check then unlocks hire_workers
            // as well.
            Engine.Run("click UI/HUD/Hire");
            Assert.True(Milestone("hire_workers").Achieved);

            // Still paused: no tick starts a check of its own. A request made while the check runs
            // starts another on the first tick after it.
            MoveAndRotateTheCamera();
            // Two requests while paused: the first check unlocks look_around, but turn_around,
            // which needs it, is not unlocked in the same pass; the queued second request runs
            // only once unpausing lets a tick start it.
            MilestoneManager.Instance.ProcessSpecificMilestones();
            MilestoneManager.Instance.ProcessRoadMilestones();
            Until(() => Milestone("look_around").Achieved);
            Assert.False(Milestone("turn_around").Achieved);
            Engine.Run("click UI/HUD/Pause");
            Until(() => Milestone("turn_around").Achieved);
            Assert.Equal("milestone_unlocked", SoundManager.Instance.EffectsSource.clip.name);
            // Unlocking an already achieved milestone again adds no second toast.
            MilestoneManager.Instance.UnlockMilestone(Milestone("turn_around"));
            Assert.Single(Toasts(), "<i>A New Angle</i> unlocked!");
        }

        [Fact]
        public void TheTutorialMovesOnAsItsStepsAreDone_TheToggleSlidesIt_TheOptionHidesIt_ItsStepIsSavedAndLoaded()
        {
            var data = NewGame();
            const string tutorial = "UI/Tutorial/Window/";
            // The first step asks for the camera move.
            Assert.Equal(("Look Around", "Move the camera with the movement keys."), (Engine.Text(tutorial + "Title"), Engine.Text(tutorial + "Description")));
            MoveAndRotateTheCamera();
            // The camera move passes the first step; the next step's title shows its 0/1 progress.
            Assert.Equal("Breaking Ground 0/1", Engine.Text(tutorial + "Title"));
            Place("Buildings/Quarry", 104, 76);
            // The placement is checked later, so frames are stepped until the title changes.
            Until(() => Engine.Text(tutorial + "Title") != "Breaking Ground 0/1");
            Assert.Equal(("Research 0/1", "Research the Woodsaw at the Architect Atelier."), (Engine.Text(tutorial + "Title"), Engine.Text(tutorial + "Description")));

            var panel = Commands.Find("UI/Tutorial").transform;
            // The popout toggle slides the whole tutorial panel 300 units left, and a second click
            // brings it back to 0.
            Engine.Run("click UI/Tutorial/Popout/Toggle");
            Assert.Equal(-300f, panel.localPosition.x);
            Engine.Run("click UI/Tutorial/Popout/Toggle");
            Assert.Equal(0f, panel.localPosition.x);

            Engine.Run("key Menu");
            Engine.Run("click " + Pause + "Main/Options");
            // The game option hides the tutorial window, and clicking it again shows it.
            Engine.Run("click " + Pause + "OptionsPanel/Game/Tutorial");
            Assert.False(Commands.Find("UI/Tutorial/Window").activeSelf);
            Engine.Run("click " + Pause + "OptionsPanel/Game/Tutorial");
            Assert.True(Commands.Find("UI/Tutorial/Window").activeSelf);
            Engine.Run("click " + Pause + "Main/Continue");

            Engine.QuickSaveAndContinue();
            // The current step is saved by its name and restored on load with the same title.
            Assert.Equal("Tutorial04", (string)LastSave(data)["currentTutorialName"]);
            Assert.Equal("Research 0/1", Engine.Text(tutorial + "Title"));
        }

        /// <summary>
        /// A step that already holds is passed at once, so one check may pass several; a step's go-to button moves the
        /// camera to its building; a saved step that no longer exists hides the panel.
        /// </summary>
        [Fact]
        public void StepsAlreadyDoneArePassedInOneCheck_GoToMovesTheCameraToTheStepsBuilding_AnUnknownSavedStepHidesThePanel()
        {
            NewGame();
            // The quarry and the Woodsaw are done before the camera move, so the single check
            // after it passes three steps and lands on Tutorial05.
            Place("Buildings/Quarry", 104, 76);
            UnlockablesManager.Instance.UnlockGridItem("Woodsaw");
            MoveAndRotateTheCamera();
            Assert.Equal("Open for Trade 0/1", Engine.Text("UI/Tutorial/Window/Title"));
            Assert.Equal("Tutorial05", TutorialManager.Instance.OnSave());
            // Go-to moves the camera toward the step's building; 90 frames give it time, and the
            // centre must then lie within 3 units (x plus z distance) of the abandoned harbor.
            Engine.Run("click UI/Tutorial/Window/GoTo");
            Engine.Run("frames 90");
            var ruin = Object.FindObjectOfType<RensaTro.Buildings.HarborAbandoned>().transform.position;
            var centre = Commands.Find("CameraRig").GetComponent<CameraController>().centerVector;
            Assert.InRange(Mathf.Abs(centre.x - ruin.x) + Mathf.Abs(centre.z - ruin.z), 0f, 3f);

            // Loading a step name that matches no step hides both the tutorial window and its
            // popout.
            TutorialManager.Instance.OnLoad(new SaveData { currentTutorialName = "Tutorial99" });
            Assert.Equal((false, false), (Commands.Find("UI/Tutorial/Window").activeSelf, Commands.Find("UI/Tutorial/Popout").activeSelf));
        }
    }
}
