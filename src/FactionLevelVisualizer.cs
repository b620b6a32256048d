/*
 * Shows the player's standing with one faction as a sprite plus a localised tooltip header and
 * text. Init reads the level from FactionManager and maps it to one of five tiers. An image that
 * was never initialised is hidden at Start.
 */
using RensaTro.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class FactionLevelVisualizer : MonoBehaviour
{
    public Image img;
    public TextTooltipTrigger tooltipTrigger;
    public Sprite enemy, untrusted, neutral, associate, friendly;

    /// <summary>
    /// Set by Init so that Start, if it runs later, does not hide an image that already has
    /// content.
    /// </summary>
    private bool initialized;

    private void Start()
    {
        if (!initialized)
        {
            img.enabled = false;
        }
    }
    public void Init(RensaTro.Enums.Faction faction)
    {
        img.enabled = true;
        initialized = true;
        int playerLevel = MonoSingleton<FactionManager>.Instance.GetFactionLevel(faction);
        SetVisuals(playerLevel);
    }

    private void SetVisuals(int level)
    {
        // Cases are checked in order: -2 or lower is enemy, and -1 is untrusted. Since those have
        // already matched, the <= 0 case is reached only by 0, which is neutral. 1 is associate
        // and 2 is friendly. A level above 2 matches no case, which leaves the sprite and tooltip
        // unchanged.
        switch (level)
        {
            case <= (-2):
                img.sprite = enemy;
                tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("faction_alliance_enemy_description");
                tooltipTrigger.header = LocalisationSystem.GetLocalisedValue("faction_alliance_enemy");
                break;
            case -1:
                img.sprite = untrusted;
                tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("faction_alliance_untrusted_description");
                tooltipTrigger.header = LocalisationSystem.GetLocalisedValue("faction_alliance_untrusted");
                break;
            case <= 0:
                img.sprite = neutral;
                tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("faction_alliance_neutral_description");
                tooltipTrigger.header = LocalisationSystem.GetLocalisedValue("faction_alliance_neutral");
                break;
            case 1:
                img.sprite = associate;
                tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("faction_alliance_associate_description");
                tooltipTrigger.header = LocalisationSystem.GetLocalisedValue("faction_alliance_associate");
                break;
            case 2:
                img.sprite = friendly;
                tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("faction_alliance_friendly_description");
                tooltipTrigger.header = LocalisationSystem.GetLocalisedValue("faction_alliance_friendly");
                break;
        }
    }
}
