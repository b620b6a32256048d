using RensaTro.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The milestone tree's parts as the scenes hold them: the slot and line templates and the category buttons of the
    /// pause menu's milestones panel, and the milestone and resource tooltips under the tooltip manager.
    /// </summary>
    public static class ProgressParts
    {
        /// <summary>Pause menu: the milestones panel's slot and line templates (under the inactive root "MilestonePrefabs") and its category buttons.</summary>
        public static void Milestones(MilestoneUIManager manager)
        {
            var prefabs = Ui.Object("MilestonePrefabs", null, false).transform;
            var slot = Ui.Add<MilestoneUISlot>("Slot", prefabs);
            slot.gameObject.AddComponent<Image>();
            slot.icon = Ui.Add<Image>("Icon", slot.transform);
            slot.steamLogo = Ui.Object("Steam", slot.transform);
            slot.unlockedColor = Color.white;
            slot.lockedColor = new Color(0.4f, 0.4f, 0.4f);
            manager.Set("itemPrefab", slot.gameObject).Set("linePrefab", Ui.Add<Image>("Line", prefabs).gameObject).achievedColor = Color.yellow;

            var categories = Ui.Object("Categories", manager.transform).transform;
            Ui.Button("Creation", categories, "milestone_creation").onClick.AddListener(manager.SetCategoryCreation);
            Ui.Button("Expansion", categories, "milestone_expansion").onClick.AddListener(manager.SetCategoryExpansion);
            Ui.Button("Feats", categories, "milestone_feat").onClick.AddListener(manager.SetCategoryFeats);
        }

        /// <summary>MainMenu: the milestone tooltip (title, description, progress) and the resource tooltip (name, sell price).</summary>
        public static void Tooltips(TooltipManager tooltips)
        {
            var milestone = Tooltip<MilestoneTooltip>("MilestoneTooltip", tooltips);
            milestone.title = Ui.Text("Title", milestone.transform, "");
            milestone.description = Ui.Text("Description", milestone.transform, "");
            milestone.icon = Ui.Add<Image>("Icon", milestone.transform);
            milestone.progress = Ui.Add<Slider>("Progress", milestone.transform);
            milestone.progressText = Ui.Text("ProgressText", milestone.transform, "");
            tooltips.milestoneTooltip = milestone;

            var resource = Tooltip<ResourceTooltip>("ResourceTooltip", tooltips);
            resource.headerField = Ui.Text("Header", resource.transform, "");
            resource.contentField = Ui.Text("Content", resource.transform, "");
            resource.layoutElement = resource.gameObject.AddComponent<LayoutElement>();
            var price = Ui.Object("Price", resource.transform);
            Ui.Text("Amount", price.transform, "");
            var components = Ui.Object("Components", resource.transform).transform;
            var component = Ui.Add<RequirementItemUI>("Component", Ui.Object("Prefabs", resource.transform, false).transform);
            component.Set("text", Ui.Text("Text", component.transform, "")).Set("icon", Ui.Add<Image>("Icon", component.transform));
            resource.Set("price", price).Set("componentParent", components).Set("componentPrefab", component.gameObject);
            tooltips.resourceTooltip = resource;
        }

        private static T Tooltip<T>(string name, TooltipManager tooltips) where T : BaseTooltip
        {
            var tooltip = Ui.Add<T>(name, tooltips.transform, false);
            tooltip.rectTransform = tooltip.GetComponent<RectTransform>();
            tooltip.canvas = tooltips.GetComponent<Canvas>();
            return tooltip;
        }
    }
}
