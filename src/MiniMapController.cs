/*
 * Drives a minimap. Its buttons zoom the minimap's orthographic camera in fixed steps within
 * limits and toggle a shared heat-map flag. Pressing on the minimap image moves the main camera to
 * the floor point shown there. A press goes from screen space into the raw image's local rect and
 * is normalised to 0..1. It is then turned into a ray from the minimap camera and cast against the
 * floor layer, and the hit point goes to the main camera's controller. The minimap camera and the
 * camera controller are looked up on first need when not assigned.
 */
using RensaTro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MiniMapController : MonoBehaviour, IPointerDownHandler
{
    public float maxSize = 20f;
    public float minSize = 4f;
    public float interval = 2f;
    /// <summary>
    /// Static, so one flag is shared by all instances; toggling it also raises the minimap colour
    /// update event.
    /// </summary>
    public static bool heatMap = false;
    public Camera miniMapCamera;
    public Button zoomInButton;
    public Button zoomOutButton;
    public Button toggleHeatMapButton;
    public RawImage rawImage;

    [SerializeField] private LayerMask floorLayerMask;
    private CameraController cameraController;

    [SerializeField] private Button openWikiButton;
    // Start is called before the first frame update
    private void Start()
    {
        zoomInButton.onClick.AddListener(ZoomIn);
        zoomOutButton.onClick.AddListener(ZoomOut);
        toggleHeatMapButton.onClick.AddListener(ToggleHeatMap);
    }

    private void ZoomOut()
    {
        if (!miniMapCamera)
        {
            // Falls back to the second enabled camera in Camera.allCameras, which needs at least
            // two enabled cameras to exist.
            miniMapCamera = Camera.allCameras[1];
        }

        // The limit is checked before stepping, so with max 20 and interval 2, a size of 19 grows
        // to 21.
        if (miniMapCamera.orthographicSize < maxSize)
            miniMapCamera.orthographicSize += interval;
    }

    private void ZoomIn()
    {
        if (!miniMapCamera)
        {
            miniMapCamera = Camera.allCameras[1];
        }

        if (miniMapCamera.orthographicSize > minSize)
            miniMapCamera.orthographicSize -= interval;
    }

    private void ToggleHeatMap()
    {
        heatMap = !heatMap;
        EventManager.Instance.CallUpdateMiniMapColourEvent();
    }

    public void MoveCamera(PointerEventData eventData)
    {
        // Only presses made with the primary interaction input move the camera.
        if (!MonoSingleton<ControlsManager>.Instance.Get(InputAction.InteractPrimary, InputActionType.Button))
            return;

        if (!miniMapCamera)
        {
            miniMapCamera = Camera.allCameras[1];
        }

        var localPoint = new Vector2(0, 0);
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rawImage.rectTransform,
            eventData.pressPosition,
            eventData.pressEventCamera,
            out localPoint
        ))
        {
            var texture = rawImage.texture;
            var rect = rawImage.rectTransform.rect;

            // The local point is measured from the pivot, so subtracting rect.x and rect.y
            // measures it from the lower-left corner before scaling to texture pixels. For
            // example, with rect x -100, width 200 and a 256-wide texture, local 0 gives 128, and
            // then 0.5 after dividing.
            var clampX = Mathf.Clamp((localPoint.x - rect.x) * texture.width / rect.width, 0, texture.width);
            var clampY = Mathf.Clamp((localPoint.y - rect.y) * texture.height / rect.height, 0, texture.height);
            var x = clampX / texture.width;
            var y = clampY / texture.height;

            localPoint = new Vector2(x, y);
            CastRayToWorld(localPoint);
        }
    }

    private void CastRayToWorld(Vector2 vec)
    {
        // Scales the normalised point by the camera's pixel size, so the ray goes through the
        // matching spot of its view whatever the texture resolution.
        Ray ray =
            miniMapCamera.ScreenPointToRay(new Vector2(vec.x * miniMapCamera.pixelWidth, vec.y * miniMapCamera.pixelHeight));
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, floorLayerMask))
        {
            // Found once through the MainCamera tag and its parents, then cached.
            if (!cameraController)
                cameraController = GameObject.FindGameObjectWithTag("MainCamera")
                    .GetComponentInParent<CameraController>();

            cameraController.MoveToWorldPosition(hit.point);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        MoveCamera(eventData);
    }
}
