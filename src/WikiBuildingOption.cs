/*
 * Selection-list entry that shows only an icon and a name. It can be filled from a building
 * definition, an item's resource key or a wiki page. The manager that creates it attaches the
 * click handler.
 */
using System.Linq;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WikiBuildingOption : MonoBehaviour
{
    [SerializeField] private Image buildingIcon;
    [SerializeField] private TMP_Text buildingName;

    public void Init(IBuildingDefinition buildingDefinition)
    {
        buildingIcon.sprite = buildingDefinition.GetSprite();
        buildingName.SetText(buildingDefinition.GetLocalizedName());
    }
    
    public void Init(RensaTro.Items.ResourceDefinition resourceDefinition)
    {
        // Uses the item's first minimum-price icon when one exists, otherwise passes null.
        var resourceKey = resourceDefinition.InternalResource.GetResourceKey(null, resourceDefinition.Name,
            resourceDefinition.IconsForMinimumPrice.FirstOrDefault()?.Sprite);
        buildingIcon.sprite = resourceKey.Sprite;
        buildingName.SetText(resourceKey.Localised);
    }
    
    public void Init(WikiDefinition wikiPage)
    {
        buildingIcon.sprite = wikiPage.pageIcon;
        buildingName.SetText(wikiPage.pageKey.value);
    }
}
