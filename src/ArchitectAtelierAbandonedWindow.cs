/*
 * Shows an abandoned architect atelier: its output buffer and the resources needed to restore it.
 * Paying those resources from the output buffer, or pressing the debug button, removes the
 * abandoned building from the grid. It then loads a new building of the type passed to Initialize,
 * with the same id, grid cell and facing. The old output buffer is then handed to the restored
 * ArchitectAtelier.
 */
using System.Collections.Generic;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Items;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ArchitectAtelierAbandonedWindow : BaseBuildingWindow
{
	public ArchitectAtelierAbandoned station { get; set; }

	[SerializeField] private InventoryVisualizer outputVisualizer;
	[SerializeField] private RequirementVisualizer requirementsVisualizer;
	[SerializeField] private List<ResourceRequirement> requirementsForUnlock;
	[SerializeField] private Button _tryUnlockButton;
	[SerializeField] private Button _debugUnlockButton;

	/// <summary>
	/// The building type that replaces this one once it is unlocked.
	/// </summary>
	private BuildingType _harborType;

	public void Initialize(ArchitectAtelierAbandoned newStation, BuildingType architectAtlierType)
	{
		Initialize();

		station = newStation;
		_harborType = architectAtlierType;
		// The serialized list is overwritten with the SelectMany result, so a second call would
		// run DuplicateForMaterials on the list it already produced.
		requirementsForUnlock = requirementsForUnlock.SelectMany(r => r.DuplicateForMaterials()).ToList();

		outputVisualizer.Initialize(station.GetOutputBuffer());
		requirementsVisualizer.Init(requirementsForUnlock, null);

		_tryUnlockButton.onClick.AddListener(AttemptUnlock);
		_debugUnlockButton.onClick.AddListener(Unlock);

		// The debug button is wired to Unlock in every case, but it stays visible only in builds
		// where debugging is allowed.
		if (!BuildFeatureManager.Instance.DebugAllowed)
		{
			_debugUnlockButton.gameObject.SetActive(false);
		}
	}

	private void AttemptUnlock()
	{
		// Resources are removed only after the whole requirement list has been checked against the
		// output buffer.
		if (station.GetOutputBuffer().HasRequirements(requirementsForUnlock))
		{
			station.GetOutputBuffer().RemoveResources(requirementsForUnlock);
			Unlock();
		}
		else
		{
			ToastManager.Instance.ShowToast(ToastType.WARNING, LocalisationSystem.GetLocalisedValue("toast_info_not_enough_to_unlock_harbor"), 10f);
		}
	}

	private void Unlock()
	{
		System.Guid id = station._id;
		GridObject gridObject = GridManager.GridBuilder.grid.GetGridObjectBuilding(station.GridX, station.GridZ);
		Facing facing = gridObject.Facing;

		// If the delete fails, the method logs and returns before the window or the grid is
		// touched.
		bool couldDelete = GridManager.GridBuilder.DeleteGridObject(gridObject);

		if (!couldDelete)
		{
			Debug.LogError("Something went wrong trying to unlock the architect atelier.");
			return;
		}

		// The window tied to the old id is closed before a building with that same id is loaded.
		WindowManager.Instance.WindowDestroyed(id);

		List<GridObjectPreset> loadData = new List<GridObjectPreset>() {
			new GridObjectPreset(
			id,
			station.GridX,
			station.GridZ,
			SelectionType.Building,
			(long)_harborType,
			0,
			false,
			false,
			null,
			facing)
		};
		GridManager.GridBuilder.Load(loadData, _ => { });

		// station is still read after the delete, both for its cell and for its output buffer,
		// which carries the stored resources over to the new atelier.
		GridManager.GridBuilder.grid.GetGridObjectBuilding(station.GridX, station.GridZ)
			.Instance.GetComponent<ArchitectAtelier>().ArchitectAtelierRestored(station.GetOutputBuffer());
	}
}
