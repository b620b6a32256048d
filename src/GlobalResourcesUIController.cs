/*
 * Connects the scene-independent HUD controls to the game's singletons. Start wires the speed,
 * pause, hire, grid, road-delete and wiki buttons and subscribes to the Tick and InputAction
 * events, which OnDestroy removes again. Keyboard shortcuts arrive through OnInputAction and call
 * the same handlers as the buttons, so both paths share the currentSpeed counter and the pause
 * state. On each tick, UpdateVisuals refreshes the gold and worker slot tooltips found among the
 * children.
 */
using RensaTro;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.UI;
using RensaTro.UI.Tooltip;
using Events;
using TMPro;
using ModCore;
using UI;
using UI.BuildingMenu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Defines the behaviour of ui elements that are not scene specific.
/// This is needed to control pausing, speeding, hiring and toggling the grid in any scene.
/// </summary>
public class GlobalResourcesUIController : MonoBehaviour
{
    private GlobalResourceManager globalResourceManager;
    private GoldUISlot goldSlot;
    private WorkersUISlot workersSlot;
    private int currentSpeed = 1;
    private bool gridOn = false;

    [SerializeField] private RoadDefinition deleteRoadDefinition = null;
    [SerializeField] private GUIClickController speedButton = null;
    [SerializeField] private TMP_Text speedText = null;
    [SerializeField] private Button pauseButton = null;
    [SerializeField] private Button hireButton = null;
    [SerializeField] private Button toggleGridButton = null;
    [SerializeField] private Button destroyRoadButton = null;
    [SerializeField] private Button openWikiButton = null;
    [SerializeField] private Image pauseImage = null;
    [SerializeField] private Sprite playSprite = null;
    
    // Use this for initialization
    void Start()
    {
        // Both handlers stay registered for the lifetime of this object; OnDestroy detaches them
        // so the singleton EventManager keeps no reference to a destroyed controller.
        MonoSingleton<EventManager>.Instance.Tick += OnTick;
        MonoSingleton<EventManager>.Instance.InputAction += OnInputAction;
        globalResourceManager = MonoSingleton<GlobalResourceManager>.Instance;
        globalResourceManager.ui = this;
        // Either slot may be missing from the children; UpdateVisuals tests both before using
        // them.
        workersSlot = GetComponentInChildren<WorkersUISlot>();
        goldSlot = GetComponentInChildren<GoldUISlot>();
        // One GUIClickController splits by mouse button: left speeds up, middle resets to x1,
        // right slows down.
        speedButton.onLeft.AddListener(OnSpeedUp);
        speedButton.onMiddle.AddListener(OnSpeedReset);
        speedButton.onRight.AddListener(OnSpeedDown);
        pauseButton.onClick.AddListener(OnPauseChange);
        hireButton.onClick.AddListener(OnHire);
        toggleGridButton.onClick.AddListener(ToggleGrid);
        destroyRoadButton.onClick.AddListener(StartDestroyRoad);
        openWikiButton.onClick.AddListener(OpenWiki);
    }

