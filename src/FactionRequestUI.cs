/*
 * Detail panel for a single faction request, switching between an empty pane and a request pane.
 * ShowRequestOrResultPane stores the task and asks the manager for its result. A non-null result
 * selects the result layout, with only the accept-result button shown. Otherwise the request
 * layout is used, where the buttons depend on whether the request was accepted. Each button
 * handler first calls the manager and then redraws from _currentRequest, or clears the panel after
 * a result is accepted. The panel also redraws itself when the manager reports that the task it
 * shows has changed.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.UI.Tooltip;
using Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FactionRequestUI : MonoBehaviour
{
    [SerializeField] private GameObject emptyPane;
    [SerializeField] private GameObject requestPane;
    [SerializeField] private GameObject requiredComponentPrefab;
    [SerializeField] private FactionLevelVisualizer factionLevelVisualizer;
    [SerializeField] private TMP_Text factionName;
    [SerializeField] private TMP_Text requestTitle;
    [SerializeField] private TMP_Text quantity;
    [SerializeField] private TMP_Text requestedItemName;
    [SerializeField] private TMP_Text deadline;
    [SerializeField] private TMP_Text reward;
    [SerializeField] private InventoryItemUI inventoryItemUI;
    [SerializeField] private Image newBlueprintIcon;
    [SerializeField] private Image otherRewardIcon;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button debugAcceptButton;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button shipmentsButton;
    [SerializeField] private Button acceptResultButton;
    [SerializeField] private TextTooltipTrigger otherReward;
    [SerializeField] private Transform requiredComponentsParent;

    /// <summary>
    /// Task currently shown. It is null while the empty pane is visible, and every button handler
    /// acts on it.
    /// </summary>
    private FactionRequestTask _currentRequest;
    /// <summary>
    /// Result the manager returned for _currentRequest. Non-null selects the result layout.
    /// </summary>
    private FactionRequestResult _currentResult;
    /// <summary>
    /// Rows created for the required components, kept so that the next redraw can destroy them.
    /// </summary>
    private readonly List<GameObject> requiredComponentInstances = new List<GameObject>();


    private void Start()
    {
        factionName.SetText(LocalisationSystem.GetLocalisedValue("faction_empty"));

        acceptButton.onClick.AddListener(OnAcceptButtonClick);
        debugAcceptButton.onClick.AddListener(OnDebugAcceptButtonClick);
        cancelButton.onClick.AddListener(OnCancelButtonClick);
        acceptResultButton.onClick.AddListener(OnAcceptResultButtonClick);
        
        MonoSingleton<FactionRequestManager>.Instance.factionRequestUpdated += OnFactionRequestUpdated;
        
        ShowEmptyPane();
    }

    private void OnDestroy()
    {
        MonoSingleton<FactionRequestManager>.Instance.factionRequestUpdated -= OnFactionRequestUpdated;
    }

    private void OnFactionRequestUpdated(object sender, FactionRequestTask request)
    {
        // Updates to other requests are ignored. Only the request on display is redrawn.
        if (_currentRequest == request)
        {
            ShowRequestOrResultPane(request);
        }
    }

    public void ShowEmptyPane()
    {
        // Clears both fields so that later updates from the manager no longer match anything
        // shown.
        _currentRequest = null;
        _currentResult = null;
        TogglePane(true, false);
        
        factionName.SetText(LocalisationSystem.GetLocalisedValue("faction_empty"));
    }
    
    public void ShowRequestOrResultPane(FactionRequestTask request)
    {
        _currentRequest = request; 
        _currentResult =
            MonoSingleton<FactionRequestManager>.Instance.GetResultForFinishedRequest(request);

        factionLevelVisualizer.Init(_currentRequest.faction);
        factionName.SetText(MonoSingleton<FactionManager>.Instance.GetFactionName(request.faction));

        // Uses the general item type unless it is None, and then uses the specific item type
        // instead. The matching translator is picked by the same test, and the localized name is
        // substituted into the request's title key.
        var requestedItemType = _currentRequest.GetItemType() != (long) RensaTro.Enums.ItemType.None ? _currentRequest.GetItemType() : _currentRequest.GetSpecificItemType();
        string requestedItemLocalized = _currentRequest.GetItemType() != (long) RensaTro.Enums.ItemType.None
            ? EntityIdTranslator.TranslateGuidToItemType(requestedItemType)
            : EntityIdTranslator.TranslateGuidToSpecificItemType(requestedItemType);
        var title = LocalisationSystem.GetLocalisedValueSubstitute(_currentRequest.title, requestedItemLocalized);
        requestTitle.SetText(title);
        
        newBlueprintIcon.gameObject.SetActive(
            MonoSingleton<FactionRequestManager>.Instance.IsItemBlueprintUnlocked(requestedItemType));
        inventoryItemUI.InitializeWithoutQuantity(null, _currentRequest.requestedItem);
        // Shown as delivered over requested, for example "3/10" after three of ten items.
        quantity.SetText($"{_currentRequest.deliveredItemCount}/{_currentRequest.RequestedItemCount()}");
        ShowRequiredComponents();
        // When the requested item or its inner resource is null, the null-conditional passes null
        // to SetText.
        requestedItemName.SetText(_currentRequest.requestedItem?.InnerResource?.GetResourceKeys().First().Localised);
        
        // A finished request with a result always takes the result layout, whether or not it was
        // accepted.
        if (_currentResult != null)
        {
            HandleResultPane();
        }
        else
        {
            HandleRequestPane();
        }

        TogglePane(false, true);
    }

    private void HandleRequestPane()
    {
        // Uses the singular label when exactly one day is left. Any other count is substituted
        // into the plural key; for example, 4 gives the "days" text with "4".
        var deadlineKey = (_currentRequest.DurationLeft == 1
                ? "lbl_requests_deadline_day".Translate()
                : LocalisationSystem.GetLocalisedValueSubstitute("lbl_requests_deadline_days",
                    _currentRequest.DurationLeft.ToString())
            );

        deadline.SetText(deadlineKey);
        reward.SetText(_currentRequest.reward.ToString());
        otherReward.gameObject.SetActive(false);

        // An accepted request can be cancelled or have its shipments viewed. The debug accept
        // button appears only when the build feature manager allows debugging. An unaccepted
        // request offers only Accept.
        if (_currentRequest.accepted)
        {
            acceptButton.gameObject.SetActive(false);
            debugAcceptButton.gameObject.SetActive(MonoSingleton<BuildFeatureManager>.Instance.DebugAllowed);
            cancelButton.gameObject.SetActive(true);
            shipmentsButton.gameObject.SetActive(true);
        }
        else
        {
            acceptButton.gameObject.SetActive(true);
            debugAcceptButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            shipmentsButton.gameObject.SetActive(false);
        }

        acceptResultButton.gameObject.SetActive(false);
    }

    private void HandleResultPane()
    {
        deadline.SetText(_currentResult.resultMessage.Translate());
        reward.SetText(_currentResult.reward.ToString());
        
        // Only one extra reward is shown. An unlocked building takes precedence over a blueprint,
        // and with neither the tooltip object is hidden.
        if (_currentResult.unlockedBuilding != null)
        {
            otherRewardIcon.sprite = _currentResult.unlockedBuilding.GetSprite();
            otherReward.header = "lbl_requests_unlocked_building".Translate();
            otherReward.content = _currentResult.unlockedBuilding.GetLocalizedName();
            otherReward.gameObject.SetActive(true);
        }
        else if (_currentResult.unlockedBlueprint != null)
        {
            // Takes the sprite and localized name for the blueprint from its internal resource,
            // looked up by the blueprint's name.
            var requestedItemKeys = _currentResult.unlockedBlueprint.InternalResource
                .GetResourceKey(null, _currentResult.unlockedBlueprint.Name);
            otherRewardIcon.sprite = requestedItemKeys.Sprite;
            otherReward.header = "lbl_requests_unlocked_blueprint".Translate();
            otherReward.content = requestedItemKeys.Localised;
            otherReward.gameObject.SetActive(true);
        }
        else
        {
            otherReward.gameObject.SetActive(false);
        }
        

        // A result only needs acknowledging, so every request action is hidden.
        acceptButton.gameObject.SetActive(false);
        debugAcceptButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        shipmentsButton.gameObject.SetActive(false);
        acceptResultButton.gameObject.SetActive(true);
    }

    private void ShowRequiredComponents()
    {
        // Object.Destroy is deferred to the end of the frame, so the list is cleared right away
        // and rebuilt instead of waiting for the objects to go.
        foreach (var instance in requiredComponentInstances)
        {
            Destroy(instance);
        }

        requiredComponentInstances.Clear();
        // With no components, the whole section is hidden and no rows are made.
        if (!_currentRequest.GetComponents().Any())
        {
            requiredComponentsParent.gameObject.SetActive(false);
            return;
        }
        
        foreach (var component in _currentRequest.GetComponents())
        {
            var instance = Instantiate(requiredComponentPrefab, requiredComponentsParent);
            // Each component gets its own row under the shared parent. The row is tracked so that
            // the next redraw can remove it.
            instance.GetComponent<RequirementItemUI>().Init(component, false, false);
            requiredComponentInstances.Add(instance);
        }
        
        requiredComponentsParent.gameObject.SetActive(true);
    }
    
    private void OnAcceptButtonClick()
    {
        MonoSingleton<FactionRequestManager>.Instance.AcceptRequest(_currentRequest);
        // Redraws so that the buttons move to the accepted layout.
        ShowRequestOrResultPane(_currentRequest);
    }

    private void OnDebugAcceptButtonClick()
    {
        MonoSingleton<FactionRequestManager>.Instance.AcceptRequest(_currentRequest);
        // Accepts and then finishes the request straight away, so the redraw may now find a
        // result.
        MonoSingleton<FactionRequestManager>.Instance.DebugFinishRequest(_currentRequest);
        ShowRequestOrResultPane(_currentRequest);
    }

    private void OnCancelButtonClick()
    {
        MonoSingleton<ConfirmationDialogManager>.Instance.ShowSimpleConfirmationDialog(
            "game_dialog_confirm_request_cancellation",
            () =>
            {
                // Runs only after confirmation. It uses whatever _currentRequest holds when the
                // dialog is confirmed.
                MonoSingleton<FactionRequestManager>.Instance.FinishRequest(_currentRequest);
                ShowRequestOrResultPane(_currentRequest);
            }
        );
    }

    private void OnAcceptResultButtonClick()
    {
        MonoSingleton<FactionRequestManager>.Instance.AcceptResult(_currentResult);
        // Once the result is handed back, nothing is left to show, so the panel empties.
        ShowEmptyPane();
    }
    
    /// <summary>
    /// Both flags default to false, so a call without arguments hides both panes.
    /// </summary>
    private void TogglePane(bool empty = false, bool request = false)
    {
        emptyPane.SetActive(empty);
        requestPane.SetActive(request);
    }
}
