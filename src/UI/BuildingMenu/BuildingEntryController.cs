/*
 * Builds the building bar. At Start it loads road, building and decor definitions plus mod
 * buildings, creates one hidden group button per shown definition and files it under its category.
 * Category events then show only that category's groups that have unlocked entries. Group events
 * open a variations panel beside the group when it has more than one variation. Placement,
 * clear-selection and unlock events close the panel or re-run the category filter, using
 * _currentCategory and _currentGroup.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.UI;
using Events;
using ModCore;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Category = RensaTro.Category;
using IRoadDefinition = ModCore.IRoadDefinition;

namespace UI.BuildingMenu
{
    /// <summary>
    /// A container and manager for the building selection buttons.
    /// These are inactive and then activated when changing the category selection.
    /// Each instantiateable button contains its own Building reference as a serialized field.
    /// </summary>
    public class BuildingEntryController : MonoBehaviour
    {
        [SerializeField] public GameObject buildingGroupPrefab = null;
        [SerializeField] public GameObject buildingVariationsContent = null;
        [SerializeField] public GameObject buildingVariationsPanel = null;

        private List<RensaTro.UI.BuildingEntry> _currentEntries = new List<RensaTro.UI.BuildingEntry>();
        private Dictionary<Category, List<BuildingGroupEntry>> _menuDict;
        private Category _currentCategory;
        private BuildingGroupEntry _currentGroup;

        public void Start()
        {
            // Only these three categories have lists. OnSelectedCategory indexes this dictionary
            // directly, so any other category value raises KeyNotFoundException.
            _menuDict = new Dictionary<Category, List<BuildingGroupEntry>>
            {
                {Category.Roads, new List<BuildingGroupEntry>()},
                {Category.Buildings, new List<BuildingGroupEntry>()},
                {Category.Decor, new List<BuildingGroupEntry>()}
            };

            InstantiateAllCategories();
            DisableBuildingVariationsPanel();

            MonoSingleton<EventManager>.Instance.SelectedCategory += OnSelectedCategory;
            MonoSingleton<EventManager>.Instance.BuildingGroupSelected += OnBuildingGroupSelected;
            MonoSingleton<EventManager>.Instance.SelectedGridItemForPlacement += OnSelectedGridItemForPlacement;
            MonoSingleton<EventManager>.Instance.ClearSelected += OnClearSelected;
            MonoSingleton<UnlockablesManager>.Instance.newGridItemUnlocked += OnGridItemUnlocked;
            // Raised after subscribing so that OnSelectedCategory itself sets up the first view.
            // _currentCategory still holds the enum's default value at this point.
            MonoSingleton<EventManager>.Instance.CallSelectedCategory(_currentCategory);
        }

        private void OnSelectedCategory(object sender, EnumEventArgs<Category> e)
        {
            _currentCategory = e.Value;
            
            // Every group is hidden first, so switching categories never leaves the previous
            // category's buttons visible.
            _menuDict[Category.Roads].ForEach(entry => entry.gameObject.SetActive(false));
            _menuDict[Category.Buildings].ForEach(entry => entry.gameObject.SetActive(false));
            _menuDict[Category.Decor].ForEach(entry => entry.gameObject.SetActive(false));

            // Groups without unlocked entries stay hidden. ToList is needed because ForEach is a
            // List method.
            _menuDict[e.Value]
                .Where(x => x.HasUnlockedEntries())
                .ToList()
                .ForEach(entry => entry.gameObject.SetActive(true));
        }

        private void OnBuildingGroupSelected(object sender, BuildingGroupEntry selectedGroupEntry)
        {
            // Clicking the group whose panel is already open picks its first variation instead of
            // reopening the panel.
            if (_currentGroup == selectedGroupEntry && buildingVariationsPanel.gameObject.activeSelf)
            {
                selectedGroupEntry.SelectFirstEntry();
                return;
            }

            // The previous group loses its highlight before the new one is marked. On the first
            // selection _currentGroup is null and the call is skipped.
            _currentGroup?.HideSelected();
            _currentGroup = selectedGroupEntry;
            _currentGroup.ShowSelected();

            if (selectedGroupEntry.HasMultipleEntries())
            {
                EnableBuildingVariationsPanel(selectedGroupEntry.transform);
                ShowEntries(selectedGroupEntry.GetVariations());
            }
            else
            {
                DisableBuildingVariationsPanel();
            }
        }

        private void OnSelectedGridItemForPlacement(object sender, GridItemPlacedEvent e)
        {
            DisableBuildingVariationsPanel();
        }

        public void OnClearSelected(object sender, System.EventArgs eventArgs)
        {
            _currentGroup?.HideSelected();
            _currentGroup = null;
            DisableBuildingVariationsPanel();
        }

        private void OnGridItemUnlocked(object sender, System.EventArgs e)
        {
            // Re-raising the current category re-runs the unlocked filter, so newly unlocked
            // groups appear without a category change.
            MonoSingleton<EventManager>.Instance.CallSelectedCategory(_currentCategory);
        }

        private void InstantiateAllCategories()
        {
            
            // Intersection merge mode loads only assets tagged with both keys. WaitForCompletion
            // blocks until loading ends, so Start returns with all groups built.
            var roads = Addressables.LoadAssetsAsync<IRoadDefinition>(
                new List<string>() {"roads", "so"}, a => { }, Addressables.MergeMode.Intersection).WaitForCompletion().ToList();
            
            // Each list is sorted by localised name, so button order follows the current language
            // rather than asset order.
            roads.Sort((x, y) => x.GetLocalizedName().CompareTo(y.GetLocalizedName()));
            foreach (var road in roads)
            {
                if (road.ShowInBuildingBar)
                    _menuDict[Category.Roads].Add(InstantiateGroup(road));
            }
            
            var buildings = Addressables.LoadAssetsAsync<IBuildingDefinition>(
                new List<string>() {"buildings", "so"}, a => { }, Addressables.MergeMode.Intersection).WaitForCompletion().ToList();
            
            // Mod buildings are split by IsDecor: non-decor ones join this list, and decor ones
            // join the decor list below.
            buildings.AddRange(MonoSingleton<FIModManager>.Instance.ModBuildings.Where(x => !x.IsDecor));

            buildings.Sort((x, y) => x.GetLocalizedName().CompareTo(y.GetLocalizedName()));
            foreach (var building in buildings)
            {
                // A definition whose type is Decor is left out of the Buildings category even when
                // it sits in this list.
                if (building.ShowInBuildingBar && building.BuildingTypeId != BuildingType.Decor)
                    _menuDict[Category.Buildings].Add(InstantiateGroup(building));
            }

            var decor = Addressables.LoadAssetsAsync<IBuildingDefinition>(
                new List<string>() {"decor", "so"}, a => { }, Addressables.MergeMode.Intersection).WaitForCompletion().ToList();

            decor.AddRange(MonoSingleton<FIModManager>.Instance.ModBuildings.Where(x => x.IsDecor));

            decor.Sort((x, y) => x.GetLocalizedName().CompareTo(y.GetLocalizedName()));
            foreach (var entry in decor)
            {

                if (entry.ShowInBuildingBar) _menuDict[Category.Decor].Add(InstantiateGroup(entry));
            }
        }

        private BuildingGroupEntry InstantiateGroup(IGridTypeDefinition definition)
        {
            GameObject _group =
                Instantiate(buildingGroupPrefab, Vector3.zero, Quaternion.identity);
            _group.transform.SetParent(gameObject.transform);
            // SetParent keeps world scale by default, so local scale is reset to 1 to match the
            // parent's layout.
            _group.transform.localScale = new Vector3(1, 1, 1);
            var _entry = _group.GetComponent<BuildingGroupEntry>();
            _entry.Initialize(definition, buildingVariationsContent.transform);
            // Groups start inactive; OnSelectedCategory decides which ones become visible.
            _entry.gameObject.SetActive(false);
            return _entry;
        }

        private void EnableBuildingVariationsPanel(Transform entryTransform)
        {
            var _position = buildingVariationsPanel.transform.position;
            // The panel moves to 35 world units left of the group button's x and keeps its own y
            // and z. Vector3 is a struct, so the changed copy has to be written back, and
            // SetPositionAndRotation also resets the rotation to identity.
            _position.Set(entryTransform.position.x - 35, _position.y, _position.z);
            buildingVariationsPanel.transform.SetPositionAndRotation(_position, Quaternion.identity);
            buildingVariationsPanel.SetActive(true);
        }
        
        private void ShowEntries(List<RensaTro.UI.BuildingEntry> entries)
        {
            // Variations of the previously shown group are hidden before the new ones are shown.
            // The new list is kept for the next call.
            foreach (var entry in _currentEntries)
            {
                entry.gameObject.SetActive(false);
            }
            foreach (var entry in entries)
            {
                entry.gameObject.SetActive(true);
            }

            _currentEntries = entries;
        }

        private void DisableBuildingVariationsPanel()
        {
            buildingVariationsPanel.SetActive(false);
        }
    }
}
