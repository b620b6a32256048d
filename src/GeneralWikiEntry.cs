/*
 * Fills a wiki entry view from a WikiContent, hiding the title when its key is empty and the icon
 * when no sprite is set. Translate returns the text unchanged unless it holds the "$PARAM$"
 * marker.
 */
using RensaTro.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GeneralWikiEntry : MonoBehaviour
{
        [SerializeField]
        private TMP_Text title;
        [SerializeField]
        private TMP_Text text;
        [SerializeField]
        private Image icon;

        public void Init(WikiContent content)
        {
                // Visibility follows the key, not the value, and the title text is still set on
                // the next line even while hidden.
                title.gameObject.SetActive(!string.IsNullOrEmpty(content.titleKey.key));
                title.SetText(Translate(content.titleKey));
                text.SetText(Translate(content.textKey));
                icon.gameObject.SetActive(content.sprite != null);
                icon.sprite = content.sprite;
        }

        public string Translate(LocalisedString localised)
        {
                if (localised.value.Contains("$PARAM$"))
                {
                        // The substitute is the translated key made of "building_" plus what
                        // WorldDataHelper.ShipmentStationForScene returns.
                        return  LocalisationSystem.Substitute(localised.value,("building_"+ WorldDataHelper.ShipmentStationForScene()).Translate());
                }
                return localised.value;
        }
}
