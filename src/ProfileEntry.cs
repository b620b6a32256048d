/*
 * Fills one profile row with the player's name, the gold amount and, when present, a sprite made
 * from the profile's screenshot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfileEntry : MonoBehaviour
{
    public TextMeshProUGUI profileNameLabel;
    public TextMeshProUGUI goldLabel;
    public Button continueButton;
    public Button savesButton;
    public Button deleteButton;
    public Image screenShot;

    public void updateContent(PlayerProfile profile)
    {
        profileNameLabel.SetText(profile.playerName + "'s Forge");
        goldLabel.SetText(LocalisationSystem.GetLocalisedValue("lbl_loadgame_gold") + profile.gold);
        if (profile.screenshot != null)
        {
            // The sprite covers the whole texture, with its pivot at the bottom-left corner and
            // 100 pixels per unit. Without a screenshot, the existing sprite stays.
            screenShot.sprite = Sprite.Create(profile.screenshot,
                new Rect(0, 0, profile.screenshot.width, profile.screenshot.height), new Vector2(0, 0), 100);
        }
    }
}
