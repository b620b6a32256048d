/*
 * Slides an image along this RectTransform's width, or along its height when vertical is set, to
 * mark current progress against max, staying inside a margin at each end. It can also write
 * "current/max" text, swap the image's sprite, and hide the image at zero progress.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using RensaTro.Items;
using TMPro;


public class ImageSlider : MonoBehaviour
{
    #region Main values
    [SerializeField] private Image imageToMove;
    [SerializeField] private int margin;

    private RectTransform rectTransform; //The current RectTransform
    private RectTransform imageRectTransform;
    public bool vertical;
    #endregion

    #region Optional values
    [Header("Optional values")]
    [SerializeField] private TMP_Text progressText;
    [SerializeField] private bool hideWhenZero; //Whether to hide the image when progress is 0
    #endregion

    /// <summary>
    /// Uses the sprite of the resource's first material when a resource is given. Otherwise the
    /// image's current sprite is kept.
    /// </summary>
    public void SetProgress(float current, float max, [CanBeNull] ResourceBase resource){
        var resourceKey = resource?.GetResourceKey(resource.MaterialItemTypeIds.FirstOrDefault());
        if(resourceKey != null){
            SetProgress(current, max, resourceKey.Sprite);
            return;
        }

        SetProgress(current, max);
    }

    public void SetProgress(float current, float max, [CanBeNull] Sprite sprite = null){ //Function to set the current progress (between 0 and max)
        // Both RectTransforms are fetched on the first call and then cached.
        if(rectTransform == null){
            rectTransform = GetComponent<RectTransform>();
        }

        if(imageRectTransform == null){
            imageRectTransform = imageToMove.GetComponent<RectTransform>();
        }

        if(progressText != null){
            progressText.text = $"{current}/{max}";
        }

        // At zero progress with hideWhenZero set, the sprite is not changed, but the position
        // below is still updated.
        if(hideWhenZero && current == 0){
            imageToMove.enabled = false;
        }else{
            SetSprite(sprite);
            imageToMove.enabled = true;
        }

        
        if(!vertical){
            float size = rectTransform.sizeDelta.x - 2 * margin;
            // Example: a width of 200 and a margin of 10 give a size of 180, so progress 3 of 4
            // puts the image at 0.75*180+10 = 145.
            float newX = ((current / max) * size) + margin;

            imageRectTransform.anchoredPosition = new Vector2(newX, imageRectTransform.localPosition.y);
        }else{
            float size = rectTransform.sizeDelta.y - 2 * margin;
            float newY = ((current / max) * size) + margin;

            imageRectTransform.anchoredPosition = new Vector2(imageRectTransform.localPosition.x, newY);
        }
    }

    private void SetSprite([CanBeNull] Sprite sprite){
        // A null or destroyed sprite leaves the current one in place.
        if(sprite) imageToMove.sprite = sprite;
    }
}
