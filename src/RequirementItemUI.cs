/*
 * Fills one requirement row with a resource's icon and localised name and, when asked, the
 * required count in bold.
 */
using System.Linq;
using RensaTro.Items;

public class RequirementItemUI : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField] private TMPro.TMP_Text text;
    [UnityEngine.SerializeField] private UnityEngine.UI.Image icon;

    public void Init(ResourceRequirement requirement, bool defaultItemOnly = false, bool showCount = true)
    {
        // With no inner resource, the row keeps whatever icon and text it already had.
        if (requirement.InnerResource != null)
        {
            // Picks the key in this order: the default key when defaultItemOnly is set, then the
            // first listed material type, then the first of all keys. First throws if the list is
            // empty.
            var definition = (defaultItemOnly
                ? requirement.InnerResource.GetResourceKey()
                : requirement.MaterialItemTypeIds.Any()
                    ? requirement.InnerResource.GetResourceKey(requirement.MaterialItemTypeIds.First())
                    : requirement.InnerResource.GetResourceKeys().First());

            icon.sprite = definition.Sprite;
            text.SetText(showCount ? $"{definition.Localised} (<b>{requirement.Count}</b>)" : definition.Localised);
        }
    }
}
