/*
 * Enumerates the game's input actions, from menu and interaction to quick shortcuts; members use
 * default ordinals, so inserting one renumbers every member after it.
 */
using System.Diagnostics.CodeAnalysis;

public enum InputAction
{
    Menu,
    InteractPrimary,
    InteractSecondary,
    Move,
    Rotate,
    Console,
    ConsoleEnter,
    Repeat,
    Zoom,
    QuickSave,
    MultiSelect,
    Alternative,
    Delete,
    QuickSelectRoad,
    QuickSelectBuildings,
    QuickSelectDecor,
    QuickChangeGameSpeed,
    QuickPlayPause,
    QuickHireWorker,
    DragCamera,
    QuickToggleGrid,
    QuickDestroyRoad,
    QuickOpenWiki
}
