/*
 * A two-button confirmation dialog that is set up through one of three Init overloads and destroys
 * itself once answered. Each overload may swap the positive button's click sound or fill a
 * localised message. InitActions then sets localised labels on both buttons and wires their
 * clicks. Either click runs its action if one was given, asks ConfirmationDialogManager to remove
 * the backdrop, clears its IsDialogOpen flag and destroys the dialog; OnDestroy removes the click
 * listeners.
 */
using System;
using RensaTro;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ConfirmationDialog : MonoBehaviour {

    [SerializeField] 
    private Button positiveButton;
    [SerializeField]
    private Button negativeButton;
    [SerializeField]
    private TMP_Text actionText;

    [SerializeField] 
    private string defaultPositiveKey = "game_dialog_confirm";

    [SerializeField] 
    private string defaultNegativeKey = "game_dialog_decline";

    public void Init(string textKey, AudioClip customSFX, Action positiveAction, Action negativeAction = null, string positiveTextKey = "", string negativeTextKey = "", string[] substitutions = null)
    {
        if (customSFX != null)
        {
            // Requires a ButtonSFX on the positive button; that component reads the clip at click
            // time, so the swap applies to the next click.
            this.positiveButton.GetComponent<ButtonSFX>().SFX = customSFX;
        }
        if (actionText != null)
        {
            // A null substitutions array is replaced with an empty one before the lookup.
            actionText.SetText(LocalisationSystem.GetLocalisedValueSubstitute(textKey, substitutions ?? Array.Empty<string>()));
        }
        InitActions(positiveAction, negativeAction, positiveTextKey, negativeTextKey);
    }

    public void Init(Action positiveAction, Action negativeAction = null, string positiveTextKey = "", string negativeTextKey = "")
    {
        InitActions(positiveAction, negativeAction, positiveTextKey, negativeTextKey);
    }

    public void Init(AudioClip customSFX, Action positiveAction, Action negativeAction = null, string positiveTextKey = "", string negativeTextKey = "")
    {
        if (customSFX != null)
        {
            this.positiveButton.GetComponent<ButtonSFX>().SFX = customSFX;
        }
        InitActions(positiveAction, negativeAction, positiveTextKey, negativeTextKey);
    }

    private void InitActions(Action positiveAction, Action negativeAction = null, string positiveTextKey = "", string negativeTextKey = "")
    {
        // A null, empty or whitespace key falls back to the serialized default key, so passing ""
        // gives the standard labels.
        positiveButton.GetComponentInChildren<TMP_Text>().SetText(LocalisationSystem.GetLocalisedValue(string.IsNullOrWhiteSpace(positiveTextKey) ? defaultPositiveKey : positiveTextKey));
        negativeButton.GetComponentInChildren<TMP_Text>().SetText(LocalisationSystem.GetLocalisedValue(string.IsNullOrWhiteSpace(negativeTextKey) ? defaultNegativeKey : negativeTextKey));
        positiveButton.onClick.AddListener(()=>
        {
            CloseDialog(positiveAction);
        });
        negativeButton.onClick.AddListener(()=>
        {
            // A null negative action still closes the dialog, so declining without a callback just
            // dismisses it.
            CloseDialog(negativeAction);
        });
    }

    private void CloseDialog(Action action)
    {
        if (action != null)
        {
            action.Invoke();
        }
        MonoSingleton<ConfirmationDialogManager>.Instance.RemoveBackdrop();
        MonoSingleton<ConfirmationDialogManager>.Instance.IsDialogOpen = false;
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        positiveButton.onClick.RemoveAllListeners();
        negativeButton.onClick.RemoveAllListeners();
    }
}
