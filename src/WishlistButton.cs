/*
 * Opens a fixed store page address when the Button on the same object is clicked, and removes all
 * of that button's click listeners when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class WishlistButton : MonoBehaviour
{
    private const string WishListURL = "https://store.steampowered.com/app/YOUR_APP_ID/Forge_Industry/";

    private Button button;
    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(()=>Application.OpenURL(WishListURL));
    }
    void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }
}
