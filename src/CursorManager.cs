/*
 * Sets the hardware cursor every frame from a group of boolean mode flags that other code sets.
 * Each mode has its own texture and hotspot, set in the inspector. Update checks the modes in a
 * fixed priority order and applies the first that matches. Reset clears every flag, which brings
 * back the default cursor on the next frame.
 */
using UnityEngine;

public class CursorManager : MonoSingleton<CursorManager> {
    /// <summary>
    /// Passed unchanged to every Cursor.SetCursor call in Update.
    /// </summary>
    public CursorMode cursorMode = CursorMode.Auto;

    [Space]
    [Header("Default Cursor:")]
    public Texture2D defaultCursorTexture;
    public Vector2 defaultCursorHotSpot;
    [Space]
    [Header("Hover Building Cursor:")]
    public Texture2D hoverBuildingCursorTexture;
    public Vector2 hoverBuildingCursorHotSpot;
    [Space]
    [Header("Placing Road Cursor:")]
    public Texture2D placingRoadCursorTexture;
    public Vector2 placingRoadCursorHotSpot;
    [Space]
    [Header("Placing Building Cursor:")]
    public Texture2D placingBuildingCursorTexture;
    public Vector2 placingBuildingCursorHotSpot;
    [Space]
    [Header("Panning Camera Cursor:")]
    public Texture2D panningCameraCursorTexture;
    public Vector2 panningCameraCursorHotspot;
    [Space]
    [Header("Moving Building Cursor:")]
    public Texture2D movingBuildingCursorTexture;
    public Vector2 movingBuildingCursorHotSpot;
    [Space]
    [Header("Settings Cursor:")]
    public Texture2D settingsCursorTexture;
    public Vector2 settingsCursorHotspot;
    [Space]
    [Header("Help Cursor:")]
    public Texture2D helpCursorTexture;
    public Vector2 helpCursorHotSpot;
    [Space]
    [Header("Destruction Cursor:")]
    public Texture2D destructionCursorTexture;
    public Vector2 destructionCursorHotSpot;

    /// <summary>
    /// These flags only choose which cursor Update shows. Nothing in this class sets them to true;
    /// they are turned off only through Reset.
    /// </summary>
    public bool HoverBuilding { get; set; }
    public bool MovingBuilding { get; set; }
    public bool PlacingBuilding { get; set; }
    public bool PlacingRoad { get; set; }
    public bool DestroyingRoad { get; set; }
    public bool DraggingCamera { get; set; }
    public bool ShowingTooltip { get; set; }

    /// <summary>
    /// Priority runs from top to bottom. The tooltip help cursor beats everything, even the UI
    /// check, so it still shows over UI. Next, pointing at UI forces the default cursor, whatever
    /// mode flags are set. After that come camera panning, road destruction, road placing, building
    /// placing, building moving and building hover. For example, with PlacingRoad and HoverBuilding
    /// both true and the pointer off UI, the road-placing cursor is shown.
    /// </summary>
    void Update()
    {
        if(ShowingTooltip)
            Cursor.SetCursor(helpCursorTexture, helpCursorHotSpot, cursorMode);
        else if (ControlsManager.IsMouseOverUI())
            Cursor.SetCursor(defaultCursorTexture, defaultCursorHotSpot, cursorMode);
        else if(DraggingCamera)
            Cursor.SetCursor(panningCameraCursorTexture, panningCameraCursorHotspot, cursorMode);
        else if(DestroyingRoad)
            Cursor.SetCursor(destructionCursorTexture, destructionCursorHotSpot, cursorMode);
        else if(PlacingRoad)
            Cursor.SetCursor(placingRoadCursorTexture, placingRoadCursorHotSpot, cursorMode);
        else if(PlacingBuilding)
            Cursor.SetCursor(placingBuildingCursorTexture, placingBuildingCursorHotSpot, cursorMode);
        else if(MovingBuilding)
            Cursor.SetCursor(movingBuildingCursorTexture, movingBuildingCursorHotSpot, cursorMode);
        else if(HoverBuilding)
            Cursor.SetCursor(hoverBuildingCursorTexture, hoverBuildingCursorHotSpot, cursorMode);
        else
            Cursor.SetCursor(defaultCursorTexture, defaultCursorHotSpot, cursorMode);
    }

    /// <summary>
    /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
    /// added or reset. In play mode it only runs when code calls it.
    /// </summary>
    public void Reset()
    {
        ShowingTooltip = false;
        DraggingCamera = false;
        DestroyingRoad = false;
        PlacingRoad = false;
        PlacingBuilding = false;
        MovingBuilding = false;
        HoverBuilding = false;
    }
}
