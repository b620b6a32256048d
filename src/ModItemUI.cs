/*
 * Binds one installed mod to a list row. Initialize copies the mod's name, description, author and
 * content type into the labels and mirrors isEnabled on the toggle. Toggle changes write back to
 * mod.isEnabled, and the owner can lock the toggle through SetToggleInteractable.
 */
using ModTool;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ModItemUI : MonoBehaviour
{
    public TMP_Text modName;
    public TMP_Text modDescription;
    public TMP_Text modAuthor;
    public TMP_Text modType;
    public Toggle toggle;

    public Mod mod;

    public void Initialize(Mod mod)
    {
        this.mod = mod;
        modName.text = mod.name;
        modDescription.text = mod.modInfo.description;
        modAuthor.text = mod.modInfo.author;
        modType.text = mod.contentType.ToString();
        // The toggle is set before the listener is attached, so this first assignment does not
        // call Toggle.
        toggle.isOn = mod.isEnabled;
        toggle.onValueChanged.AddListener((bool value) =>
        {
            Toggle(value);
        });
    }

    public void Toggle(bool isEnabled)
    {
        mod.isEnabled = isEnabled;
    }

    public void SetToggleInteractable(bool interactable)
    {
        toggle.interactable = interactable;
    }
}
