/*
 * Row in the wiki's item lists that shows an icon and a name. Its button opens the items or
 * buildings tab of WikiManager for that entry. InitWithMaterial keys the item by its first
 * material type and hides the button instead. Listeners are added on each Init and removed only in
 * OnDestroy.
 */
using System.Linq;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WikiBuildingRecipe : MonoBehaviour
{
    [SerializeField] private Image resourceIcon;
    [SerializeField] private TMP_Text resourceName;

    [SerializeField] private Button goToItemWikiButton;
    
    public void Init(RensaTro.Items.ResourceDefinition resourceDefinition, bool showButton = true)
    {
        var resourceKey = resourceDefinition.InternalResource.GetResourceKey(null, resourceDefinition.Name,
            resourceDefinition.IconsForMinimumPrice.FirstOrDefault()?.Sprite);
        resourceIcon.sprite = resourceKey.Sprite;
        resourceName.SetText(resourceKey.Localised);

        // Each call adds one more listener, so calling Init twice on the same row would open the
        // page twice per click.
        goToItemWikiButton.onClick.AddListener(() => goToItemWiki(resourceDefinition));
    }

    public void InitWithMaterial(RensaTro.Items.ResourceDefinition resourceDefinition)
    {
        // Passes the first material type id, or the default value when the item lists none, where
        // Init passes null.
        var resourceKey = resourceDefinition.InternalResource.GetResourceKey(resourceDefinition.InternalResource.MaterialItemTypeIds.FirstOrDefault(),
            resourceDefinition.Name,
            resourceDefinition.IconsForMinimumPrice.FirstOrDefault()?.Sprite);
        resourceIcon.sprite = resourceKey.Sprite;
        resourceName.SetText(resourceKey.Localised);
        
        goToItemWikiButton.gameObject.SetActive(false);
    }

    public void Init(IBuildingDefinition resourceDefinition)
    {
        resourceIcon.sprite = resourceDefinition.GetSprite();
        resourceName.SetText(resourceDefinition.GetLocalizedName());

        goToItemWikiButton.onClick.AddListener(() => GoToBuildingWiki(resourceDefinition));
    }

    private void GoToBuildingWiki(IBuildingDefinition buildingDefinition)
    {
        MonoSingleton<WikiManager>.Instance.InitBuildingsTab(buildingDefinition);
    }
    
    private void goToItemWiki(RensaTro.Items.ResourceDefinition resourceDefinition)
    {
        MonoSingleton<WikiManager>.Instance.InitItemsTab(resourceDefinition);
    }

    /// <summary>
    /// Clears the lambdas that capture the definition when the row is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        goToItemWikiButton.onClick.RemoveAllListeners();
    }
}
