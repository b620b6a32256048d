/*
 * One button in the building menu for a grid type definition and all of its model variations.
 * Initialize resolves a type id (the building id, the road id, or 0), creates one hidden
 * BuildingEntry per game model under the given parent and fills the tooltip. It also shows the
 * variations marker when there is more than one entry and wires the button with the first
 * variation's sprite. A click on a group with exactly one variation selects it directly. Every
 * click raises the group-selected event, so listeners can show the hidden variations.
 */
using ModCore;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using RensaTro.UI;
using UnityEngine.EventSystems;
using RensaTro.Buildings;
using RensaTro.Items;
using RensaTro;
using RensaTro.Utils;

namespace UI.BuildingMenu
{
    public class BuildingGroupEntry : MonoBehaviour
    {
        [SerializeField] private GameObject buildingEntryPrefab;
        [SerializeField] private Image border;
        [SerializeField] private Image hasVariations;

        /// <summary>
        /// One entry per game model, in model-index order.
        /// </summary>
        private readonly List<BuildingEntry> _variations = new List<BuildingEntry>();
        private IGridTypeDefinition _definition;
        /// <summary>
        /// 0 when the definition is neither a building nor a road.
        /// </summary>
        private long _typeId;

        public bool HasMultipleEntries()
        {
            return _variations.Count > 1;
        }

        /// <summary>
        /// True when variations exist and the definition either needs no unlock or its name, looked
        /// up from the type id, is unlocked.
        /// </summary>
        public bool HasUnlockedEntries()
        {
            return _variations.Any() &&
                   (!_definition.HasToBeUnlocked ||
                    UnlockablesManager.Instance.HasUnlockedBuilding(IdTranslator.Instance.GetNameForId(_typeId)));
        }

        public List<BuildingEntry> GetVariations()
        {
            return _variations;
        }

        public void Initialize(IGridTypeDefinition definition, Transform parentTransform)
        {
            IBuildingDefinition buildingDefinition = definition as IBuildingDefinition;
            IRoadDefinition roadDefinition = definition as IRoadDefinition;
            
            _definition = definition;
            _typeId = buildingDefinition != null ? buildingDefinition.BuildingTypeId :
                roadDefinition != null ? roadDefinition.RoadTypeId :
                0L;

            for (int i = 0; i < definition.GameModels.Count; i++)
            {
                // The model index passed on lets each entry build its own model variant.
                _variations.Add(InstantiateVariation(definition, i, parentTransform));
            }

            hasVariations.gameObject.SetActive(_variations.Count > 1);
            
            AssignButtonHandler();
            InitializeTooltip();
        }

        private BuildingEntry InstantiateVariation(IGridTypeDefinition definition, int modelIndex, Transform parentTransform)
        {
            GameObject entryGO = Instantiate(buildingEntryPrefab, Vector3.zero, Quaternion.identity);
            entryGO.transform.SetParent(parentTransform);
            // Reset to unit scale after reparenting, so the entry does not keep a scale taken from
            // its creation.
            entryGO.transform.localScale = new Vector3(1, 1, 1);
            
            BuildingEntry entry = entryGO.GetComponent<BuildingEntry>();
            entry.Initialize(definition, modelIndex);
            // Entries stay hidden until the group is selected.
            entry.gameObject.SetActive(false);
            
            return entry;
        }

        private void InitializeTooltip()
        {
            GridObjectTooltipTrigger trigger = gameObject.GetComponent<GridObjectTooltipTrigger>();

            trigger.header = _definition.GetLocalizedName();
            trigger.content = _definition.GetLocalizedDescription();
            trigger.gridItem = _definition;
        }

        private void AssignButtonHandler()
        {
            // With no variations the button is left without a sprite or click handler.
            if (!_variations.Any()) return;
            Button button = GetComponentInChildren<Button>();
            button.image.sprite = _variations.First().GetSprite();
            button.onClick.AddListener(OnButtonClick);
        }

        public void HideSelected()
        {
            border.gameObject.SetActive(false);
        }

        public void ShowSelected()
        {
            border.gameObject.SetActive(true);
        }
        
        private void OnButtonClick()
        {
            if (_variations.Count == 1)
            {
                _variations.First().OnButtonClick();
            }

            // Raised for single- and multi-variation groups alike.
            EventManager.Instance.CallBuildingGroupSelectedEvent(this);
        }

        public void SelectFirstEntry()
        {
            // Needs at least one variation; First throws on an empty list.
            _variations.First().OnButtonClick();
        }
    }
}
