/*
 * Empties the assigned input field, without raising its change event, whenever this component is
 * disabled.
 */
using TMPro;
using UnityEngine;

public class ResetTMPInputFieldOnDisable : MonoBehaviour
{
    public TMP_InputField input;

    private void OnDisable()
    {
        if (!(input is null))
        {
            input.SetTextWithoutNotify("");
        }
    }
}
