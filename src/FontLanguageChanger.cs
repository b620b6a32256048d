/*
 * Applies the font chosen by the shared FontManager to this object's TextMeshPro text once. It
 * tries in Awake and again in Start, so it still succeeds when the manager instance did not exist
 * yet during Awake.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class FontLanguageChanger : MonoBehaviour
{
    private TextMeshProUGUI textField;
    private bool _isDone;

    private void Awake()
    {
        if (_isDone || MonoSingleton<FontManager>.Instance == null)
        {
            return;
        }
        
        textField = GetComponent<TextMeshProUGUI>();
        TMP_FontAsset font = MonoSingleton<FontManager>.Instance.GetFont();
        // A null font means no override applies, so the text keeps the font it already has.
        if (font != null)
        {
            textField.font = font;
        }

        _isDone = true;
        
    }

    private void Start()
    {
        if (_isDone || MonoSingleton<FontManager>.Instance == null)
        {
            return;
        }

        textField = GetComponent<TextMeshProUGUI>();
        TMP_FontAsset font = MonoSingleton<FontManager>.Instance.GetFont();
        if (font != null)
        {
            textField.font = font;
        }

        _isDone = true;

    }
}
