/*
 * Spawns toast messages of four kinds under a parent transform, each from the prefab mapped to its
 * type. Each toast grows in from zero scale over 0.3 s, ignoring time scale. The first instance
 * becomes the static Instance, and any later instance destroys its own object. Before each spawn,
 * CleanupToasts closes the oldest child toast when there are four or more.
 */
using System.Collections.Generic;
using UnityEngine;


public class ToastManager : MonoBehaviour
{
    public static ToastManager Instance;

    public int maxToasts = 4;
    
    [SerializeField]private RectTransform parent;
    [SerializeField] private GameObject warningPrefab;
    [SerializeField] private GameObject dangerPrefab;
    [SerializeField] private GameObject infoPrefab;
    [SerializeField] private GameObject milestonePrefab;

    private Dictionary<ToastType, GameObject> toastPrefabs;

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            // Runs before the prefab map is built, so it only checks existing children.
            CleanupToasts();
            toastPrefabs = new Dictionary<ToastType, GameObject>
            {
                { ToastType.INFO, infoPrefab },
                { ToastType.WARNING, warningPrefab },
                { ToastType.DANGER, dangerPrefab },
                { ToastType.MILESTONE, milestonePrefab }
            };
        }
        else if(Instance != this)
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Adds a new toast (user message) on the screen and animates it.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="text"></param>
    /// <param name="duration"></param>
    public void ShowToast(ToastType type, string text, float duration = 10f)
    {
        CleanupToasts();
        // A type with no mapped prefab makes the dictionary throw a KeyNotFoundException.
        var prefab = Instantiate(toastPrefabs[type], parent);
        prefab.GetComponent<Toast>().Initialize(text, duration);
        
        // Scale is set to zero after Initialize, so the grow tween starts from nothing.
        prefab.transform.localScale = new Vector3(0, 0, 0);
        LeanTween.scale(prefab.GetComponent<RectTransform>(), new Vector3(1, 1, 1), .3f).setEase(LeanTweenType.easeInOutSine).setIgnoreTimeScale(true);
    }

    public void ShowMilestoneToast(string text, Sprite icon, float duration = 10f)
    {
        CleanupToasts();
        // Same flow as ShowToast, but it always uses the milestone prefab and also sets the
        // toast's icon.
        var prefab = Instantiate(toastPrefabs[ToastType.MILESTONE], parent);
        prefab.GetComponent<Toast>().Initialize(text, duration);
        prefab.GetComponent<Toast>().icon.sprite = icon;
        
        prefab.transform.localScale = new Vector3(0, 0, 0);
        LeanTween.scale(prefab.GetComponent<RectTransform>(), new Vector3(1, 1, 1), .3f).setEase(LeanTweenType.easeInOutSine).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Removes earlier most toasts
    /// </summary>
    public void CleanupToasts()
    {
        // Counts the children of this object's transform, where GetChild(0) is the earliest added.
        // At most one toast closes per call, and Close only starts a 0.3 s tween, so the count
        // drops a little later.
        if (transform.childCount >= 4)
        {
            //Close the first child
            transform.GetChild(0).GetComponent<Toast>().Close();
        }
    }
}
