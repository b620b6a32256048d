/*
 * Fills a TextMeshPro field once, in Start. It applies the font from FontManager when one is
 * returned, then shows the translated key. An error message is shown instead when the key is unset
 * or the translation is empty.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
[RequireComponent(typeof(FontLanguageChanger))]
public class LocalizeText : MonoBehaviour
{
    private TextMeshProUGUI textField;
    public LocalisedString localisedString;

    private void Start()
    {
        textField = GetComponent<TextMeshProUGUI>();

        var assignedFont = MonoSingleton<FontManager>.Instance.GetFont();

        if (assignedFont != null)
        {
            textField!.font = assignedFont;
        }

        // An unassigned struct equals default(LocalisedString). Since missing translations fall
        // back to the key, the text is empty only when the key itself is empty.
        textField!.text = !localisedString.Equals(default(LocalisedString)) && !string.IsNullOrEmpty(localisedString.value) ? 
            localisedString.value : "Translation key can not be null or empty!";
    }
}
