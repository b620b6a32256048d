/*
 * Listens for the Menu input and acts on the current game state. In the overworld or pause menu it
 * toggles the pause menu; in IN_MENU it closes the most recent window; in any other state it does
 * nothing.
 */
using UnityEngine;
using  RensaTro;
using RensaTro.Enums;
using EventManager = RensaTro.EventManager;
using StateManager = RensaTro.StateManager;

public class PauseMenuTrigger : MonoBehaviour
{
    public PauseMenu pauseMenu;
    private void Awake()
    {
        // The listener is subscribed in Awake, so the EventManager must already exist at that
        // point; OnDestroy removes it.
        MonoSingleton<EventManager>.Instance.InputAction += OnInputAction;
    }

    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.InputAction -= OnInputAction;
    }

    private void OnInputAction(object sender, Events.InputActionEventArgs eventArgs)
    {
        if(eventArgs.MatchesButtonDown(InputAction.Menu))
            HandleMenuToggle();
    }

    private void HandleMenuToggle()
    {
        var state = StateManager.Instance().CurrentState;
        // Both states toggle, so the same key opens and closes the pause menu.
        if (state == GameState.OVERWORLD || state == GameState.PAUSE_MENU) pauseMenu.TogglePauseMenu();
        else if (StateManager.Instance().CurrentState == GameState.IN_MENU) MonoSingleton<WindowManager>.Instance.DestroyLastWindow();
    }
}
