/*
 * Polls player input each frame and reports it to EventManager. Every member of the InputAction
 * enum is checked against the PlayerInput's action map three ways: held, released this frame, and
 * pressed this frame. Any non-empty result goes out in one CallInputActionEvent call. The class
 * also offers direct reads of the movement axis, the zoom value, the mouse position and whether
 * the pointer is over UI. Actions are looked up by the enum member's name, so each InputAction
 * member needs an action of the same name in the PlayerInput asset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using RensaTro;

public class ControlsManager : MonoSingleton<ControlsManager>
{
    [SerializeField]
    private PlayerInput player;

    public void Update()
    {
        // Polling is skipped until an EventManager instance exists, because the results could not
        // be delivered anyway.
        if (EventManager.Instance == null) return;
        
        List<InputAction> inputActions = new List<InputAction>();
        List<InputAction> inputActionsUp = new List<InputAction>();
        List<InputAction> inputActionsDown = new List<InputAction>();

        // A single action can land in more than one list in the same frame. On the frame a button
        // goes down, it is both held and pressed this frame.
        foreach (InputAction inputAction in (InputAction[])System.Enum.GetValues(typeof(InputAction)))
        {
            if(Get(inputAction))
            {
                inputActions.Add(inputAction);
            }
            if(Get(inputAction, InputActionType.ButtonUp)){
                inputActionsUp.Add(inputAction);
            }
            if(Get(inputAction, InputActionType.ButtonDown)){
                inputActionsDown.Add(inputAction);
            }
        }
        // Frames with no input at all raise no event, so listeners only run when something
        // happened.
        if(inputActions.Any() || inputActionsUp.Any() || inputActionsDown.Any())
            EventManager.Instance.CallInputActionEvent(inputActions, inputActionsUp, inputActionsDown);
    }

    /// <summary>
    /// Leaving out inputActionType means Button, which asks whether the action is currently held.
    /// Values outside the three handled types return false.
    /// </summary>
    public bool Get(InputAction inputAction, InputActionType inputActionType = InputActionType.Button)
    {
        return inputActionType switch
        {
            InputActionType.Button => player.actions[inputAction.ToString()].IsPressed(),
            InputActionType.ButtonUp => player.actions[inputAction.ToString()].WasReleasedThisFrame(),
            InputActionType.ButtonDown => player.actions[inputAction.ToString()].WasPressedThisFrame(),
            _ => false
        };
    }

    public Vector2 GetPlayerAxis()
    {
        return player.actions[InputAction.Move.ToString()].ReadValue<Vector2>();
    }

    public Vector2 GetMousePosition()
    {
        if (Mouse.current != null)
            return Mouse.current.position.ReadValue();
        // With no mouse device connected, the fixed value (0.5, 0.5) is returned instead of a
        // pointer position.
        return new Vector2(0.5f,0.5f);
    }

    public float GetZoom()
    {
        return player.actions[InputAction.Zoom.ToString()].ReadValue<float>();
    }
    
    /// <summary>
    /// Static so callers need no instance. It returns false when the scene has no EventSystem.
    /// </summary>
    public static bool IsMouseOverUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
