/*
 * Overrides the text tooltip trigger so that, after half a second of unscaled time, the tooltip
 * shown describes the attached grid item.
 */
using System.Collections;
using RensaTro.UI.Tooltip;
using ModCore;

public class GridObjectTooltipTrigger : TextTooltipTrigger
{
    public IGridTypeDefinition gridItem;

    protected override IEnumerator ShowTooltip()
    {
        yield return WaitForUnscaledSeconds(.5f); 
        TooltipManager.ShowTooltipGridItem(gridItem, content, header, true);
    }
}
