/*
 * Building window of a material foundry where the player picks one research ingredient, or two
 * when alloying, with the choice kept in MaterialResearchManager under the building id. Initialize
 * must be called first: it restores the saved selection and alloying flag, then subscribes the
 * dropdowns, quantity selectors and toggle so each edit is persisted. MaterialResearchTooltip
 * calls HasSelectedResourcesAvailable and then ConsumeSelectedResources, which check and remove
 * the selection from the foundry's output buffer.
 */
using System.Collections.Generic;
using RensaTro.Buildings;
using RensaTro.Items;
using DefaultNamespace;
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro.MaterialFoundry
{
    public class MaterialFoundryWindow : BaseBuildingWindow
    {
        [Header("Outputs")]
        [Space]
        [SerializeField]
        InventoryVisualizer outputVisualizer;

        public MaterialResearchTooltip materialResearchTooltip;
        [SerializeField] SelectableBuyOrderItem materialOneItem;
        [SerializeField] SelectableBuyOrderItem materialTwoItem;
        [SerializeField] public Toggle toggle;
        [SerializeField] List<StoreDefinition> itemsThatCanBeUsedForResearch;
        /// <summary>
        /// Set by Initialize; both resource methods read its output buffer, so they need Initialize
        /// to have run.
        /// </summary>
        private Buildings.MaterialFoundry Station { get; set; }

        public void Initialize(Buildings.MaterialFoundry materialFoundry)
        {
            Initialize();
            Station = materialFoundry;
            // The second ingredient selector is visible only while this building is alloying.
            materialTwoItem.gameObject.SetActive(MaterialResearchManager.Instance.IsAlloying(building._id));
            outputVisualizer.Initialize(Station.GetOutputBuffer());
            materialResearchTooltip.Init(this);
            var materialOne = MaterialResearchManager.Instance.MaterialOne(building._id);
            materialOneItem.Init(materialOne, itemsThatCanBeUsedForResearch);
            var materialTwo = MaterialResearchManager.Instance.MaterialTwo(building._id);
            materialTwoItem.Init(materialTwo, itemsThatCanBeUsedForResearch);
            // A change on either item persists both selections together, not just the changed one.
            materialOneItem.itemDropdown.onValueChanged.AddListener(OnMaterialChange);
            materialOneItem._quantitySelector.QuantityChanged += OnQuantityChange;
            materialTwoItem.itemDropdown.onValueChanged.AddListener(OnMaterialChange);
            materialTwoItem._quantitySelector.QuantityChanged += OnQuantityChange;
            // Restores the saved flag without raising onValueChanged, so restoring it does not
            // trigger OnAlloying and re-initialize the second item.
            toggle.SetIsOnWithoutNotify(MaterialResearchManager.Instance.IsAlloying(building._id));
            toggle.onValueChanged.AddListener(OnAlloying);
        }

        private void OnMaterialChange(int arg0)
        {
            PersistCurrentlySelectedMaterials();
        }

        private void OnQuantityChange(object sender, int e)
        {
            PersistCurrentlySelectedMaterials();
        }

        private void PersistCurrentlySelectedMaterials()
        {
            var ingredientOne = materialOneItem.GetResourceRequirement();
            var ingredientTwo = materialTwoItem.GetResourceRequirement();
            MaterialResearchManager.Instance.OnMaterialChange(building._id, ingredientOne, ingredientTwo);
        }

        private void OnAlloying(bool value)
        {
            // Persists the flag before reading MaterialTwo back, so the selector is re-initialized
            // from what the manager reports after the change.
            materialTwoItem.gameObject.SetActive(value);
            MaterialResearchManager.Instance.OnAlloying(building._id, value);
            var materialTwo = MaterialResearchManager.Instance.MaterialTwo(building._id);
            materialTwoItem.Init(materialTwo, itemsThatCanBeUsedForResearch);
        }

        public bool HasSelectedResourcesAvailable()
        {
            // The second ingredient counts only while the toggle is on, even though both
            // selections are always persisted.
            var resourceRequirements = new List<ResourceRequirement>
            {
                materialOneItem.GetResourceRequirement()
            };
            if (toggle.isOn)
            {
                resourceRequirements.Add(materialTwoItem.GetResourceRequirement());
            }

            return Station.GetOutputBuffer().HasRequirements(resourceRequirements, false, true);
        }

        public List<ResourceRequirement> ConsumeSelectedResources()
        {
            var resourceRequirements = new List<ResourceRequirement>
            {
                materialOneItem.GetResourceRequirement()
            };
            if (toggle.isOn)
            {
                resourceRequirements.Add(materialTwoItem.GetResourceRequirement());
            }

            // Removes exactly the list that HasSelectedResourcesAvailable checks and returns it
            // for StartResearch; it performs no availability check of its own.
            Station.GetOutputBuffer().RemoveResources(resourceRequirements, false, true);
            return resourceRequirements;
        }
    }
}
