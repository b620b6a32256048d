/*
 * Each Show call hides all four tooltips before it activates one, so at most one is visible. A
 * tooltip shown with keepOpen false must be shown again every frame: Show stores the frame count,
 * and LateUpdate hides the tooltip on the first frame that has no new call.
 */
using ModCore;
using RensaTro.Items;
using UnityEngine;

namespace RensaTro.UI.Tooltip
{
    /// <summary>
    /// Shows one tooltip at a time: plain text, or one made for a resource, a recipe or a milestone.
    /// </summary>
    public class TooltipManager : MonoSingleton<TooltipManager>
    {
        public TextTooltip textTooltip;
        public ResourceTooltip resourceTooltip;
        public ResourceRecipeTooltip resourceRecipeTooltip;
        public MilestoneTooltip milestoneTooltip;

        /// <summary>
        /// True only while the visible tooltip was opened without keepOpen. HideAll clears it, so
        /// LateUpdate stops checking once everything is hidden.
        /// </summary>
        private bool _hideUnlessShownAgain;
        private int _shownFrame;

        public static void ShowTooltipText(string contentText, string headerText = "", bool keepOpen = true)
        {
            // keepOpen defaults to true, which is what TextTooltipTrigger's delayed call relies
            // on; only pointer exit hides it.
            Show(Instance.textTooltip, keepOpen).SetTooltipText(contentText, headerText);
        }

        public static void ShowTooltipGridItem(IGridTypeDefinition gridItem, string content, string header,
            bool keepOpen)
        {
            // The trigger already holds the item's localised name and description.
            ShowTooltipText(content, header, keepOpen);
        }

        public static void ShowTooltipResource(ResourceBase resource, string content, string header,
            bool keepOpen)
        {
            Show(Instance.resourceTooltip, keepOpen).SetResourceTooltip(resource, content, header);
        }

        public static void ShowTooltipResourceRecipe(ResourceRecipe recipe, string content, string header,
            bool keepOpen)
        {
            Show(Instance.resourceRecipeTooltip, keepOpen).SetResourceRecipeTooltip(recipe, content, header);
        }

        public static void ShowMilestoneTooltip(MilestoneDefinition milestone)
        {
            // Milestone tooltips are always kept open.
            Show(Instance.milestoneTooltip, true).Init(milestone);
        }

        public static void HideAll()
        {
            Instance._hideUnlessShownAgain = false;
            Instance.textTooltip.gameObject.SetActive(false);
            Instance.resourceTooltip.gameObject.SetActive(false);
            Instance.resourceRecipeTooltip.gameObject.SetActive(false);
            Instance.milestoneTooltip.gameObject.SetActive(false);
        }

        /// <summary>
        /// HideAll resets the flag, so the flag has to be set after it. For example, with keepOpen
        /// false in frame 100 the flag becomes true and 100 is stored. LateUpdate in frame 100
        /// keeps the tooltip, and in frame 101 hides it unless Show ran again.
        /// </summary>
        private static T Show<T>(T tooltip, bool keepOpen) where T : BaseTooltip
        {
            HideAll();
            Instance._hideUnlessShownAgain = !keepOpen;
            Instance._shownFrame = Time.frameCount;
            tooltip.gameObject.SetActive(true);
            return tooltip;
        }

        private void LateUpdate()
        {
            // A tooltip shown without keepOpen stays only while it is shown again every frame.
            if (_hideUnlessShownAgain && _shownFrame != Time.frameCount)
            {
                HideAll();
            }
        }
    }
}
