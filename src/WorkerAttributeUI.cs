/*
 * Panel showing one worker's details, kept as a single instance. OpenUI fills the attributes,
 * inventory, route and current target from a WorkerController, focuses the camera on a transform,
 * records the worker's id and puts the game into the menu state. UpdateIfOpen, CloseUI(Guid) and
 * the boot confirmation all act on that recorded id. CloseUI hides the panel, optionally resets
 * the camera, clears the followed worker and lets WindowManager restore the game state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using RensaTro;
using RensaTro.Enums;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Pathfinding;
using RensaTro.UI.Tooltip;
using ModCore;
using ResourceManager = RensaTro.ResourceManager;

public class WorkerAttributeUI : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake, and any later copy destroys its whole GameObject.
    /// </summary>
    public static WorkerAttributeUI Instance;

    public (WorkerController worker, Transform position) CurrentlyFollowing { get; set; }
    
    public GameObject content;
    
    public TMP_Text NameField;
    public TMP_Text ageField;
    public TMP_Text genderField;
    public TMP_Text interestsField;
    public TMP_Text favoriteAnimalField;
    public Button closeButton;
    public Button bootButton;
    public TextTooltipTrigger bootTooltip;

    public InventoryVisualizer inventoryVisualizer;

    public RouteSummary routeSummary;
    
    public Route Route { get; private set; }

    public GameObject nextTargetParent;
    public Image nextTargetImage;
    public TextTooltipTrigger nextTargetTooltip;
    public GridObject NextTarget { get; private set; }


    public WorkerAttributes attributes;
    public ResourceManager inventory;
    public Guid openWorkerId;

    /// <summary>
    /// The panel counts as open exactly while content is active.
    /// </summary>
    public bool IsOpen()
    {
        return content.gameObject.activeSelf;
    }
    
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            CurrentlyFollowing = (null, null);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The lambda calls CloseUI with its default reset, so closing by button also resets the
        // camera target.
        closeButton.onClick.AddListener(()=>CloseUI());
        bootButton.onClick.AddListener(FireWorker);
        
        bootTooltip.header = "lbl_worker_attributes_boot_worker_header".Translate();
        bootTooltip.content = "lbl_worker_attributes_boot_worker_content".Translate();
    }
    
    public void SetAttributes(WorkerAttributes newAttributes)
    {
        this.attributes = newAttributes;
        
        UpdateFields();
    }

    void UpdateFields()
    {
        // Male workers use maleName and any other gender uses femaleName, and the enum name is
        // translated and then looked up again through GetLocalisedValue.
        string getName = LocalisationSystem.GetLocalisedValue(attributes.gender == GenderType.Male ? attributes.maleName.ToString().Translate() : attributes.femaleName.ToString().Translate());
        NameField.SetText(getName + " " + LocalisationSystem.GetLocalisedValue(attributes.lastName.ToString().Translate()));
        ageField.SetText(attributes.Age.ToString());
        // Enum names are lowercased to serve as localisation keys.
        genderField.SetText(LocalisationSystem.GetLocalisedValue(attributes.gender.ToString().ToLower()));
        interestsField.SetText(LocalisationSystem.GetLocalisedValue(attributes.interests.ToString().ToLower()));
        favoriteAnimalField.SetText(LocalisationSystem.GetLocalisedValue(attributes.favoriteAnimal.ToString().ToLower()));
    }

    public void OpenUI(WorkerController worker, Transform objectToFocusOn)
    {
        CurrentlyFollowing = (worker, objectToFocusOn);
        
        // Each section is refreshed only when the worker has data for it, so a null one leaves
        // what the previous worker showed.
        if (worker.attributes != null)
        {
            SetAttributes(worker.attributes);
        }
        
        if (worker.Inventory != null)
        {
            SetInventory(worker.Inventory);
            inventoryVisualizer.Initialize(inventory);
        }
        
        if (worker.Route != null)
        {
            routeSummary.gameObject.SetActive(true);
            Route = worker.Route;
            routeSummary.Initialize(Route, default);
        }
        else
        {
            routeSummary.gameObject.SetActive(false);
        }
        NextTarget = worker.CurrentTarget();
        SetCurrentTargetUI();
        
        
        content.gameObject.SetActive(true);
        
        if (objectToFocusOn != null)
        {
            // The CameraController is found on a parent of the object tagged MainCamera and is
            // looked up on every open.
            GameObject.FindGameObjectWithTag("MainCamera").GetComponentInParent<CameraController>().SetTarget(objectToFocusOn);
        }
        
        openWorkerId = worker.Id;
        StateManager.Instance().ChangeGameState(GameState.IN_MENU);
    }

    private void SetCurrentTargetUI()
    {
        // Matches only a non-null target whose definition implements IBuildingDefinition, and
        // anything else, including no target, hides the target area.
        if (NextTarget is { GridTypeDefinition: IBuildingDefinition asTypedDefinition })
        {
            nextTargetImage.sprite = asTypedDefinition.GetSprite(NextTarget.ModelIndex);
            nextTargetTooltip.header = asTypedDefinition.GetLocalizedName();
            nextTargetTooltip.content = asTypedDefinition.GetLocalizedDescription();
            nextTargetParent.SetActive(true);
            return;
        }
        
        nextTargetParent.SetActive(false);
    }

    private void SetTarget(Guid id)
    {
        var worker = WorkerManager.Instance.GetWorkerById(id);
        NextTarget = worker.CurrentTarget();
        SetCurrentTargetUI();
    }
    
    public void UpdateIfOpen(Guid id)
    {
        if (!id.Equals(openWorkerId))
        {
            return;
        }
        
        // Redraws from the stored inventory reference, not from a fresh lookup of the worker.
        inventoryVisualizer.Initialize(inventory);
        SetTarget(id);
    }

    private void SetInventory(ResourceManager inventory)
    {
        this.inventory = inventory;
    }

    public void CloseUI(bool reset = true)
    {
        // Returning early keeps repeated calls from resetting the camera or touching the game
        // state again.
        if (!IsOpen())
        {
            return;
        }
        
        content.gameObject.SetActive(false);

        // Passing false leaves the camera on its current target.
        if (reset)
        {
            GameObject.FindGameObjectWithTag("MainCamera").GetComponentInParent<CameraController>().ResetTarget();
        }
        
        routeSummary.CleanUp(); 
        CurrentlyFollowing = (null, null);
        
        // Called last, once this panel is already inactive.
        WindowManager.Instance.ToggleGameStateIfNoWindowsOpen();
    }

    public void CloseUI(Guid id)
    {
        // Closes with the camera reset, and only when id is the worker last opened.
        if (id.Equals(openWorkerId))
        {
            CloseUI();
        }
    }

    void FireWorker()
    {
        ConfirmationDialogManager.Instance.ShowSimpleConfirmationDialog("game_dialog_confirm_boot_worker",
            () =>
            {
                // openWorkerId is read when the player confirms, not when the dialog opens.
                WorkerManager.Instance.BootWorker(openWorkerId);
            });
    }
}