    /// <summary>
    /// Tick and InputAction are unsubscribed here.
    /// </summary>
    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.Tick -= OnTick;
        MonoSingleton<EventManager>.Instance.InputAction -= OnInputAction;
    }

    private void StartDestroyRoad()
    {
        // Raises the same SelectedGridItemForPlacement event that BuildingEntryController listens
        // to, so the variations panel closes as well. The delete-road definition is the item and 0
        // is the second argument.
        MonoSingleton<EventManager>.Instance.CallSelectedGridItemForPlacementEvent(deleteRoadDefinition, 0);
    }
    
    private void ToggleGrid()
    {
        // The new state is the inverse of what World reports, not of the local gridOn field, so a
        // grid changed elsewhere still toggles correctly.
        gridOn = !MonoSingleton<World>.Instance.GridLinesOn;
        if (gridOn)
        {
            MonoSingleton<World>.Instance.ShowGrid(true);
        }
        else
        {
            MonoSingleton<World>.Instance.HideGrid(true);
            MonoSingleton<GameOptionsManager>.Instance.GridLines = MonoSingleton<GameOptionsManager>.Instance.GridLines;
        }
    }

    private void OpenWiki()
    {
        MonoSingleton<WindowManager>.Instance.OpenWikiWindow();
    }
    
    private void OnInputAction(object sender, InputActionEventArgs eventArgs)
    {
        // Shortcuts are ignored while the loading screen is up or the game is in the TYPING state,
        // so keys typed into a text field do not trigger actions.
        if (MonoSingleton<LoadingScreenManager>.Instance.IsActive) 
            return; // don't perform quick actions when still in loadingscreen
        
        if (StateManager.Instance().CurrentState == GameState.TYPING) return;
        
        // The checks are independent ifs, not else-ifs, so one event that matches several bindings
        // runs every matching action.
        if (eventArgs.MatchesButtonDown(InputAction.QuickSelectRoad))
        {
            MonoSingleton<EventManager>.Instance.CallSelectedCategory(Category.Roads);
        }
        if (eventArgs.MatchesButtonDown(InputAction.QuickSelectBuildings))
        {
            MonoSingleton<EventManager>.Instance.CallSelectedCategory(Category.Buildings);
        }
        if (eventArgs.MatchesButtonDown(InputAction.QuickSelectDecor))
        {
            MonoSingleton<EventManager>.Instance.CallSelectedCategory(Category.Decor);
        }
        if (eventArgs.MatchesButtonDown(InputAction.QuickChangeGameSpeed))
        {
            OnSpeedUp();
        }
        if (eventArgs.MatchesButtonDown(InputAction.QuickPlayPause))
        {
            OnPauseChange();
        }
        if (eventArgs.MatchesButtonDown(InputAction.QuickHireWorker))
        {
            OnHire();
        } 
        if (eventArgs.MatchesButtonDown(InputAction.QuickToggleGrid))
        {
            ToggleGrid();
        }
        if (eventArgs.MatchesButtonDown(InputAction.QuickDestroyRoad))
        {
            StartDestroyRoad();
        }
        if (eventArgs.MatchesButtonDown(InputAction.QuickOpenWiki))
        {
            OpenWiki();
        }
    }

    private void OnHire()
    {
        MonoSingleton<WorkerManager>.Instance.TryHireWorker(null);
    }

    private void OnPauseChange()
    {
        // A zero time scale is taken as paused. Pausing sets the scale to 0 here before StopTime.
        // The resume branch does not set the scale itself and only calls ResumeTime, then clears
        // the override so the image shows its own sprite again.
        if (Time.timeScale == 0)
        {
            MonoSingleton<TickManager>.Instance.ResumeTime();
            pauseImage.overrideSprite = null;
        }
        else
        {
            Time.timeScale = 0;
            MonoSingleton<TickManager>.Instance.StopTime();
            pauseImage.overrideSprite = playSprite;
        }
    }

    private void OnSpeedUp()
    {
        // Cycles 1 → 2 → 4 → 8 → 1, and any other value also falls back to 1. Example: at x4 a
        // left click or the speed shortcut gives x8, and another press gives x1.
        currentSpeed = currentSpeed == 1 ? 2 : currentSpeed == 2 ? 4 : currentSpeed == 4 ? 8 :1;
        speedText.text = $"x{currentSpeed}";
        MonoSingleton<TickManager>.Instance.SetTicksPerSecond(currentSpeed, false);
    }
    
    private void OnSpeedReset()
    {
        currentSpeed = 1;
        speedText.text = $"x{currentSpeed}";
        MonoSingleton<TickManager>.Instance.SetTicksPerSecond(currentSpeed, false);
    }

    private void OnSpeedDown()
    {
        // Cycles the other way: 8 → 4, 4 → 2, 1 → 8, and 2 (or any other value) → 1. Example: from
        // x1 a right click wraps to x8.
        currentSpeed = currentSpeed == 4 ? 2 : currentSpeed == 8 ? 4 : currentSpeed == 1 ? 8 : 1;
        speedText.text = $"x{currentSpeed}";
        MonoSingleton<TickManager>.Instance.SetTicksPerSecond(currentSpeed, false);
    }

    private void OnTick(object sender, System.EventArgs e)
    {
        // This refresh on every tick keeps the slots current after their own Update polling has
        // stopped.
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        // Unity's bool conversion is false for a missing or destroyed component, so an absent slot
        // is skipped.
        if(workersSlot)workersSlot.UpdateTooltip();
        if(goldSlot)goldSlot.UpdateTooltip();
    }
}
