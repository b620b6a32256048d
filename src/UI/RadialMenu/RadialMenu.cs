/*
 * Singleton radial context menu opened over a grid object at the mouse position. Open closes any
 * current menu, picks which configured options apply to the object and lays them out in a circle.
 * Options are dropped by their index in Options: protected buildings, a missing architect atelier,
 * decor and buildings not usable in routes each remove some. Entries animate in and out with
 * LeanTween. The public action methods act on the grid object from the last Open; they are meant
 * to be called by the options' UnityEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.GridMap.Scripts;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace UI.RadialMenu
{
    public class RadialMenu : MonoSingleton<RadialMenu>
    {
        [SerializeField]
        public GameObject entryPrefab;
        [SerializeField]
        public List<RadialMenuOption> Options;
        [SerializeField]
        public RectTransform _transform;
        [SerializeField]
        public Canvas _canvas;
        [SerializeField]
        public float radius = 100;

        /// <summary>
        /// Buildings matched by type id against this list lose the first two options.
        /// </summary>
        [SerializeField]
        private List<BuildingDefinition> buildingsThatCantBeDeletedOrMoved;
        
        /// <summary>
        /// Entries currently shown; empty means the menu counts as closed.
        /// </summary>
        private readonly List<RadialMenuEntry> _entries = new List<RadialMenuEntry>();

        /// <summary>
        /// Entries from earlier closes that may still be animating; the next Open destroys them.
        /// </summary>
        private readonly List<GameObject> _lastEntries = new List<GameObject>();
        private AudioClip _deleteBuildingAudioClip;
        private GridObject _gridObject;

        private void Start()
        {
            // Loads the delete sound synchronously at start, blocking until the asset is ready.
            _deleteBuildingAudioClip = Addressables.LoadAssetAsync<AudioClip>("Audio/SFX/UI/delete_building").WaitForCompletion();
        }

        public void Open(Vector2 mouseCoords, GridObject gridObject)
        {
            // Close moves the visible entries into _lastEntries, so the destroy right after
            // removes them at once without waiting for their close animation.
            Close();
            
            _lastEntries.ForEach(Destroy);
            _lastEntries.Clear();

            _gridObject = gridObject;
            
            // Divides by the canvas scale factor to turn screen pixels into canvas units. Example:
            // mouse at 800 with scale 2 gives 400.
            Vector2 position = mouseCoords / _canvas.scaleFactor;
            _transform.anchoredPosition = position;

            // A copy, so removals below never change the serialized Options list.
            var options = Options.ToList();

            #region Check if should disable options

            if (gridObject.GridTypeDefinition is BuildingDefinition buildingDefinition)
            {
                if (buildingsThatCantBeDeletedOrMoved.Select(x => x.BuildingTypeId).Contains(buildingDefinition.BuildingTypeId))
                {
                    // Index-based: keeps Options[2] onward, which is why the later removals still
                    // find Options[2] and Options[3].
                    options = Options.Skip(2).ToList();
                }
                else if (!HasUnlockedArchitectAtelier())
                {
                    // Drops only the option at index 1.
                    options = Options.Where((v, i) => i != 1).ToList();
                }

                if (buildingDefinition.IsDecor || !buildingDefinition.UsableInRoutes)
                {
                    // Removal is by reference; if the option is not in the list, List.Remove does
                    // nothing.
                    options.Remove(Options[2]);
                }
                
                if (buildingDefinition.IsDecor)
                {
                    options.Remove(Options[3]);
                }
            }

            #endregion

            foreach (RadialMenuOption option in options)
            {
                AddEntry(option);
            }

            Rearrange();
        }

        public void Close()
        {
            for (int i = 0; i < _entries.Count; i++)
            {
                // Walks from the last entry backward, so the last entry starts shrinking first and
                // each earlier one waits another 0.05 seconds.
                RectTransform rect = _entries[_entries.Count - (i + 1)].GetComponent<RectTransform>();
                GameObject entry = _entries[_entries.Count - (i + 1)].gameObject;
                
                rect
                    .LeanScale(Vector3.zero, 0.15f)
                    .setEaseOutQuad()
                    .setDelay(0.05f * i);
                rect
                    .LeanMoveLocal(Vector3.zero, 0.15f)
                    .setEaseOutQuad()
                    .setDelay(0.05f * i)
                    .setOnComplete(() =>
                    {
                        // Captures this iteration's entry, so each callback destroys its own
                        // object.
                        Destroy(entry);
                    });
                
                _lastEntries.Add(entry);
            }
            
            // Cleared at once, so IsOpen turns false while the close animations are still playing.
            _entries.Clear();
        }

        private bool HasUnlockedArchitectAtelier()
        {
            // The atelier counts as unlocked once the grid manager holds a reference to one.
            return GridManager.Instance.ArchitectAtelier != null;
        }

        private void AddEntry(RadialMenuOption option)
        {
            GameObject entryPrefab = Instantiate(this.entryPrefab, transform);
            RadialMenuEntry entry = entryPrefab.GetComponent<RadialMenuEntry>();
            entry.SetName(LocalisationSystem.GetLocalisedValue(option.name));
            entry.SetIcon(option.icon, option.color);
            // Closing runs before the option's action, so the action sees the menu already closed;
            // _gridObject still holds the object the menu was opened for.
            entry.SetCallback(() =>
            {
                Close();
                option.action?.Invoke();
            });

            _entries.Add(entry);
        }

        private void Rearrange()
        {
            // Slice angle per entry. Example: 4 entries give π/2, and sine on x with cosine on y
            // place them at top, right, bottom and left with radius r.
            float angle = 2 * Mathf.PI / _entries.Count;
            for (int i = 0; i < _entries.Count; i++)
            {
                float sin = Mathf.Sin(angle * i) * radius;
                float cos = Mathf.Cos(angle * i) * radius;
                RectTransform rect = _entries[i].GetComponent<RectTransform>();
                // Starts at zero scale so each entry grows in, staggered by 0.05 seconds per
                // index.
                rect.localScale = Vector3.zero;
                
                rect
                    .LeanScale(Vector3.one, 0.3f)
                    .setEaseOutQuad()
                    .setDelay(0.05f * i);
                
                rect
                    .LeanMoveLocal(new Vector3(sin, cos, 0), 0.3f)
                    .setEaseOutQuad()
                    .setDelay(0.05f * i);
            }
        }

        public void DeleteBuilding()
        {
            // With the setting on, deletion waits for the dialog's confirm callback, which reads
            // _gridObject at confirmation time.
            if (GameOptionsManager.Instance.EnableDeleteConfirmation == true)
            {
                ConfirmationDialogManager.Instance.ShowSimpleConfirmationDialog("game_dialog_confirm_building_deletion",
                _deleteBuildingAudioClip, () =>
                {
                    GridManager.GridBuilder.TryDeleteGridObject(_gridObject);
                });
            }
            else
            {
                GridManager.GridBuilder.TryDeleteGridObject(_gridObject);
            }
        }

        public void MoveBuilding()
        {
            // Switches the game state before raising the movement event that passes the
            // definition, model index and object.
            StateManager.Instance().ChangeGameState(RensaTro.Enums.GameState.MOVING_BUILDING);
            EventManager.Instance.CallSelectedGridItemForMovementEvent(_gridObject.GridTypeDefinition, _gridObject.ModelIndex, _gridObject);
        }

        public void OpenBuilding()
        {
            // Does nothing when the grid object has no spawned instance or the instance has no
            // BaseBuilding.
            if (_gridObject.Instance != null)
            {
                var baseBuilding = _gridObject.Instance.GetComponent<BaseBuilding>();
                if (baseBuilding != null)
                {
                    baseBuilding.OnBuildingClicked();
                }
            }
        }

        public void CreateRouteForBuilding(GameObject newRouteWindowPrefab)
        {
            // The route window is set up and the state changes to IN_MENU only in the spawn
            // callback, once the window exists.
            WindowManager.Instance.SpawnWindow(null, newRouteWindowPrefab, go =>
            {
                var baseBuilding = _gridObject.Instance.GetComponent<BaseBuilding>();
                NewRouteWindow window = go.GetComponent<NewRouteWindow>();
                window.InitializeNewRoute(baseBuilding);
                
                StateManager.Instance().ChangeGameState(RensaTro.Enums.GameState.IN_MENU);
            });
        }

        public static bool IsOpen()
        {
            // Reads the singleton instance, so it reflects the shown entries of the one active
            // menu.
            return MonoSingleton<RadialMenu>.Instance._entries.Any();
        }
    }
}
