/*
 * Shows the architect atelier's output buffer and its building research tree. Each tree node is a
 * BuildingResearchUISlot, and pressing one opens BuildingResearchTooltip for that research. The
 * tooltip unlocks the building by paying its requirements from the atelier's output buffer, plus
 * any gold cost. It then redraws the tree, so the slots pick up their new colors.
 */
using RensaTro.Audio;
using RensaTro.Buildings;
using RensaTro.Items;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public class ArchitectAtelierWindow : BaseBuildingWindow
{
	public ArchitectAtelier station { get; set; }

	[Header("Outputs")]
	[Space]
	[SerializeField] private InventoryVisualizer outputVisualizer;
	public BuildingResearchTooltip buildingResearchTooltip;

	[Header("Tree")]
	[SerializeField] private BuildingResearchTreeVisualizer treeVisualizer;

	public void Initialize(ArchitectAtelier newStation)
	{
		Initialize();

		station = newStation;

		outputVisualizer.Initialize(station.GetOutputBuffer());

		treeVisualizer.ShowTree(
			UnlockablesManager.Instance.buildingUnlocks,
			InitResearchUI
		);

		// When the window opens, the tooltip starts on the tree's root item.
		ShowBuildingResearchTooltip(UnlockablesManager.Instance.GetRootItem());
	}

	/// <summary>
	/// Called by the tree once for each node. It casts the node's data to
	/// BuildingResearchDefinition and gives the slot this window, so clicks can reach
	/// ShowBuildingResearchTooltip.
	/// </summary>
	public void InitResearchUI((GameObject treeItem, ITreeViewItem data) item)
	{
		item.treeItem.GetComponent<BuildingResearchUISlot>().Init((BuildingResearchDefinition)item.data, this);
	}

	public void ShowBuildingResearchTooltip(BuildingResearchDefinition milestone)
	{
		buildingResearchTooltip.Init(milestone, this);
		buildingResearchTooltip.gameObject.SetActive(true);
	}

	public void HideBuildingResearchTooltip()
	{
		buildingResearchTooltip.gameObject.SetActive(false);
	}

	public void Redraw()
	{
		treeVisualizer.Redraw();
	}
}

public class BuildingResearchTooltip : MonoBehaviour
{
	public TMP_Text title;
	public TMP_Text description;
	public TMP_Text notAvailableInDemoText;
	public Button unlock, close, debugUnlock;
	public Image icon;
	public RequirementVisualizer requirementVisualizer;
	/// <summary>
	/// Lower-case names of the only buildings that can be unlocked when the build is limited.
	/// AllowedInDemo lower-cases the item name before comparing, so "WoodSaw" matches "woodsaw".
	/// </summary>
	private readonly string[] allowedBuildings = new string[] {
		"woodsaw",
		"fastenerstation",
		"workbench",
		"quarry",
		"refinementstation",
		"storagecrate",
		"dirtroad",
		"woodenroad",
		"bench",
		"lanternpost",
		"noticeboard",
		"hedge",
		"flowerperk",
		"flagpole",
		"architectatelier",
		"roadsign",
		"tree" };

	private BuildingResearchDefinition buildingResearch;
	private ArchitectAtelierWindow window;
	private AudioClip _researchAudioClip;

	private void Start()
	{
		unlock.onClick.AddListener(AttemptUnlock);
		debugUnlock.onClick.AddListener(Unlock);
		close.onClick.AddListener(Close);

		// WaitForCompletion blocks until the clip has loaded.
		_researchAudioClip = Addressables.LoadAssetAsync<AudioClip>("Audio/SFX/UI/building_research_complete").WaitForCompletion();
	}

