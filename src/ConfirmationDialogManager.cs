/*
 * Spawns confirmation dialogs from a prefab as children of this persistent singleton object and
 * gives each one its callbacks and labels through ConfirmationDialog.Init. Every show call shares
 * one backdrop image and one IsDialogOpen flag. The flag is set to true on each show, and the
 * backdrop follows the useBackDrop of the most recent call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Global confirmation dialog manager
/// </summary>
public class ConfirmationDialogManager : MonoSingleton<ConfirmationDialogManager>
{
    [SerializeField] private GameObject textConfirmationDialog;
    [SerializeField] private Image backDropImage;

    public bool IsDialogOpen { get; set; }

    public void Start()
    {
        // Keeps the manager, and any dialogs parented under it, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Text dialog with optional string substitutions and no custom sound, so the SFX argument is
    /// passed as null.
    /// </summary>
    public void ShowSimpleConfirmationDialog(string textKey, Action positiveAction, Action negativeAction = null, string positiveTextKey = "", string negativeTextKey = "", bool useBackDrop = true, string[] substitutions = null)
    {
        var dialog = Instantiate(textConfirmationDialog, transform);
        var confirmation = dialog.GetComponent<ConfirmationDialog>();
        confirmation.Init(textKey, null, positiveAction, negativeAction, positiveTextKey, negativeTextKey, substitutions);
        backDropImage.enabled = useBackDrop;
        IsDialogOpen = true;
    }

    /// <summary>
    /// Same as the first overload, but it takes a custom sound clip and passes null for
    /// substitutions.
    /// </summary>
    public void ShowSimpleConfirmationDialog(string textKey, AudioClip customSFX, Action positiveAction, Action negativeAction = null, string positiveTextKey = "", string negativeTextKey = "", bool useBackDrop = true)
    {
        var dialog = Instantiate(textConfirmationDialog, transform);
        var confirmation = dialog.GetComponent<ConfirmationDialog>();
        confirmation.Init(textKey, customSFX, positiveAction, negativeAction, positiveTextKey, negativeTextKey, null);
        backDropImage.enabled = useBackDrop;
        IsDialogOpen = true;
    }

    /// <summary>
    /// The caller's prefab must carry a ConfirmationDialog component, or GetComponent returns null
    /// and the Init call throws.
    /// </summary>
    public void ShowCustomConfirmationDialog(GameObject content, Action positiveAction, Action negativeAction = null, string positiveTextKey = "", string negativeTextKey = "", bool useBackDrop = true)
    {
        var dialog = Instantiate(content, transform);
        var confirmation = dialog.GetComponent<ConfirmationDialog>();
        confirmation.Init(positiveAction, negativeAction, positiveTextKey, negativeTextKey);
        backDropImage.enabled = useBackDrop;
        IsDialogOpen = true;
    }

    /// <summary>
    /// Hides the shared backdrop but leaves IsDialogOpen unchanged.
    /// </summary>
    public void RemoveBackdrop()
    {
        backDropImage.enabled = false;
    }
}
