/*
 * Fills one marriage-history row from a MarriageResult. It shows the localised name and sprite of
 * the proposal item, and picks a result icon from the outcome.
 */
using Marriage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro.WorldMap
{
    public class MarriageHistoryUIItem : MonoBehaviour
    {
        public Image proposalItemIcon;
        public Image resultIcon;
        public TMP_Text proposalItemName;
        public Sprite successfulSprite;
        public Sprite smallFailureSprite;
        public Sprite largeFailureSprite;

        public void Init(MarriageResult result)
        {
            var localisedResource = result.proposalItem.GetResourceKey();
            proposalItemName.SetText(localisedResource.Localised);
            proposalItemIcon.sprite = localisedResource.Sprite;
            // An outcome outside the three known values leaves the icon's current sprite
            // unchanged.
            resultIcon.sprite = result.marriageSuccess switch
            {
                MarriageSuccess.Successful => successfulSprite,
                MarriageSuccess.SmallFailure => smallFailureSprite,
                MarriageSuccess.LargeFailure => largeFailureSprite,
                _ => resultIcon.sprite
            };
        }
    }
}
