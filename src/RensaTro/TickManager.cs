/*
 * Turns frame time into discrete game ticks. Update accumulates Time.deltaTime and, each time a
 * full tick period has passed, raises the EventManager and WorldEventManager tick events and
 * advances CurrentTick. A tick rate requested through SetTicksPerSecond takes effect at the next
 * tick. StopTime and ResumeTime freeze and restore Unity's time scale. CurrentTick is the value
 * written to and read back from saves.
 */
using UnityEngine;
using RensaTro.SaveSystem;
using RensaTro.Pathfinding;
using static RensaTro.GridMap.Scripts.GridBuilder;
using WorldEvent;

namespace RensaTro
{
    public class TickManager : MonoSingleton<TickManager>, ISaveSystemEntity
    {
        [SerializeField]
        public int TicksPerSecond = 1;

        [SerializeField]
        private int NewRequestedTicksPerSecond = 1;


        public int CurrentTick { get; set; } = 0;

        public bool Paused { get; set; } = false;

        [SerializeField]
        private int minTicksBetweenWorldEvents = 5;
        [SerializeField]
        private int maxTicksBetweenWorldEvents = 10;

        private float _timeSinceLastTick;
        public float TimePerTick { get => 1f / TicksPerSecond; }



        private EventManager _eventManager;
        private WorldEventManager _worldEventManager;


        public void Start()
        {
            _eventManager = MonoSingleton<EventManager>.Instance;
            _worldEventManager = MonoSingleton<WorldEventManager>.Instance;
            _worldEventManager.SetCooldownBetweenWorldEvents(minTicksBetweenWorldEvents, maxTicksBetweenWorldEvents);
        }

        public void Update()
        {
            // While Paused is set, no time accumulates, so unpausing does not fire a burst of
            // missed ticks.
            if (Paused) return;

            // At most one tick fires per frame. For example, at 2 ticks per second a tick needs
            // 0.5 s, about 30 frames at 60 fps.
            if (_timeSinceLastTick >= TimePerTick)
            {
                _timeSinceLastTick -= TimePerTick;

                // The period subtracted above still uses the old rate; the new rate governs the
                // wait for the next tick.
                TicksPerSecond = NewRequestedTicksPerSecond;

                _eventManager.CallTickEvent();
                _worldEventManager.CallTickEvent();

                CurrentTick++;
            }



            // Time.deltaTime is scaled by Time.timeScale, so StopTime also halts tick
            // accumulation.
            _timeSinceLastTick += Time.deltaTime;
        }


        public void SetTicksPerSecond(int newTicksPerSecond, bool ignoreMax = false)
        {
            if (!ignoreMax)
            {
                // Unless ignoreMax is set, requests are clamped to the range 1 to 8; for example,
                // 0 becomes 1 and 12 becomes 8.
                if (newTicksPerSecond <= 1)
                {
                    newTicksPerSecond = 1;
                }
                else if (newTicksPerSecond > 8)
                {
                    newTicksPerSecond = 8;
                }
            }

            NewRequestedTicksPerSecond = newTicksPerSecond;
        }


        public void StopTime()
        {
            Time.timeScale = 0;
            MonoSingleton<PausedGameVisualizer>.Instance?.ShowIndicator();
        }

        public void ResumeTime()
        {
            Time.timeScale = 1;
            MonoSingleton<PausedGameVisualizer>.Instance?.HideIndicator();
        }

        public object OnSave()
        {
            return this.CurrentTick;
        }

        public void OnLoad(SaveData saveData)
        {
             CurrentTick = saveData.currentTick;
        }
    }
}
