/*
 * Keeps every open UI window in a dictionary keyed by Guid. It instantiates prefabs under a shared
 * parent with a pop-in scale tween and removes them with a shrink tween. Building windows are
 * keyed by the building's id, so a second request for the same building brings the existing window
 * forward. Other windows get a new Guid, while the wiki window uses the fixed wikiGuid so only one
 * exists at a time. Spawning hides tooltips and sets IN_MENU; once the last window is gone and the
 * worker attribute UI is closed, state returns to OVERWORLD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.UI.Tooltip;
using ModCore;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RensaTro
{
    public class WindowManager : MonoSingleton<WindowManager>
    {
        /// <summary>
        /// Entries are removed only when the closing tween completes, so a closing window still
        /// counts as open until then.
        /// </summary>
        private Dictionary<Guid, GameObject> windows = new();
        [SerializeField] private RectTransform parent;
        public event EventHandler WindowOpened;

        /// <summary>
        /// Fixed for this manager's lifetime, which makes every wiki request target the same
        /// dictionary slot.
        /// </summary>
        public Guid wikiGuid = Guid.NewGuid();
        private GameObject wikiWindow;

        private void Start()
        {
            // WaitForCompletion blocks until the prefab is loaded; wiki windows rely on this
            // having run.
            wikiWindow = Addressables.LoadAssetAsync<GameObject>("Assets/Adressables/Prefabs/UI/Windows/WikiWindow.prefab").WaitForCompletion();
        }

        /// <summary>
        /// Null prefab returns null. A building without a window gets a new one keyed by its id. A
        /// building that already has one gets it raised and returned without running the callback.
        /// No building means a window under a fresh Guid.
        /// </summary>
        public GameObject SpawnWindow(BaseBuilding building, GameObject window, Action<GameObject> action)
        {
            if (window is null)
            {
                return null;
            }

            TooltipManager.HideAll();
            StateManager.Instance().ChangeGameState(GameState.IN_MENU);
            RectTransform rt;
            if (building != null && !windows.ContainsKey(building._id))
            {
                GameObject o = Instantiate(window, parent);
                // 1. Start from zero‑scale so the intro feels like a pop‑in.
                o.transform.localScale = new Vector3(0f, 0f, 0f);

                // 2. Animate to normal scale (1, 1, 1) over 0.5 s with a sine in-out ease.
                LeanTween.scale(o.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.5f)
                    .setEase(LeanTweenType.easeInOutSine)
                    .setIgnoreTimeScale(true);
                // Lets DragWindow close this window by id rather than by object.
                o.GetComponentInChildren<DragWindow>().LinkedBuildingId = building._id;
                BaseBuildingWindow e = o.GetComponentInChildren<BaseBuildingWindow>();
                windows.Add(building._id, o);
                // Without a BaseBuildingWindow the window is still registered, but the building's
                // WindowInstance is left unchanged.
                if (e != null)
                {
                    e.building = building;
                    building.WindowInstance = e;
                }

                // Runs after registration, so the callback can already find the window through
                // GetWindowForBuilding.
                action.Invoke(o);
                WindowOpened?.Invoke(this, null);
                return o;
            }

            // Tooltips are still hidden and IN_MENU still set on this path.
            if (building != null)
            {
                rt = windows[building._id].GetComponent<RectTransform>();
                rt.SetAsLastSibling();

                return windows[building._id];
            }

            return SpawnWindowWithId(window, action, Guid.NewGuid());
        }

        private GameObject SpawnWindowWithId(GameObject window, Action<GameObject> action, Guid guid)
        {
            TooltipManager.HideAll();
            StateManager.Instance().ChangeGameState(GameState.IN_MENU);
            // A repeated id returns null with the existing window untouched; this is what limits
            // the wiki to one window.
            if (windows.ContainsKey(guid)) return null;
            GameObject o = Instantiate(window, parent);
            o.transform.localScale = new Vector3(0f, 0f, 0f);
            windows.Add(guid, o);
            // 2. Animate to normal scale (1, 1, 1) over 0.5 s with a sine in-out ease.
            LeanTween.scale(o.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.5f)
                .setEase(LeanTweenType.easeInOutSine)
                .setIgnoreTimeScale(true);

            action.Invoke(o);
            WindowOpened?.Invoke(this, null);
            return o;
        }

        /// <summary>
        /// Targets the topmost child of the parent. If it has no DragWindow, it only closes an open
        /// worker attribute UI. Windows without a linked building report Guid.Empty, which is never
        /// a key, so only building windows close here.
        /// </summary>
        public void DestroyLastWindow()
        {
            DragWindow lastDraggedWindow = parent.GetChild(parent.childCount - 1).GetComponentInChildren<DragWindow>();
            if (lastDraggedWindow is null)
            {
                // Now we have to check, if we killed an garage UI
                if (WorkerAttributeUI.Instance.IsOpen())
                    // We should close this to prevent exploits
                    WorkerAttributeUI.Instance.CloseUI(true);
                // Stop there
                return;
            }
            
            // First close the base building window
            Guid guid = lastDraggedWindow.LinkedBuildingId;
            if (lastDraggedWindow.CanCloseWindow())
                WindowDestroyed(guid);
        }

        /// <summary>
        /// Unknown ids are ignored. Cleanup runs when the 0.5 s shrink ends; Destroy is deferred to
        /// the end of the frame, so the BaseBuildingWindow lookup afterwards still finds the
        /// component and can unlink the building.
        /// </summary>
        public void WindowDestroyed(Guid id)
        {
            if (!windows.ContainsKey(id)) return;
            TooltipManager.HideAll();
            GameObject toDestroy = windows[id];
            LeanTween.scale(toDestroy.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), 0.5f)
                .setEase(LeanTweenType.easeInOutSine)
                .setIgnoreTimeScale(true)
                .setOnComplete(x =>
                {
                    windows.Remove(id);
                    ToggleGameStateIfNoWindowsOpen();
                    Destroy(toDestroy);
                    BaseBuildingWindow baseBuildingWindow = toDestroy.GetComponentInChildren<BaseBuildingWindow>();
                    if (baseBuildingWindow != null)
                    {
                        baseBuildingWindow.building.WindowInstance = null;
                    }
                });
        }

        public void ToggleGameStateIfNoWindowsOpen()
        {
            // The worker attribute UI is not tracked in the dictionary, so it is checked
            // separately before returning to OVERWORLD.
            if (!windows.Keys.Any() && !WorkerAttributeUI.Instance.IsOpen())
            {
                StateManager.Instance().ChangeGameState(GameState.OVERWORLD);
            }
        }

        /// <summary>
        /// DragWindow passes its parent object, which may sit one level below the registered root,
        /// so the parent is tried as well.
        /// </summary>
        public void WindowDestroyed(GameObject go)
        {
            if (!windows.ContainsValue(go))
            {
                go = go.transform.parent.gameObject;
            }

            if (!windows.ContainsValue(go)) return;

            // Iterating while calling WindowDestroyed works because that method removes entries
            // only later, in the tween callback.
            foreach (Guid id in windows.Where(x => x.Value == go).Select(x => x.Key))
            {
                WindowDestroyed(id);
            }
        }


        /// <summary>
        /// Stays true while the window's closing tween is still running.
        /// </summary>
        public bool WindowOpenForBuilding(Guid id)
        {
            return windows.ContainsKey(id);
        }

        public GameObject GetWindowForBuilding(Guid id)
        {
            if (!windows.ContainsKey(id)) return null;

            return windows[id];
        }

        /// <summary>
        /// Returns a snapshot list, so changes to the dictionary afterwards do not affect it.
        /// </summary>
        public List<GameObject> GetOpenWindows()
        {
            return windows.Values.ToList();
        }

        public bool AnyWindowOpen()
        {
            return windows.Keys.Any();
        }

        /// <summary>
        /// Every wiki open shares wikiGuid, so requests made while a wiki window is open return
        /// null.
        /// </summary>
        private GameObject SpawnWikiWindow(Action<GameObject> action)
        {
            return SpawnWindowWithId(wikiWindow, action, wikiGuid);
        }

        public GameObject OpenWikiWindow(IBuildingDefinition buildingToShow)
        {
            return SpawnWikiWindow(window => { window.GetComponent<WikiManager>().InitBuildingsTab(buildingToShow); });
        }

        public GameObject OpenWikiWindow(ResourceDefinition itemToShow)
        {
            return SpawnWikiWindow(window => { window.GetComponent<WikiManager>().InitItemsTab(itemToShow); });
        }

        public GameObject OpenWikiWindow(WikiDefinition contentToShow)
        {
            return SpawnWikiWindow(window => { window.GetComponent<WikiManager>().InitGeneralTab(contentToShow); });
        }

        /// <summary>
        /// Opens the general tab with no specific entry selected.
        /// </summary>
        public GameObject OpenWikiWindow()
        {
            return SpawnWikiWindow(window => { window.GetComponent<WikiManager>().InitGeneralTab(null); });
        }
    }
}
