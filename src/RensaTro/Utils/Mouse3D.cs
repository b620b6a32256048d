/*
 * Moves its own transform to the surface point under the mouse each frame and drives building
 * hover highlighting. When the hovered grid cell's building changes, it clears the old building's
 * selection marker, sets the new one's and updates the cursor's hover flag. Highlighting is
 * suspended, and its markers cleared, in the cheat console, while time is stopped, while
 * Alternative is held and over UI. Static helpers raycast with the same layer mask to get the
 * mouse or screen-center world point and the ground height at a cell. Reload re-caches the camera
 * and grid builder.
 */
using System.Collections.Generic;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using UnityEngine;

namespace RensaTro.Utils
{
    public class Mouse3D : MonoSingleton<Mouse3D>
    {
        [SerializeField] private LayerMask mouseColliderLayerMask;
        private Transform _transform;
        private Camera _cam;
        /// <summary>
        /// Starts at negative infinity so the first hover can never equal a real position.
        /// </summary>
        private Vector2 _lastPos = Vector2.negativeInfinity;
        /// <summary>
        /// Game states in which hover highlighting is off.
        /// </summary>
        private List<GameState> states = new List<GameState>
        {
            GameState.CHEAT_CONSOLE
        };
        private GridBuilder _gridBuilder;

        private BaseBuilding _lastBaseBuilding;
        private BaseBuilding _currentBaseBuilding;
        // Start is called before the first frame update

        public virtual void Start()
        {
            Reload();
        }

        public void Reload()
        {
            _transform = transform;
            _cam = Camera.main;
            _gridBuilder = GridManager.GridBuilder;
        }

        // Update is called once per frame
        public virtual void Update()
        {
            // _cam comes from Camera.main in Reload or from SetCamera; without one, nothing runs.
            if (!_cam)
            {
                return;
            }

            var mousePosition = ControlsManager.Instance.GetMousePosition();
            if (Physics.Raycast(_cam.ScreenPointToRay(mousePosition), out var hit, 9999, mouseColliderLayerMask))
            {
                _transform.position = hit.point;
                // Grid lookups need a built grid, so until one exists the builder is fetched again
                // each frame and highlighting waits.
                if (_gridBuilder == null || _gridBuilder.grid == null)
                {
                    _gridBuilder = GridManager.GridBuilder;
                    return;
                }

                if (!states.Contains(StateManager.Instance().CurrentState) && Time.timeScale != 0
                                                                           && !ControlsManager.Instance.Get(InputAction.Alternative) && !ControlsManager.IsMouseOverUI())
                {
                    // Cells are read from the hit's x and z truncated to ints, so a hit at (3.7,
                    // 0, 5.2) reads cell (3, 5).
                    Vector2 mousePos = new Vector2(hit.point.x, hit.point.z);
                    // Exact float comparison: small moves inside a cell pass here and are filtered
                    // by the building check below.
                    if (mousePos == _lastPos)
                    {
                        return;
                    }

                    var lastBuilding = _gridBuilder.grid.GetGridObjectBuilding((int)_lastPos.x, (int)_lastPos.y);
                    
                    var currentBuilding = _gridBuilder.grid.GetGridObjectBuilding((int)mousePos.x, (int)mousePos.y);
                    // Moving within one building's footprint or between empty cells changes
                    // nothing, and _lastPos keeps the older point.
                    if(lastBuilding == currentBuilding)
                    {
                        return;
                    }

                    if (lastBuilding != null)
                    {
                        if(lastBuilding.Instance != null)
                        {
                            _lastBaseBuilding = lastBuilding.Instance.GetComponent<BaseBuilding>();
                            if(_lastBaseBuilding != null)
                            {
                                _lastBaseBuilding.ClearSelectionMarker();
                                // Clears the hover flag only when the new cell has no instance;
                                // otherwise the block below sets it again.
                                if(currentBuilding?.Instance == null)
                                    CursorManager.Instance.HoverBuilding = false;
                            }
                        }
                    }

                    if (currentBuilding != null)
                    {
                        if(currentBuilding.Instance != null)
                        {
                            _currentBaseBuilding = currentBuilding.Instance.GetComponent<BaseBuilding>();
                            if(_currentBaseBuilding != null)
                            {
                                _currentBaseBuilding.SetSelectionMarker(true);
                                CursorManager.Instance.HoverBuilding = true;
                            }
                        }
                    }

                    _lastPos = mousePos;
                }
                else
                {
                    // Outside the hover conditions, clears both tracked markers and the cursor
                    // flag.
                    CursorManager.Instance.HoverBuilding = false;
                    if (_lastBaseBuilding != null)
                    {
                        _lastBaseBuilding.ClearSelectionMarker();
                        _lastBaseBuilding = null;
                    }

                    if (_currentBaseBuilding != null)
                    {
                        _currentBaseBuilding.ClearSelectionMarker();
                        _currentBaseBuilding = null;
                    }
                }
            }
        }

        public static Vector3 GetMouseWorldPosition()
        {
            return Instance.GetMouseWorldPosition_Instance();
        }

        /// <summary>
        /// Used when box selecting to obtain x/z of the azimuth origin.
        /// </summary>
        /// <returns>World position of the screen in the center of the screen.</returns>
        public static Vector3 GetCenterScreenWorldPosition()
        {
            return Instance.GetMouseWorldPosition_Instance(false);
        }

        /// <summary>
        /// Casts from the mouse, or from the screen center when fromMouse is false, up to 999
        /// units. A miss returns Vector3.zero.
        /// </summary>
        public virtual Vector3 GetMouseWorldPosition_Instance(bool fromMouse = true)
        {
            Ray ray;
            if (fromMouse)
            {
                ray = _cam.ScreenPointToRay(ControlsManager.Instance.GetMousePosition());
            }
            else
            {
                // Integer division rounds odd screen sizes down to the pixel below center.
                ray = _cam.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2));
            }

            if (Physics.Raycast(ray, out var raycastHit, 999f, mouseColliderLayerMask))
            {
                return raycastHit.point;
            }

            return Vector3.zero;
        }

        public static float getHeight(float x, float z)
        {
            // The half-unit offset samples the cell center, so cell (4, 7) is sampled at (4.5,
            // 7.5).
            return Instance.GetHeight_Instance(x + 0.5f, z + 0.5f);
        }

        private float GetHeight_Instance(float x, float z)
        {
            // Casts straight down from height 999; hits below zero and misses both give 0.
            Ray ray = new Ray(new Vector3(x, 999f, z), Vector3.down);

            if (Physics.Raycast(ray, out var hit, 9999, mouseColliderLayerMask))
            {
                return hit.point.y > 0 ? hit.point.y : 0;
            }

            return 0;
        }

        internal void SetCamera(Camera cam)
        {
            this._cam = cam;
        }
    }
}
