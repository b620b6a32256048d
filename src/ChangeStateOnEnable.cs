/*
 * While enabled, sets the game state to stateToSet, storing the previous state on enable and
 * restoring it on disable.
 */
using RensaTro;
using RensaTro.Enums;
using UnityEngine;

public class ChangeStateOnEnable : MonoBehaviour
{
    public GameState stateToSet = GameState.TYPING;

    private GameState lastState;
    private void OnEnable()
    {
        lastState = StateManager.Instance().CurrentState;
        StateManager.Instance().ChangeGameState(stateToSet);
    }

    private void OnDisable()
    {
        StateManager.Instance().ChangeGameState(lastState);
    }
}
