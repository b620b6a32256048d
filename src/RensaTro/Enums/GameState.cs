/*
 * Game states with explicit numbers 0 to 7, which stay fixed even if members are reordered.
 */
namespace RensaTro.Enums
{
    public enum GameState
    {
        OVERWORLD = 0,
        IN_MENU = 1,
        CHEAT_CONSOLE = 2,
        SELECTING_BUILDING = 3,
        MOVING_BUILDING = 4,
        PAUSE_MENU = 5,
        TYPING = 6,
        BUILDING = 7
    }
}
