/*
 * Keeps one shared current game state, starting at OVERWORLD, in a single lazily created instance
 * that any caller can read or replace.
 */
using RensaTro.Enums;

namespace RensaTro
{
    public class StateManager
    {
        private static StateManager _instance;
        public RensaTro.Enums.GameState CurrentState { get; set; }

        private StateManager()
        {
            this.CurrentState = GameState.OVERWORLD;
        }

        public void ChangeGameState(GameState newState)
        {
            this.CurrentState = newState;
        }
        public static StateManager Instance()
        {
            // The first call creates the instance, and later calls return that same object.
            return _instance ?? (_instance = new StateManager());
        }
    }
}
