/*
 * Plays SFX through SoundManager whenever the required Button is clicked; the clip is read at
 * click time, so it can be swapped later.
 */
using RensaTro.Audio;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonSFX : MonoBehaviour
{
    private Button _button;
    public AudioClip SFX;
    // Start is called before the first frame update
    void Start()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(HandleClick);
    }

    private void HandleClick()
    {
        MonoSingleton<SoundManager>.Instance.PlayEffect(SFX);
    }
}