	public void Init(BuildingResearchDefinition buildingResearch, ArchitectAtelierWindow window)
	{
		this.window = window;
		this.buildingResearch = buildingResearch;

		title.text = buildingResearch.ItemToUnlock.GetLocalizedName();
		description.text = buildingResearch.ItemToUnlock.GetLocalizedDescription();

		icon.sprite = buildingResearch.Icon;

		// Overwrites the list on the shared definition, so each Init runs DuplicateForMaterials
		// again on the list stored by the previous call.
		buildingResearch.requirementsForUnlock = buildingResearch.requirementsForUnlock.SelectMany(r => r.DuplicateForMaterials()).ToList();
		// Gold appears as an extra requirement only when its cost is above 0.
		requirementVisualizer.Init(buildingResearch.requirementsForUnlock, buildingResearch.GoldResearchCost > 0 ? new ResourceRequirement(ResourceBase.GoldCoin, buildingResearch.GoldResearchCost) : null);
		// Unlock needs three things: the research can progress, it is not yet achieved, and it is
		// allowed in this build. The debug button skips the progress check.
		unlock.interactable = buildingResearch.IsPossibleToProgress() && !buildingResearch.Achieved && AllowedInDemo(buildingResearch);
		debugUnlock.interactable = !buildingResearch.Achieved && AllowedInDemo(buildingResearch);

		// Researches with no prerequisites, such as a root, show no unlock buttons at all.
		unlock.gameObject.SetActive(buildingResearch.PrerequisiteResearches.Any());
		debugUnlock.gameObject.SetActive(BuildFeatureManager.Instance.DebugAllowed && buildingResearch.PrerequisiteResearches.Any());
		notAvailableInDemoText.enabled = !AllowedInDemo(buildingResearch);
	}

	private bool AllowedInDemo(BuildingResearchDefinition buildingResearch)
	{
		// When the build is not limited, every research is allowed.
		return !BuildFeatureManager.Instance.LimitedBuild || allowedBuildings.Contains(buildingResearch.ItemToUnlock.Name.ToLower());
	}

	private void Close()
	{
		window.HideBuildingResearchTooltip();
	}

	private void AttemptUnlock()
	{
		// Both the material check and the gold check must pass before anything is removed.
		if (window.station.GetOutputBuffer().HasRequirements(buildingResearch.requirementsForUnlock)
			&& GoldHelper.HasEnoughGold(buildingResearch.GoldResearchCost))
		{
			window.station.GetOutputBuffer().RemoveResources(buildingResearch.requirementsForUnlock);
			GoldHelper.RemoveGold(buildingResearch.GoldResearchCost);

			Unlock();
		}
		else
		{
			ToastManager.Instance.ShowToast(ToastType.WARNING, LocalisationSystem.GetLocalisedValue("toast_info_not_enough_to_unlock_research"), 10f);
		}
	}

	private void Unlock()
	{
		UnlockablesManager.Instance.UnlockGridItem(buildingResearch.ItemToUnlock.Name);
		// The buttons are recomputed after the unlock, so an achieved research disables both of
		// them.
		unlock.interactable = buildingResearch.IsPossibleToProgress() && !buildingResearch.Achieved;
		debugUnlock.interactable = buildingResearch.IsPossibleToProgress() && !buildingResearch.Achieved;
		SoundManager.Instance.PlayEffect(_researchAudioClip);
		// The tree is redrawn before the tutorial and milestone checks run.
		window.Redraw();
		TutorialManager.Instance.CheckProgress();
		MilestoneManager.Instance.ProcessBuildingResearchMilestones();
	}
}

/// <summary>
/// A tree node that shows a research icon colored by its achieved state, and opens the tooltip when
/// pressed.
/// </summary>
public class BuildingResearchUISlot : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
{
	public BuildingResearchDefinition buildingResearch;
	private ArchitectAtelierWindow window;
	public Image icon;
	public Color unlockedColor;
	public Color lockedColor;

	public void Init(BuildingResearchDefinition milestone, ArchitectAtelierWindow window)
	{
		buildingResearch = milestone;
		this.window = window;

		icon.sprite = milestone.Icon;

		// Both the icon and this object's own Image are tinted with the same color.
		if (milestone.Achieved)
		{
			icon.color = unlockedColor;
			GetComponent<Image>().color = unlockedColor;
		}
		else
		{
			icon.color = lockedColor;
			GetComponent<Image>().color = lockedColor;
		}
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		window.ShowBuildingResearchTooltip(buildingResearch);
	}
}
