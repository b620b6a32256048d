/*
 * Drives a chain of tutorial milestones shown in a slide-out panel. Start takes the milestone
 * assigned in the inspector, keeps its asset name and works on its Clone result; OnLoad does the
 * same for the name stored in save data. Outside calls to the CheckProgress methods mark the
 * milestone achieved, and UpdateVisuals then refreshes the text and, once the milestone is
 * achieved, loads the next asset by incrementing the two-digit end of the name. Because loading
 * calls CheckProgress again, several already-met milestones can be passed through in one call, and
 * the chain ends with the panel hidden when no next asset loads.
 */
using RensaTro;
using RensaTro.Buildings;
using RensaTro.SaveSystem;
using RensaTro.Items;
using ModCore;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public class TutorialManager : MonoSingleton<TutorialManager>, ISaveSystemEntity
{
    [SerializeField] private MilestoneDefinition _currentTutorial;
    [SerializeField] private GameObject window;
    [SerializeField] private TMP_Text description;
    [SerializeField] private TMP_Text title;
    [SerializeField] private Button goToBuilding;
    [SerializeField] private Image icon;
    [SerializeField] private Image toggleImage;
    [SerializeField] private Sprite overrideSprite;
    [SerializeField] private GameObject popout;

    /// <summary>
    /// True while the panel is slid in; ToggleState flips it, and LoadNextTutorial reopens the
    /// panel for each new milestone.
    /// </summary>
    private bool openState = true;
    /// <summary>
    /// Asset name of the current milestone, used both to build the next asset path and as the saved
    /// value.
    /// </summary>
    string _currentTutorialName;
    private Button _toggleButton;

    public bool IsOpen()
    {
        return openState;
    }

    void Start()
    {
        if (popout)
        {
            _toggleButton = popout.GetComponentInChildren<Button>();
        }

        if (!(_toggleButton is null))
        {
            _toggleButton.onClick.AddListener(ToggleState);
        }

        if (!(goToBuilding is null))
        {
            goToBuilding.onClick.AddListener(GoToBuildingRelatedToCurrentTutorial);
        }

        if (_currentTutorial != null)
        {
            // The name is read before cloning so it stays the asset's own name; the increment step
            // needs it to end in two digits.
            _currentTutorialName = _currentTutorial.name;
            _currentTutorial = (MilestoneDefinition)_currentTutorial.Clone();
            if (!(window is null))
            {
                window.SetActive(true);
            }

            if (!(goToBuilding is null))
            {
                goToBuilding.gameObject.SetActive(tutorialHasValidBuilding());
            }
            UpdateVisuals();
            SetEnabled(GameOptionsManager.Instance.EnableTutorial);
        }
    }

    private void GoToBuildingRelatedToCurrentTutorial()
    {
        if (!tutorialHasValidBuilding())
        {
            return;
        }
        // Takes the first building on the grid with the milestone's building type; with none
        // placed, the button does nothing.
        var building = GridManager.GridBuilder.grid.GetAllGridObjectsBuildingsEnumerable().Select(x => x.Instance.GetComponent<BaseBuilding>())
            .FirstOrDefault(x => x.BuildingTypeId == _currentTutorial.BuildingTypeId);
        if (building == null)
        {
            return;
        }

        var camera = Camera.main.GetComponentInParent<CameraController>();
        var pos = building.transform.position;
        StartCoroutine(camera.MoveToWorldPositionOverTime(pos, 1f));
    }

    /// <summary>
    /// The pattern is not anchored, so it matches a 2 followed by eleven digits anywhere in the
    /// id's decimal text, e.g. 200000000005.
    /// </summary>
    private bool tutorialHasValidBuilding()
    {
        //BuildingSize 2 + counter pattern
        return Regex.IsMatch(_currentTutorial.BuildingTypeId.ToString(), @"2\d\d\d\d\d\d\d\d\d\d\d");
    }

    private void ToggleState()
    {
        // Closing slides the panel 300 units left and swaps in overrideSprite; opening moves it
        // back and clears the sprite, each over 0.5 seconds regardless of time scale.
        if (openState)
        {
            toggleImage.overrideSprite = overrideSprite;
            LeanTween.moveLocalX(gameObject, gameObject.transform.localPosition.x - 300f, 0.5f).setIgnoreTimeScale(true);
        }
        else
        {
            toggleImage.overrideSprite = null;
            LeanTween.moveLocalX(gameObject, gameObject.transform.localPosition.x + 300f, 0.5f).setIgnoreTimeScale(true);
        }
        openState = !openState;
    }

    private void LoadNextTutorial()
    {
        if (!_currentTutorial.Achieved)
        {
            return;
        }

        string incrementedName = IncrementStringEnding(_currentTutorialName);
        // The asset is loaded synchronously through WaitForCompletion from the Demo tutorial
        // folder, e.g. a name ending in 04 loads the asset ending in 05.
        MilestoneDefinition loadedTutorial = Addressables.LoadAssetAsync<MilestoneDefinition>($"Assets/Adressables/Tutorial/Demo/{incrementedName}.asset").WaitForCompletion();

        // Check if the asset was successfully loaded
        if (loadedTutorial != null)
        {
            _currentTutorial = (MilestoneDefinition)loadedTutorial.Clone(); // Cast the asset to MilestoneDefinition
            _currentTutorialName = loadedTutorial.name;
            if (!(goToBuilding is null))
            {
                goToBuilding.gameObject.SetActive(tutorialHasValidBuilding());
            }
            // CheckProgress updates the visuals, which call back here if the new milestone is
            // already met, so completed steps are skipped in a row.
            CheckProgress();
        }
        else
        {
            // No next asset means the chain is over: state is cleared and the panel is hidden, so
            // later progress checks just keep it hidden.
            _currentTutorial = null;
            _currentTutorialName = null;
            SetEnabled(false);
        }

        if (!openState && _currentTutorial != null)
        {
            ToggleState();
        }
    }
    private string IncrementStringEnding(string input)
    {
        // Check if input ends with two digits
        if (input.Length < 3 || !char.IsDigit(input[input.Length - 2]) || !char.IsDigit(input[input.Length - 1]))
        {
            return input;
        }

        // Extract the last two digits and parse them to an integer
        string lastTwoDigits = input.Substring(input.Length - 2);
        if (!int.TryParse(lastTwoDigits, out int endingNumber))
        {
            return input;
        }

        // Increment the ending by one
        endingNumber++;

        // Construct the new string with the incremented ending
        string incrementedString = input.Substring(0, input.Length - 2) + endingNumber.ToString("D2");

        return incrementedString;
    }

    public void CheckProgress()
    {
        if (_currentTutorial != null && CheckAchieved(_currentTutorial))
        {
            _currentTutorial.Achieved = true;
        }

        UpdateVisuals();
    }

    /// <summary>
    /// Only resource milestones can be marked here, but the visuals are refreshed either way, which
    /// can still advance a milestone already marked achieved.
    /// </summary>
    public void CheckProgressIfRelatedToResource()
    {
        if (_currentTutorial != null && _currentTutorial.RequirementType == MilestoneRequirementType.Resource && CheckAchieved(_currentTutorial))
        {
            _currentTutorial.Achieved = true;
        }

        UpdateVisuals();
    }

    /// <summary>
    /// An already achieved milestone stays achieved; requirement types not listed here never count
    /// as met.
    /// </summary>
    private bool CheckAchieved(MilestoneDefinition milestone)
    {
        switch (milestone.RequirementType)
        {
            case MilestoneRequirementType.Resource:
                return milestone.Achieved || milestone.ResourceMilestoneRequirement.HasAllRequirements();

            case MilestoneRequirementType.Building:
                return milestone.Achieved || milestone.BuildingRequirement.HasAllRequirements();

            case MilestoneRequirementType.Worker:
                return milestone.Achieved || milestone.WorkerRequirement.HasAllRequirements();

            case MilestoneRequirementType.Road:
                return milestone.Achieved || milestone.RoadRequirement.HasAllRequirements();

            case MilestoneRequirementType.BuildingResearch:
                return milestone.Achieved || milestone.BuildingResearchRequirement.HasAllRequirements();

            case MilestoneRequirementType.StatsKey:
                return milestone.Achieved || milestone.StatsKeyRequirement.HasAllRequirements();

            case MilestoneRequirementType.SpecialMilestone:
                return milestone.Achieved || MilestoneHelpers.GetSpecialRequirement(milestone.SpecialMilestoneRequirement).HasAllRequirements();

            default:
                return false;
        }
    }

    private void UpdateVisuals()
    {
        if (!popout)
        {
            return;
        }
        if (_currentTutorial == null)
        {
            SetEnabled(false);
            return;
        }

        var progress = _currentTutorial.GetProgress();
        // this is jank but what can you do :(
        var progressValue = _currentTutorial.Achieved ? progress.max : progress.current;
        var progressString = progress.max > 0 ? $" {progressValue}/{progress.max}" : "";

        title.text = $"{Localise(_currentTutorial.TitleKey)}{progressString}";
        description.text = Localise(_currentTutorial.DescriptionKey);

        icon.sprite = _currentTutorial.Icon;

        SetEnabled(GameOptionsManager.Instance.EnableTutorial);

        if (_currentTutorial.Achieved)
        {
            LoadNextTutorial();
        }
    }

    public void SetEnabled(bool value)
    {
        if (!(window is null))
        {
            window.SetActive(value);
        }
        if (!(popout is null))
        {
            popout.SetActive(value);
        }
    }

    public object OnSave()
    {
        // Only the name is saved; achievement is recomputed from game state by CheckProgress after
        // loading.
        return _currentTutorialName;
    }

    public void OnLoad(SaveData saveData)
    {
        var loadedTutorial = Addressables.LoadAssetAsync<MilestoneDefinition>($"Assets/Adressables/Tutorial/Demo/{saveData.currentTutorialName}.asset").WaitForCompletion();
        if (loadedTutorial == null)
        {
            Debug.LogWarning($"Current tutorial name for save data was '{saveData.currentTutorialName}'.");
            SetEnabled(false);
            return;
        }

        _currentTutorial = (MilestoneDefinition)loadedTutorial.Clone();
        _currentTutorialName = saveData.currentTutorialName;
        CheckProgress();
        SetEnabled(GameOptionsManager.Instance.EnableTutorial);
    }

    private string Localise(string value)
    {
        var v = value.Translate();
        // Text containing $PARAM$ gets the translated name of the scene's shipment station
        // building, built from the "building_" key prefix.
        return v.Contains("$PARAM$") ? LocalisationSystem.Substitute(v, ("building_" + WorldDataHelper.ShipmentStationForScene()).Translate()) : v;
    }

    public void CheckCameraProgress()
    {
        if (_currentTutorial != null && _currentTutorial.RequirementType == MilestoneRequirementType.SpecialMilestone)
        {
            var requirement = _currentTutorial.SpecialMilestoneRequirement;
            // Only the move and rotate camera milestones are rechecked here; other special
            // milestones are left to the general checks.
            if (requirement == SpecialMilestones.MoveCamera || requirement == SpecialMilestones.RotateCamera)
            {
                CheckProgress();
            }
        }
    }
}
