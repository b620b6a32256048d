using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.UI.Tooltip;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class UIExtensions
{
    // Register tabs that will remove/add a content screen based on which of the tab buttons is pressed
    public static void RegisterTab(this Button button, GameObject objectToEnable, List<GameObject> allTabs)
    {
        button.onClick.AddListener(() =>
        {
            // Every other tab is hidden before the chosen one is shown, and open tooltips are
            // closed because they may belong to the hidden tab.
            allTabs.Where(x => x != objectToEnable).ToList().ForEach(x => x.SetActive(false));
            objectToEnable.SetActive(true);
            TooltipManager.HideAll();
        });
    }

    // Register tabs that will remove/add a content screen based on which of the tab buttons is pressed
    public static void RegisterTabWithAction(this Button button, GameObject objectToEnable, List<GameObject> allTabs, System.Action action)
    {
        button.onClick.AddListener(() =>
        {
            allTabs.Where(x => x != objectToEnable).ToList().ForEach(x => x.SetActive(false));
            objectToEnable.SetActive(true);
            TooltipManager.HideAll();
            // The action runs after the tab switch, so it sees the new tab already active.
            action();
        });
    }

    // Register confirmation dialog a given button, pretty fixed
    public static void RegisterWithConfirmationDialog(this Button button, string textKey, System.Action positiveAction, System.Action negativeAction = null,
        string positiveTextKey = "", string negativeTextKey = "")
    {
        // The text key and callbacks are captured when the listener is registered. Empty button
        // keys are passed straight through to the dialog manager.
        button.onClick.AddListener(() => MonoSingleton<ConfirmationDialogManager>.Instance.ShowSimpleConfirmationDialog(textKey, positiveAction, negativeAction,
            positiveTextKey, negativeTextKey, true));
    }

    // Register confirmation dialog a given button, but with custom content
    public static void RegisterWithConfirmationDialog(this Button button, GameObject content, System.Action positiveAction, System.Action negativeAction = null,
        string positiveTextKey = "", string negativeTextKey = "")
    {
        // The same content object is reused each time the button is clicked.
        button.onClick.AddListener(() => MonoSingleton<ConfirmationDialogManager>.Instance.ShowCustomConfirmationDialog(content, positiveAction,
            negativeAction, positiveTextKey, negativeTextKey, true));
    }
}
