/*
 * Turns a window's header into a drag handle and a control bar for a window panel. Dragging moves
 * the Window transform within the canvas bounds, and clicking or pressing brings it to the front.
 * In Awake it finds the enclosing Canvas, wires the close, wiki, new-route and move buttons, and
 * ties the three tab buttons to a shared tab list. Closing goes through CanCloseWindow, which
 * blocks while an editable title is shown but empty. It then asks WindowManager to remove the
 * window, either by linked building id or by parent object. Selecting the custom title field
 * switches game state to TYPING, and deselecting it switches back to IN_MENU.
 */
using System;
using System.Collections.Generic;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RensaTro
{
    public class DragWindow : MonoBehaviour, IDragHandler, IPointerDownHandler
    {
        /// <summary>
        /// Falls back to the parent's RectTransform in Awake when left unassigned.
        /// </summary>
        [SerializeField] private RectTransform dragRectTransform;
        /// <summary>
        /// Awake overwrites this with the nearest ancestor Canvas whenever the object has a parent;
        /// its scaleFactor converts pointer deltas in OnDrag.
        /// </summary>
        [SerializeField] private Canvas canvas;

        [SerializeField] private Button closeButton;
        [SerializeField] private Button newRouteButton;
        [SerializeField] private Button moveButton;
        [SerializeField] private Button wikiButton;

        [SerializeField] private GameObject newRouteWindowPrefab;
        /// <summary>
        /// The panel that is actually moved and reordered; its RectTransform is cached as
        /// _windowRect.
        /// </summary>
        [SerializeField] private Transform Window;
        /// <summary>
        /// While this field is active in the hierarchy, closing requires non-empty text.
        /// </summary>
        [SerializeField] private TMP_InputField customTitle;
        [SerializeField] private GameObject spacer;
        [SerializeField] private GameObject normalTitle;

        [SerializeField] private Button craftButton;
        [SerializeField] private Button statsButton;
        [SerializeField] private Button routesButton;

        /// <summary>
        /// Set by WindowManager.SpawnWindow for building windows; Guid.Empty makes TryCloseWindow
        /// close by parent object instead.
        /// </summary>
        public Guid LinkedBuildingId { get; set; }

        [SerializeField] private GameObject craftTab;
        [SerializeField] private GameObject statsTab;
        [SerializeField] private GameObject routesTab;


        /// <summary>
        /// Every tab button is registered against this same list.
        /// </summary>
        private List<GameObject> _allTabs;

        /// <summary>
        /// Cached in Awake and used for the drag bounds in OnDrag.
        /// </summary>
        private RectTransform _canvasRect;
        private RectTransform _windowRect;

        private void Awake()
        {
            if (dragRectTransform == null)
            {
                dragRectTransform = transform.parent.GetComponent<RectTransform>();
            }

            // The search starts at the parent, not this object, and stops at the first ancestor
            // carrying a Canvas.
            Transform candidate = transform.parent;
            while (candidate != null)
            {
                canvas = candidate.GetComponent<Canvas>();
                if (canvas != null) break;
                candidate = candidate.parent;
            }


            if (closeButton != null) closeButton.onClick.AddListener(TryCloseWindow);
            if (wikiButton != null) wikiButton.onClick.AddListener(GoToWikiBuilding);
            // The null building sends SpawnWindow down the fresh-Guid path, so each click opens
            // another route window; the callback then hands it the building from the enclosing
            // BaseBuildingWindow, which may be null.
            newRouteButton.onClick.AddListener(() =>
                MonoSingleton<WindowManager>.Instance.SpawnWindow(null, newRouteWindowPrefab, (go) =>
                {
                    BaseBuilding toBeRegistered = gameObject.GetComponentInParent<BaseBuildingWindow>()?.building;
                    go.GetComponent<NewRouteWindow>().InitializeNewRoute(toBeRegistered);
                    StateManager.Instance().ChangeGameState(GameState.IN_MENU);
                }));

            // Enters MOVING_BUILDING mode, hands the building's grid object to the movement event,
            // then closes this window.
            moveButton.onClick.AddListener(() =>
            {
                BaseBuilding building = gameObject.GetComponentInParent<BaseBuildingWindow>()?.building;
                GridBuilder gridBuilder = GridManager.GridBuilder;
                if (building is null || building.BuildingDefinition == null) return;
                StateManager.Instance().ChangeGameState(GameState.MOVING_BUILDING);
                if (building == null) return;
                GridBuilder.GridObject gridObject = gridBuilder.GetBuildingGridObjectForId(building._id);
                MonoSingleton<EventManager>.Instance.CallSelectedGridItemForMovementEvent(gridObject.GridTypeDefinition, gridObject.ModelIndex, gridObject);
                TryCloseWindow();
            });

            _allTabs = new List<GameObject>
            {
                craftTab,
                statsTab,
                routesTab
            };

            // Each button is passed its own tab together with the full list.
            craftButton.RegisterTab(craftTab, _allTabs);
            statsButton.RegisterTab(statsTab, _allTabs);
            routesButton.RegisterTab(routesTab, _allTabs);

            _canvasRect = canvas.GetComponent<RectTransform>();
            _windowRect = Window.GetComponent<RectTransform>(); // the moving window

            // Any click on the moving window raises it through OnPointerDown; existing click
            // listeners are replaced, or a Button is added if none exists.
            if (_windowRect.gameObject.GetComponent<Button>() != null)
            {
                _windowRect.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
                _windowRect.gameObject.GetComponent<Button>().onClick.AddListener(() => { OnPointerDown(null); });
            }
            else
            {
                Button b = _windowRect.gameObject.AddComponent<Button>();
                b.onClick.AddListener(() => { OnPointerDown(null); });
            }
        }

        /// <summary>
        /// The null-conditional covers a missing BaseBuildingWindow, which passes null to the wiki.
        /// The wiki uses a fixed id, so while one wiki window is open this does nothing.
        /// </summary>
        private void GoToWikiBuilding()
        {
            IBuildingDefinition buildingToShow = gameObject.GetComponentInParent<BaseBuildingWindow>()?.building.BuildingDefinition;
            MonoSingleton<WindowManager>.Instance.OpenWikiWindow(buildingToShow);
        }

        public void HideMoveButton()
        {
            moveButton.gameObject.SetActive(false);
        }


        /// <summary>
        /// Respects the empty-title guard before asking WindowManager to tween and remove the
        /// window.
        /// </summary>
        private void TryCloseWindow()
        {
            if (!CanCloseWindow()) return;
            if (LinkedBuildingId != Guid.Empty)
                MonoSingleton<WindowManager>.Instance.WindowDestroyed(LinkedBuildingId);
            else
                MonoSingleton<WindowManager>.Instance.WindowDestroyed(transform.parent.gameObject);
        }

        /// <summary>
        /// Returns true when the title field is hidden or filled in. Otherwise it shows a localised
        /// warning toast for 10 seconds and refuses.
        /// </summary>
        public bool CanCloseWindow()
        {
            if (!customTitle.gameObject.activeInHierarchy || !string.IsNullOrEmpty(customTitle.text)) return true;
            string locText = LocalisationSystem.GetLocalisedValue("warning_building_name_cannot_be_empty");
            ToastManager.Instance.ShowToast(ToastType.WARNING, locText, 10f);
            return false;
        }

        /// <summary>
        /// Divides the screen-pixel delta by scaleFactor to get canvas units; with a scaleFactor of
        /// 2, a 10 px drag moves 5 units.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            // consider the element being dragged the moving window (usually the menu-panel Transform)
            RectTransform rt = Window.GetComponent<RectTransform>();

            // tentative new position
            Vector2 pos = rt.anchoredPosition + eventData.delta / canvas.scaleFactor;
            
            // compute bounds using today’s canvas size (might be zero during intro)
            Vector2 canvasSize = _canvasRect.sizeDelta;
            // The window height lowers the top bound; the width is not used, so horizontally only
            // the anchor point stays inside the canvas.
            Vector2 windowSize = _windowRect.sizeDelta;

            float xMin = -canvasSize.x * 0.5f;
            float xMax = canvasSize.x * 0.5f;

            // For a 1920x1080 canvas and a 400-high window, y is kept between -540 and 340, and x
            // between -960 and 960.
            float yMin = (-canvasSize.y) * 0.5f;                   // bottom
            float yMax = (canvasSize.y - windowSize.y) * 0.5f;     // top

            // clamp (if window is bigger than canvas, max < min; clamp handles that gracefully)
            pos.x = Mathf.Clamp(pos.x, xMin, xMax);
            pos.y = Mathf.Clamp(pos.y, yMin, yMax);
            
            rt.anchoredPosition = pos;
        }

        /// <summary>
        /// The argument is ignored, so the Button listener from Awake can pass null; the last
        /// sibling renders on top.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            Window.SetAsLastSibling();
        }

        public void SetHeader(string headerValue)
        {
            // Writes to the static title only, not the editable field.
            normalTitle.GetComponent<TMP_Text>().SetText(headerValue);
        }


        /// <summary>
        /// Swaps the static title for the editable field and shows the spacer. It sets the text
        /// without firing onValueChanged and returns the field so the caller can attach its own
        /// value listeners.
        /// </summary>
        public TMP_InputField RegisterCustomListener(string defaultTitle)
        {
            normalTitle.SetActive(false);
            customTitle.gameObject.SetActive(true);
            customTitle.onDeselect.AddListener(OnDeselect);
            customTitle.onSelect.AddListener(OnSelect);
            spacer.SetActive(true);
            customTitle.SetTextWithoutNotify(defaultTitle);
            return customTitle;
        }

        /// <summary>
        /// Leaving the field hands input back to menu mode.
        /// </summary>
        private void OnDeselect(string arg0)
        {
            StateManager.Instance().ChangeGameState(GameState.IN_MENU);
        }

        /// <summary>
        /// TYPING state is entered while the title is being edited.
        /// </summary>
        private void OnSelect(string arg0)
        {
            StateManager.Instance().ChangeGameState(GameState.TYPING);
        }

        /// <summary>
        /// Drops the value listeners callers added to the returned field and the click listeners
        /// set up in Awake.
        /// </summary>
        private void OnDestroy()
        {
            customTitle.onValueChanged.RemoveAllListeners();
            _windowRect.GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }
}
