using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Button that, once clicked, opens the game's Discord server.
/// </summary>
[RequireComponent(typeof(Button))]
public class DiscordButton : MonoBehaviour
{
    private Button button;

    private void Start()
    {
        button = GetComponent<Button>();

        // Listener is added in Start, so clicks before the first frame do nothing.
        button.onClick.AddListener(() => Application.OpenURL("https://discord.gg/exampleinvite"));
    }

    /// <summary>
    /// Runs even if Start never ran, in which case button is still unassigned.
    /// </summary>
    private void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }
}
