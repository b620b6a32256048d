/*
 * Changes the game state as the required TMP_InputField gains or loses focus: selectedState on
 * select and deselectedState on deselect, whatever the state was before. The listeners are
 * attached in Awake.
 */
using RensaTro;
using RensaTro.Enums;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_InputField))]
public class ChangeStateOnTMPTextSelection : MonoBehaviour
{
    public GameState selectedState = GameState.TYPING;
    public GameState deselectedState = GameState.IN_MENU;

    private void Awake()
    {
        var onSkipCheckbox = GetComponent<TMP_InputField>();
        onSkipCheckbox.onDeselect.AddListener(OnDeselect);
        onSkipCheckbox.onSelect.AddListener(OnSelect);
    }

    private void OnDeselect(string arg0)
    {
        StateManager.Instance().ChangeGameState(deselectedState);
    }

    private void OnSelect(string arg0)
    {
        StateManager.Instance().ChangeGameState(selectedState);
    }
}
