/*
 * One row in the request list, filled by Init from a task and linked to the shared detail panel.
 * Pointer enter and exit mark the row as hovered and scale it up or back down. A global
 * primary-interact input opens the task in the detail panel, but only on the hovered row. Init is
 * called again whenever the task changes, rewriting the deadline, reward, icons, counts and border
 * colour.
 */
using RensaTro;
using RensaTro.Items;
using Events;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class FactionRequestUIItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TMP_Text factionName;
    [SerializeField] private TMP_Text quantity;
    [SerializeField] private TMP_Text deadline;
    [SerializeField] private TMP_Text reward;
    [SerializeField] private InventoryItemUI inventoryItemUI;
    [SerializeField] private Image newBlueprintIcon;
    [SerializeField] private Image border;
    [SerializeField] private Color colorAccepted;
    [SerializeField] private Color colorFailedFinished;
    [SerializeField] private Color colorSuccessFinished;

    private ResourceManager _inventory;
    private FactionRequestUI _factionRequestUI;
    private FactionRequestTask _factionRequest;
    private RectTransform _rect;

    private int _myIndex;
    /// <summary>
    /// Set only while the pointer is over this row. It restricts the global click to the hovered
    /// row.
    /// </summary>
    private bool _isSelected;

    private void Start()
    {
        _rect = GetComponent<RectTransform>();
    }
    
    private void OnEnable()
    {
        // Subscribes only while the row is enabled, so hidden or destroyed rows stop reacting to
        // input.
        MonoSingleton<EventManager>.Instance.InputAction += OnInputAction;
    }

    private void OnDisable()
    {
        MonoSingleton<EventManager>.Instance.InputAction -= OnInputAction;
    }
    
    private void OnInputAction(object sender, InputActionEventArgs eventArgs)
    {
        // Every row receives this input. FactionClicked keeps only the hovered row.
        if (eventArgs.MatchesButtonDown(InputAction.InteractPrimary))
        {
            FactionClicked();
        }
    }

    private void FactionClicked()
    {
        if (_isSelected)
        {
            _factionRequestUI.ShowRequestOrResultPane(_factionRequest);
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        _isSelected = true;
        // Grows the row to 110% over 0.1 seconds while it is hovered.
        LeanTween.scale(_rect, new Vector3(1.1f, 1.1f, 1.1f), 0.1f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isSelected = false;
        LeanTween.scale(_rect, new Vector3(1f, 1f, 1f), 0.1f);
    }

    public void Init(FactionRequestTask request, FactionRequestUI factionRequestUI)
    {
        _factionRequestUI = factionRequestUI;
        _factionRequest = request;
        factionName.SetText(MonoSingleton<FactionManager>.Instance.GetFactionName(request.faction));
        
        // A finished request shows a fixed label in place of the day count.
        if (MonoSingleton<FactionRequestManager>.Instance.IsRequestFinished(request))
        {
            deadline.SetText(LocalisationSystem.GetLocalisedValue("lbl_request_finished"));
        }
        else
        {
            // Exactly one day uses the singular key. Any other count is substituted into the
            // plural one.
            var deadlineKey = (request.DurationLeft == 1
                ? LocalisationSystem.GetLocalisedValue("lbl_requests_deadline_day")
                : LocalisationSystem.GetLocalisedValueSubstitute("lbl_requests_deadline_days",
                    request.DurationLeft.ToString())
            );
        
            deadline.SetText(deadlineKey);
        }
        
        reward.SetText(request.reward.ToString());
        
        // Uses the general item type unless it is None, and otherwise the specific type, matching
        // the detail panel.
        var requestedItemType = request.GetItemType() != (long) RensaTro.Enums.ItemType.None ? request.GetItemType() : request.GetSpecificItemType();
        newBlueprintIcon.gameObject.SetActive(
            MonoSingleton<FactionRequestManager>.Instance.IsItemBlueprintUnlocked(requestedItemType));

        // The border is only changed for accepted requests. For unaccepted ones it is left as it
        // is.
        if (request.accepted)
        {
            border.gameObject.SetActive(true);
            
            // An open accepted request gets the accepted colour. A finished one turns to the
            // success colour if every item was delivered, and to the failure colour otherwise.
            if (!MonoSingleton<FactionRequestManager>.Instance.IsRequestFinished(request))
            {
                border.color = colorAccepted;
            }
            else if (request.AllItemsDelivered())
            {
                border.color = colorSuccessFinished;
            }
            else if (!request.AllItemsDelivered())
            {
                border.color = colorFailedFinished;
            }
        }

        inventoryItemUI.InitializeWithoutQuantity(null, request.requestedItem);
        quantity.SetText($"{request.deliveredItemCount}/{request.RequestedItemCount()}");
    }
}
