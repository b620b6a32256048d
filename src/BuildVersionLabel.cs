/*
 * Writes a build label into the sibling TMP_Text once at Start. The label joins the beta or
 * regular name, an optional "-demo" suffix and the build date from BuildFeatureManager with
 * hyphens.
 */
using RensaTro;
using TMPro;
using UnityEngine;

public class BuildVersionLabel : MonoBehaviour
{
    [field: SerializeField]
    public string BetaName { get; set; } = "Beta";
    [field: SerializeField]
    public string RegularName { get; set; } = "ForgeIndustry";

    private void Start()
    {
        var textComponent = GetComponent<TMP_Text>();
        var version = MonoSingleton<BuildFeatureManager>.Instance.BuildDate;
        var limited = MonoSingleton<BuildFeatureManager>.Instance.LimitedBuild;
        var buildVersion = (MonoSingleton<BuildFeatureManager>.Instance.BetaBuild ? BetaName : RegularName) + (limited ? "-demo" : "") +  "-" + version;
        textComponent.SetText(buildVersion);
    }
}
