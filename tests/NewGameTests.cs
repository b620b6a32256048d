/*
 * Exercises starting a new game from the main menu with Engine command strings: which start
 * buildings a game gets, its gold, its workers and its first autosave, how ticks follow the speed
 * and pause buttons, and how a seed decides where the start buildings stand. Each test begins with
 * Engine.NewGame. It then reads results back from the game's singletons, the scene objects and the
 * data folder that the call returns.
 */
using System.IO;
using System.Linq;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class NewGameTests
    {
        /// <summary>
        /// Distinct building type ids on the grid in ascending order. The test can then compare
        /// which kinds of building exist, however many of each were placed and in whatever order.
        /// </summary>
        private static long[] Buildings() =>
            GridManager.GridBuilder.grid.GetAllGridObjectsBuildingsEnumerable().Select(o => o.Instance.GetComponent<BaseBuilding>().BuildingTypeId)
                .Distinct().OrderBy(id => id).ToArray();

        /// <summary>
        /// World positions of every BaseBuilding in the scene, sorted by x and then z. The stable
        /// order lets two layouts be compared element by element.
        /// </summary>
        private static Vector3[] Positions() =>
            Object.FindObjectsOfType<BaseBuilding>().Select(b => b.transform.position).OrderBy(p => p.x).ThenBy(p => p.z).ToArray();

        [Fact]
        public void ANewGamePlacesTheStartBuildingsGrantsGoldAndWorkersAndAutosaves()
        {
            // The extra command picks the desert level in the new-game panel. The returned path is
            // the data folder that the saves are written under.
            var data = Engine.NewGame("Bob", "click MainMenu/NewGamePanel/Level/DesertFrame/Holder/Desert");

            Assert.Equal(new long[] { BuildingType.RecreationArea, BuildingType.ArchitectAtelierAbandoned, BuildingType.BazaarAbandoned }, Buildings());
            Assert.Equal(15000, GoldHelper.GetGold());
            Assert.Equal((5, 5), WorkerManager.Instance.GetWorkers());
            Assert.Equal("15000", Engine.Find<TMPro.TMP_Text>("UI/HUD/Gold/Amount").text);
            // Exactly one autosave is expected in the player's folder right after the start.
            Assert.Single(Directory.GetFiles(data + "/saves/Bob", "*AutoSave.save"));
            Assert.Equal(GameState.OVERWORLD, StateManager.Instance().CurrentState);
            Assert.False(LoadingScreenManager.Instance.loadingScreen.activeSelf);

            // a name already taken gets the lowest free number
            foreach (var player in new[] { "Bob(2)", "Bob" })
            {
                Engine.Run("key Menu");
                Engine.Run("click UI/PauseMenu/Content/Main/MainMenu");
                Engine.Run("click MainMenu/Main/NewGame");
                Engine.Run("type MainMenu/NewGamePanel/PlayerName " + player);
                Engine.Run("click MainMenu/NewGamePanel/Start");
                // The 40 frames give the new game time to finish loading before the next round
                // opens the pause menu again.
                Engine.Run("frames 40");
            }
            // The first start took the plain name, and the loop then takes the "(2)" variant
            // explicitly. The last request for the plain name therefore finds both of those in use
            // and gets "(1)", the lowest free number.
            Assert.Equal("Bob(1)", SaveManager.Instance.currentPlayer);
        }

        [Fact]
        public void TicksFollowTheSpeedButtonStopWhilePausedAndTheDayTurnsAfterItsLength()
        {
            Engine.NewGame();
            var ticks = TickManager.Instance;
            var clock = DayNightManager.Instance;

            var start = ticks.CurrentTick;
            Engine.Run("frames 600");
            // At normal speed 600 frames give exactly 10 ticks, one tick every 60 frames.
            Assert.Equal(10, ticks.CurrentTick - start);

            Engine.Run("click UI/HUD/Speed");
            start = ticks.CurrentTick;
            Engine.Run("frames 600");
            // The speed button roughly doubles the rate. The range allows one tick either way,
            // depending on where the 600 frames fall against tick boundaries.
            Assert.InRange(ticks.CurrentTick - start, 19, 21);

            Engine.Run("click UI/HUD/Pause");
            start = ticks.CurrentTick;
            var time = clock.TimeOfDay;
            Engine.Run("frames 600");
            // While paused, neither the tick count nor the time of day may move.
            Assert.Equal(start, ticks.CurrentTick);
            Assert.Equal(time, clock.TimeOfDay);

            Engine.Run("click UI/HUD/Pause");
            // The second pause click resumes. The frame count is the remaining fraction of the day
            // times TargetDayLength times 3600, plus 60 frames of margin. For example, TimeOfDay
            // 0.75 with a length of 0.1 gives 0.25 * 0.1 * 3600 + 60 = 150 frames.
            Engine.Run("frames " + (int)((1f - clock.TimeOfDay) * clock.TargetDayLength * 3600 + 60));
            Assert.Equal(2, clock.DayNumber);
        }

        [Fact]
        public void TheSameSeedGivesTheSameStartPositions_AnotherSeedOthers()
        {
            // Local helper returning the commands that switch to a random layout and type the
            // given seed.
            string[] Seed(string seed) => new[] { "click MainMenu/NewGamePanel/Randomize", "type MainMenu/NewGamePanel/Seed/SeedInput " + seed };
            Engine.NewGame("Bob", Seed("ABC"));
            var first = Positions();
            Engine.NewGame("Bob", Seed("ABC"));
            Assert.Equal(first, Positions());
            Engine.NewGame("Bob", Seed("XYZ"));
            // A different seed must move at least one building.
            Assert.NotEqual(first, Positions());
            // an empty seed starts a game too
            Engine.NewGame("Bob", "click MainMenu/NewGamePanel/Randomize");
            // Only checks that buildings were placed at all. The empty seed is not compared with
            // any other layout.
            Assert.NotEmpty(Positions());
        }
    }
}
