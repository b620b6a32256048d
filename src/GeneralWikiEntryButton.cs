/*
 * Once Start runs, clicking the button asks the WindowManager singleton to open the wiki window
 * for the assigned WikiDefinition.
 */
using RensaTro;
using UnityEngine;
using UnityEngine.UI;

public class GeneralWikiEntryButton : MonoBehaviour
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private WikiDefinition wikiDefinition;
    
    void Start()
    {
        button.onClick.AddListener(()=> WindowManager.Instance.OpenWikiWindow(wikiDefinition));
    }
}
