using System.Linq;
using RensaTro;
using RensaTro.Items;
using RensaTro.UI.Tooltip;
using TMPro;
using UnityEngine;

/// <summary>
/// Displays a resource with amount and shows a tooltip. This is only needed to display the resource amount with a custom sprite that displays transparency
/// </summary>
public class GlobalResourceUISlot : MonoBehaviour
{
    public TextMeshProUGUI Amount;
    public ResourceBase resourceType;
    public Sprite sprite;
    
    private void Start()
    {
        // Only the first resource key is used, and this throws if there are none.
        ResourceKeys _resourceKeys = resourceType.GetResourceKeys(null).First();
        
        if (sprite != null)
        {
            _resourceKeys.Sprite = sprite;
        }

        // Falls back to an empty header when no localised name exists.
        GetComponent<TextTooltipTrigger>().header = _resourceKeys.Localised ?? "";
        // The amount text is read once at Start, so the tooltip does not follow later changes.
        GetComponent<TextTooltipTrigger>().content = "Amount of " + _resourceKeys.Localised + " you have: " + Amount.text;
    }
}
