/*
 * Shows the research state of one material foundry and lets the player start research. Init,
 * called by the foundry window, stores the window and the building id that every other method uses
 * to query MaterialResearchManager. Each tick redraws the whole panel when the manager's current
 * research differs from the cached one, then advances the progress slider.
 * UpdateMaterialResearchTooltip chooses one of four views: research in progress, last research
 * achieved, last research failed, or the default. The research button consumes the window's
 * selected ingredients and hands them to StartResearch.
 */
using System;
using System.Linq;
using RensaTro.Items;
using DefaultNamespace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro.MaterialFoundry
{
    public class MaterialResearchTooltip : MonoBehaviour
    {
        public TMP_Text title;
        public TMP_Text description;
        public RequirementVisualizer requirements;
        public Slider progressTicks;
        public Button research;
        public Button debugResearch;
        public Image icon;
        public Sprite unknownSprite;
        public Sprite failedSprite;

        /// <summary>
        /// Cached so OnTick can notice when research starts or ends; null means the manager reports
        /// no current research.
        /// </summary>
        private MaterialResearchDefinition _currentResearch;
        private MaterialFoundryWindow _window;
        private Guid _buildingId;

        private void Start()
        {
            research.onClick.AddListener(AttemptResearch);
            debugResearch.onClick.AddListener(DebugResearch);
            // Removed again in OnDestroy so the singleton stops calling this destroyed tooltip.
            EventManager.Instance.Tick += OnTick;
            UpdateMaterialResearchTooltip();
        }

        private void OnDestroy()
        {
            EventManager.Instance.Tick -= OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Reference comparison: when research finishes and the manager returns null, or a new
            // one begins, the view is rebuilt.
            if (_currentResearch != MaterialResearchManager.Instance.CurrentResearch(_buildingId))
            {
                UpdateMaterialResearchTooltip();
            }
            UpdateMaterialResearchProgress();
        }
        
        /// <summary>
        /// Caches the current research so OnTick compares against the state at the time the window
        /// was opened.
        /// </summary>
        public void Init(MaterialFoundryWindow window)
        {
            _window = window;
            _buildingId = window.building._id;
            _currentResearch = MaterialResearchManager.Instance.CurrentResearch(_buildingId);
        }

        void AttemptResearch()
        {
            // Checks before consuming so ingredients leave the output buffer only when every
            // selected one is present; otherwise a warning toast shows for 10 seconds.
            if (_window.HasSelectedResourcesAvailable())
            {
                var resourceRequirements = _window.ConsumeSelectedResources();
                _currentResearch = MaterialResearchManager.Instance.StartResearch(_buildingId, resourceRequirements);
                UpdateMaterialResearchTooltip();
            }
            else
            {
                ToastManager.Instance.ShowToast(ToastType.WARNING,
                    LocalisationSystem.GetLocalisedValue("toast_info_not_enough_to_research_material"), 10f);
            }
        }

        /// <summary>
        /// Skips the availability check and finishes the research right after starting it.
        /// </summary>
        void DebugResearch()
        {
            var resourceRequirements = _window.ConsumeSelectedResources();
            _currentResearch = MaterialResearchManager.Instance.StartResearch(_buildingId, resourceRequirements);
            MaterialResearchManager.Instance.FinishResearch(_buildingId);
            UpdateMaterialResearchTooltip();
        }

        void UpdateMaterialResearchTooltip()
        {
            _currentResearch = MaterialResearchManager.Instance.CurrentResearch(_buildingId);
            // This only ever disables the button; the achieved, failed and default views are what
            // turn it back on.
            if (MaterialResearchManager.Instance.IsCurrentlyResearching(_buildingId))
            {
                research.interactable = false;
            }

            if (_currentResearch is not null)
            {
                ShowCurrentMaterialResearchTooltip();
            }
            else if (MaterialResearchManager.Instance.LastResearch(_buildingId) is {} lastResearch)
            {
                if (lastResearch.Achieved)
                {
                    ShowDiscoveredMaterialResearchTooltip(lastResearch);
                }
                else
                {
                    ShowFailedMaterialResearchTooltip();
                }
            }
            else
            {
                ShowDefaultMaterialResearchTooltip();
            }
        }

        void ShowCurrentMaterialResearchTooltip()
        {
            title.text = LocalisationSystem.GetLocalisedValue("lbl_research_material_unknown_title");
            description.text = LocalisationSystem.GetLocalisedValue("lbl_research_material_unknown_description");
            icon.sprite = unknownSprite;
            // Lists the ingredients of the running research; the other views use the last
            // ingredients instead.
            requirements.Init(MaterialResearchManager.Instance.CurrentIngredients(_buildingId), null);
            UpdateMaterialResearchProgress();
            // Kept off while research runs, so the button cannot start another one.
            research.interactable = false;
        }

        void ShowDiscoveredMaterialResearchTooltip(MaterialResearchDefinition definition)
        {
            title.text = definition.ItemToUnlock.GetLocalizedName();
            description.text = definition.ItemToUnlock.GetLocalizedDescription();
            icon.sprite = definition.icon;
            requirements.Init(MaterialResearchManager.Instance.LastIngredients(_buildingId), null);
            // Reset and hide the slider, since this view has no running research.
            progressTicks.value = 0f;
            progressTicks.gameObject.SetActive(false);
            research.interactable = true;
        }

        void ShowFailedMaterialResearchTooltip()
        {
            title.text = LocalisationSystem.GetLocalisedValue("lbl_research_material_failed_title");
            description.text = GetFailureReason();
            icon.sprite = failedSprite;
            requirements.Init(MaterialResearchManager.Instance.LastIngredients(_buildingId), null);
            progressTicks.value = 0f;
            progressTicks.gameObject.SetActive(false);
            research.interactable = true;
        }

        void ShowDefaultMaterialResearchTooltip()
        {
            title.text = LocalisationSystem.GetLocalisedValue("lbl_research_material_default_title");
            description.text = LocalisationSystem.GetLocalisedValue("lbl_research_material_default_description");
            icon.sprite = unknownSprite;
            requirements.Clear();
            progressTicks.value = 0f;
            progressTicks.gameObject.SetActive(false);
            research.interactable = true;
        }

        void UpdateMaterialResearchProgress()
        {
            if (_currentResearch is null) return;
            var ticksUntilCompletion = MaterialResearchManager.Instance.TicksUntilCompletion(_buildingId);
            var totalTicks = (float) _currentResearch.ticksToResearch;
            // Example: ticksToResearch 100 with 25 ticks left gives (100 - 25) / 100 = 0.75, so
            // progress runs from 0 at the start toward 1 at completion.
            var progress = (totalTicks - ticksUntilCompletion) / totalTicks;
            progressTicks.gameObject.SetActive(true);
            progressTicks.value = progress;
        }

        string GetFailureReason()
        {
            var result = MaterialResearchManager.Instance.ResearchResult(_buildingId);
            if (result != null)
            {
                switch (result.Value)
                {
                    // Amount failures name the offending ingredient: the first entry of
                    // LastIngredients for the first, the last entry for the second, which is the
                    // same entry when only one was used.
                    case MaterialResearchResult.FailureAmountFirst:
                        var ingredientOne = MaterialResearchManager.Instance.LastIngredients(_buildingId).FirstOrDefault();
                        return LocalisationSystem.GetLocalisedValue(result.Value.GetDescription()) + ": " +
                               GetLocalisedForIngredient(ingredientOne);
                    case MaterialResearchResult.FailureAmountSecond:
                        var ingredientTwo = MaterialResearchManager.Instance.LastIngredients(_buildingId).LastOrDefault();
                        return LocalisationSystem.GetLocalisedValue(result.Value.GetDescription()) + ": " +
                               GetLocalisedForIngredient(ingredientTwo);
                    case MaterialResearchResult.Failure:
                    case MaterialResearchResult.FailureChance:
                        return LocalisationSystem.GetLocalisedValue(result.Value.GetDescription());
                }
            }

            // Reached for a null result or any value not handled in the switch.
            return LocalisationSystem.GetLocalisedValue(MaterialResearchResult.Failure.GetDescription());
        }

        static string GetLocalisedForIngredient(ResourceRequirement ingredient)
        {
            // Each null-conditional step lets a missing ingredient, resource or type id fall
            // through to a null key and an empty name.
            var materialItemTypeId = ingredient?.InnerResource?.MaterialItemTypeIds?.FirstOrDefault();
            var resourceKey = ingredient?.InnerResource?.GetResourceKey(materialItemTypeId, null, null);
            if (resourceKey == null)
            {
                return "";
            }

            return resourceKey.Localised;
        }
    }
}
