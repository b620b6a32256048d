/*
 * Shows the Tips or General wiki pages. Each Init call reloads every wiki asset, keeps one
 * category, rebuilds the clickable page list, and then shows the chosen page. Showing a page
 * destroys the previous content blocks and creates one entry per WikiContent.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public class WikiGeneralContentManager : MonoBehaviour
{
    [Header("Header")]
    [SerializeField] private Image pageIcon;

    [SerializeField] private TMP_Text pageName;

    private List<WikiDefinition> _wikiPages;
    
    [Header("Page selection")]
    [SerializeField] private GameObject pageSelectionPrefab;
    [SerializeField] private Transform pageSelectionParent;

    [Header("Page content")]
    [SerializeField] private GameObject contentPrefab;

    [SerializeField] private Transform contentParent;

    public void InitTips(WikiDefinition pageToSelect = null)
    {
        // Tips pages keep the load order; only General pages are sorted.
        _wikiPages = Addressables
            .LoadAssetsAsync<WikiDefinition>(new List<string> { "wiki", "so" }, x => { }, Addressables.MergeMode.Union)
            .WaitForCompletion().Where(x => x.category == WikiCategory.Tips).ToList();

        if (pageToSelect == null)
        {
            // Without a requested page, the first listed page is shown; indexing throws if the
            // category has no pages. A page passed in is shown even when it is absent from the
            // filtered list.
            pageToSelect = _wikiPages[0];
        }

        ShowPageList();
        ShowPage(pageToSelect);
    }

    public void InitGeneral(WikiDefinition pageToSelect = null)
    {
        // Pages with equal index are ordered by the raw value of their title key.
        _wikiPages = Addressables
            .LoadAssetsAsync<WikiDefinition>(new List<string> { "wiki", "so" }, x => { }, Addressables.MergeMode.Union)
            .WaitForCompletion().Where(x => x.category == WikiCategory.General).OrderBy(x => x.index).ThenBy(x => x.pageKey.value).ToList();

        if (pageToSelect == null)
        {
            pageToSelect = _wikiPages[0];
        }

        ShowPageList();
        ShowPage(pageToSelect);
    }

    private void ShowPage(WikiDefinition wikiPage)
    {
        CleanContentList();

        pageIcon.sprite = wikiPage.pageIcon;
        pageName.SetText(wikiPage.pageKey.value);
        foreach (var content in wikiPage.content)
        {
            Instantiate(contentPrefab, contentParent).GetComponent<GeneralWikiEntry>().Init(content);
        }
        
        // Forces a layout pass so the new entries are sized in this frame rather than the next.
        Canvas.ForceUpdateCanvases();
    }

    private void CleanContentList()
    {
        // Transform enumeration is non-generic here, hence the cast on each child.
        foreach (var childTransform in contentParent.transform)
        {
            Destroy(((Transform)childTransform).gameObject);
        }
    }

    private void ShowPageList()
    {
        CleanPageList();

        foreach (var wikiPage in _wikiPages)
        {
            var selectionPrefab = Instantiate(pageSelectionPrefab, pageSelectionParent);
            selectionPrefab.GetComponent<WikiBuildingOption>().Init(wikiPage);
            selectionPrefab.GetComponent<Button>().onClick
                .AddListener(() => { ShowPage(wikiPage); });
        }
    }
    /// <summary>
    /// Removes the captured ShowPage listeners before the deferred Destroy, as in the building
    /// list.
    /// </summary>
    private void CleanPageList()
    {
        foreach (Transform childTransform in pageSelectionParent.transform)
        {
            childTransform.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            Destroy(childTransform.gameObject);
        }
    }
}
