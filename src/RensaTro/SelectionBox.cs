/*
 * Draws a screen-space drag rectangle on a canvas. A single static instance is kept.
 * SetSelectionBox converts two screen points into a centred local position and a size for the box,
 * and SetSelectionBoxState only shows or hides its image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro 
{
    public class SelectionBox : MonoBehaviour
    {
        public static SelectionBox Instance;
        public RectTransform selectionBox;
        public Image selectionBoxImage;
        public RectTransform transform;
        public Camera camera;

        void Awake () {
            // The first instance becomes Instance; any later copy destroys its own GameObject.
            if (Instance == null) {
                Instance = this;

            } else if (Instance != this) {
                Destroy (gameObject);
            }
        }

        void Start () {
            camera = Camera.main; //needed if attached to canvas thats rendered on world space instead of overlay
        }

        public void SetSelectionBox(Vector3 start, Vector3 end)
        {
            float halfWidth = transform.rect.width / 2;
            float halfHeight = transform.rect.height / 2;
            
            // https://answers.unity.com/questions/1093563/make-canvas-scaler-affect-getscreenpoint.html
            float scaleFactor = transform.GetComponent<Canvas>().scaleFactor;

            // Dividing by the canvas scale factor turns screen pixels into canvas units, which
            // matches the rect size read above.
            Vector3 startPos = start / scaleFactor;
            Vector3 endPos = end / scaleFactor;

            float width = System.Math.Abs(startPos.x - endPos.x);
            float height = System.Math.Abs(startPos.y - endPos.y);
            // Local position is measured from the canvas centre, hence the half-size offsets.
            // Example with a 1920×1080 canvas at scale 1, start (100,200) and end (300,50): width
            // 200, height 150, position (100+100−960, 50+75−540) = (−760, −415).
            Vector3 pos = new Vector3(System.Math.Min(startPos.x, endPos.x) + width / 2 - halfWidth, System.Math.Min(startPos.y, endPos.y) + height / 2 - halfHeight);

            selectionBox.localPosition = pos;
            selectionBox.sizeDelta = new Vector2(width, height);
        }

        public void SetSelectionBoxState(bool state)
        {
            selectionBoxImage.enabled = state;
        }
    }
}
