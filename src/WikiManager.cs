/*
 * Sets up the wiki window's tabs and opens each content panel on request. Start binds every tab
 * button to a content panel and an Init method, and each Init method switches the panels and
 * forwards an optional entry to that panel's content manager.
 */
using System.Collections.Generic;
using RensaTro;
using RensaTro.Items;
using ModCore;
using UnityEngine;
using UnityEngine.UI;

public class WikiManager : MonoSingleton<WikiManager>
{
    public Button generalButton;
    public Button buildingsButton;
    public Button itemsButton;
    public Button tipsButton;

    public GameObject generalContent;
    public GameObject buildingsContent;
    public GameObject itemsContent;
    public GameObject tipsContent;

    public DragWindow dragWindow;

    // Start is called before the first frame update
    private void Start()
    {
        // Only three panels are switched; the tips tab reuses the general panel, so tipsContent is
        // not in the list.
        var buttons = new List<GameObject> {generalContent, buildingsContent, itemsContent};
        generalButton.RegisterTabWithAction(generalContent, buttons, () => InitGeneralTab());
        tipsButton.RegisterTabWithAction(generalContent, buttons, () => InitTipsTab());
        buildingsButton.RegisterTabWithAction(buildingsContent, buttons, () => InitBuildingsTab());
        itemsButton.RegisterTabWithAction(itemsContent, buttons, () => InitItemsTab());
        
        // Ties the drag window to the wiki window's guid held by WindowManager.
        dragWindow.LinkedBuildingId = WindowManager.Instance.wikiGuid;
    }

    /// <summary>
    /// A null entry lets the content manager choose its own default, as the item manager picks the
    /// first item by localised name.
    /// </summary>
    public void InitItemsTab(ResourceDefinition resourceDefinition = null)
    {
        generalContent.SetActive(false);
        itemsContent.SetActive(true);
        buildingsContent.SetActive(false);
        
        itemsContent.GetComponent<WikiItemContentManager>().Init(resourceDefinition);
    }

    public void InitBuildingsTab(IBuildingDefinition buildingDefinition = null)
    {
        generalContent.SetActive(false);
        buildingsContent.SetActive(true);
        itemsContent.SetActive(false);
        
        buildingsContent.GetComponent<WikiBuildingContentManager>().Init(buildingDefinition);
    }

    public void InitGeneralTab(WikiDefinition wikiPage = null)
    {
        generalContent.SetActive(true);
        itemsContent.SetActive(false);
        buildingsContent.SetActive(false);
        
        generalContent.GetComponent<WikiGeneralContentManager>().InitGeneral(wikiPage);
    }
    
    /// <summary>
    /// Shows the same general panel as InitGeneralTab but fills it through InitTips.
    /// </summary>
    public void InitTipsTab(WikiDefinition wikiPage = null)
    {
        generalContent.SetActive(true);
        itemsContent.SetActive(false);
        buildingsContent.SetActive(false);
        
        generalContent.GetComponent<WikiGeneralContentManager>().InitTips(wikiPage);
    }
}
