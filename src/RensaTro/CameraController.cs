/*
 * Drives a rig made of a parent transform and a child camera. Each frame, unless a console, text
 * field or pause menu has focus, it either pins the rig to a followed target or runs mouse
 * rotation, screen-center tracking and edge, drag and keyboard movement, and then applies zoom to
 * the camera's field of view. Movement is clamped against centerVector, the ground point under the
 * screen center, which LimitPosition refreshes on each unlocked frame. SetTarget and ResetTarget
 * save and restore the local poses and the zoom. The coroutines move or spin the rig over time,
 * and OnSave and OnLoad round-trip the zoom, angles and positions.
 */
using System.Collections;
using UnityEngine;

namespace RensaTro
{
    public class CameraController : MonoBehaviour, SaveSystem.ISaveSystemEntity
    {
        /// <summary>
        /// Turns the zoom input into a field-of-view change, so an input of 0.1 at the default 20
        /// lowers the field of view by 2.
        /// </summary>
        [SerializeField] private float zoomSpeed = 20f;
        /// <summary>
        /// minCamSize and maxCamSize bound cam.fieldOfView. HeightCalculation clamps to them and
        /// stops early once the value sits exactly on the bound in the zoom direction.
        /// </summary>
        [SerializeField] public float minCamSize = 3;
        [SerializeField] public float maxCamSize = 10;
        /// <summary>
        /// Holds the field of view captured by SetZoom so that ResetZoom can restore it; the first
        /// SetZoom overwrites the serialized default.
        /// </summary>
        [SerializeField] public float lastCamSize = 20;
        /// <summary>
        /// Range for the camera's world X euler angle during free rotation. A tilt step that would
        /// leave this range is skipped whole.
        /// </summary>
        [SerializeField] public float minXAngle = 30;
        [SerializeField] public float maxXAngle = 90;
        /// <summary>
        /// Step in degrees for snapped yaw; cameraSnappingDeadSpot is how many pixels the mouse
        /// must travel sideways before one snap step fires.
        /// </summary>
        [SerializeField] public float cameraSnapping = 15;
        [SerializeField] public float cameraSnappingDeadSpot = 1.5f;
        public float keyboardMovementSpeed = 10f;
        public float screenEdgeMovementSpeed = 7f;
        public float followingSpeed = 10f;
        public bool limitMap = true;
        /// <summary>
        /// Upper bound for centerVector x and z in ClampDesiredInput. When a World exists, Start
        /// replaces it with chunkSize times mapSizeInChunks.
        /// </summary>
        public float mapSize = 192f;
        public bool useScreenEdgeInput = true;
        /// <summary>
        /// Width in pixels of the strip along each screen edge that triggers edge scrolling.
        /// </summary>
        public float screenEdgeBorder = 25f;

        [Header("Main Camera")] [SerializeField]
        public Camera cam;
        [SerializeField] private LayerMask floorLayerMask;

        /// <summary>
        /// _mTransform is the rig parent that moves and yaws; _camTransform is the camera, which
        /// tilts around _rotationPoint.
        /// </summary>
        private Transform _mTransform;
        private Transform _camTransform;

        public Transform targetFollow;
        private Vector3 _initialTargetPos;
        private Vector3 _initialCameraPos;

        /// <summary>
        /// Local poses saved by SetTarget and put back by ResetTarget.
        /// </summary>
        private Vector3 _prevMLocalPosition;
        private Vector3 _prevMLocalEulerAngles;
        private Vector3 _prevCamLocalPosition;
        private Vector3 _prevCamLocalEulerAngles;

        private bool _isDragging;
        /// <summary>
        /// Ground point hit by a ray through the viewport center. Rotation pivots on its x/z, and
        /// movement clamping tests it against 0..mapSize.
        /// </summary>
        public Vector3 centerVector;
        /// <summary>
        /// _changed and _lastValue latch the first floor point hit during a zoom.
        /// </summary>
        private bool _changed;
        private Vector3 _lastValue;
        /// <summary>
        /// World ground point that was under the mouse when the drag began; later frames move the
        /// rig by the offset from it.
        /// </summary>
        private Vector3 _startDrag;

        /// <summary>
        /// True when Alternative was already held on the previous frame, which means _lastInput
        /// holds a valid mouse position for the delta.
        /// </summary>
        private bool _rotating;
        private Vector3 _lastInput;
        private Vector3 _rotationPoint;
        /// <summary>
        /// Mouse position where the current snap gesture started. It is reset after each snap step
        /// and on the first held frame.
        /// </summary>
        private Vector2 _startRotationInput;

        [Header("Minimap Camera")]
        [SerializeField] public Transform minimap_Transform;

        public bool FollowingTarget => targetFollow != null;

        private Vector2 KeyboardInput => ControlsManager.Instance.GetPlayerAxis();
        private Vector2 MouseInput => ControlsManager.Instance.GetMousePosition();

        /// <summary>
        /// Locked suppresses rotation, position limiting and movement in CameraUpdate, but zoom
        /// still runs.
        /// </summary>
        public bool Locked { get; set; }
        /// <summary>
        /// HasMoved is set true by keyboard movement and HasRotated by free rotation.
        /// </summary>
        public bool HasMoved { get; set; }
        public bool HasRotated { get; set; }

        void Start()
        {
            _mTransform = transform;
            _camTransform = cam.transform;
            if(World.Instance != null)
            {
                // For example, a chunkSize of 32 and 8 chunks give a mapSize of 256.
                mapSize = World.Instance.chunkSize * World.Instance.mapSizeInChunks;
            }
        }

        void Update()
        {
            // In these three states camera input is frozen; every other state runs CameraUpdate.
            switch(StateManager.Instance().CurrentState)
            {
                case Enums.GameState.CHEAT_CONSOLE:
                case Enums.GameState.TYPING:
                case Enums.GameState.PAUSE_MENU:
                    break;
                default:
                    CameraUpdate();
                    break;
            }
            
        }

        /// <summary>
        /// In follow mode, zoom is focused on the target's screen position. Otherwise order
        /// matters: Rotation pivots on the previous frame's centerVector, LimitPosition refreshes
        /// it, then Move clamps against the fresh value, and zoom focuses on the mouse.
        /// </summary>
        public void CameraUpdate()
        {
            if(FollowingTarget)
            {
                HeightCalculation(cam.WorldToScreenPoint(targetFollow.position), -1);
                FollowTarget();
            }
            else
            {
                if(!Locked)
                {
                    Rotation();
                    LimitPosition();
                    Move();
                }

                HeightCalculation(MouseInput);
            }
        }

        /// <summary>
        /// Places the rig at a fixed offset from the target and keeps the orientation that
        /// SetTarget set.
        /// </summary>
        private void FollowTarget()
        {
            // No rotation for now
            Vector3 cameraOffset = new Vector3(0f, 0f, -37.25f);
            _mTransform.position = targetFollow.position + cameraOffset;
        }

        /// <summary>
        /// Rotates only while Alternative is held, using the mouse delta since the last frame; the
        /// first held frame only records positions. A movement key pressed this frame snaps to a
        /// cardinal yaw, MultiSelect with InteractSecondary yaws in cameraSnapping steps, and
        /// InteractSecondary alone yaws and tilts freely.
        /// </summary>
        private void Rotation()
        {
            if (ControlsManager.Instance.Get(InputAction.Alternative))
            {
                var mPos = ControlsManager.Instance.GetMousePosition();
                if (_rotating)
                {
                    // The delta is the previous position minus the current one, so moving the
                    // mouse right gives a negative dir.x and therefore a positive yaw.
                    var dir = _lastInput - new Vector3(mPos.x, mPos.y, 0);

                    var currentCamRotation = _camTransform.eulerAngles;
                    var currentMRotation = _mTransform.eulerAngles;

                    float xRotContraint = currentCamRotation.x;
                    float yRotContraint = currentMRotation.y;
                    // Uses unscaled time so rotation still works when timeScale is zero; for
                    // example, a 10 pixel move over 0.016 s gives 3.2 degrees.
                    float xRot = dir.y * Time.unscaledDeltaTime * 20;
                    float yRot = -dir.x * Time.unscaledDeltaTime * 20;

                    if (ControlsManager.Instance.Get(InputAction.Alternative) && KeyboardInput != Vector2.zero && ControlsManager.Instance.Get(InputAction.Move, InputActionType.ButtonDown))
                    {
                        Vector2 vector2 = KeyboardInput;
                        if (vector2.x != 0)
                        {
                            // Subtracts the current yaw to land on an absolute heading: left gives
                            // 90, right 270, down 0 and up 180. With the rig at 30 and left
                            // pressed, the turn is 60.
                            yRot = ((vector2.x < 0 ? 90 : 270) - yRotContraint);
                        }
                        else
                        {
                            yRot = ((vector2.y < 0 ? 0 : 180) - yRotContraint);
                        }

                        _mTransform.RotateAround(_rotationPoint, Vector3.up, yRot);
                        
                    }
                    else if (ControlsManager.Instance.Get(InputAction.Alternative) && ControlsManager.Instance.Get(InputAction.MultiSelect) && ControlsManager.Instance.Get(InputAction.InteractSecondary))
                    {
                        if (Mathf.Abs(_startRotationInput.x - mPos.x) > cameraSnappingDeadSpot)
                        {
                            // Subtracting the integer yaw modulo the step realigns onto the step
                            // grid. At yaw 47 with a step of 15, a rightward move gives 15 - 2 =
                            // 13 and lands on 60; a leftward move gives -17 and lands on 30.
                            yRot = (_startRotationInput.x - mPos.x) > 0 ? -cameraSnapping : cameraSnapping;
                            yRot -= (int) (yRotContraint) % cameraSnapping;
                            _mTransform.RotateAround(_rotationPoint, Vector3.up, yRot);
                            _startRotationInput = mPos;
                        }
                    }
                    else if (ControlsManager.Instance.Get(InputAction.Alternative) && ControlsManager.Instance.Get(InputAction.InteractSecondary))
                    {
                        _mTransform.RotateAround(_rotationPoint, Vector3.up, yRot);
                       
                        // The tilt is applied only if the resulting pitch stays within
                        // minXAngle..maxXAngle; a step that would cross a bound is dropped rather
                        // than clamped.
                        if (xRotContraint + xRot <= maxXAngle && xRotContraint + xRot >= minXAngle)
                        {
                            // Tilts around the rig's right axis through the ground pivot, so the
                            // camera moves on an arc while still aiming at the same center.
                            _camTransform.RotateAround(_rotationPoint, _mTransform.right, xRot);
                        }
                        TutorialManager.Instance.CheckCameraProgress();
                        HasRotated = true;
                    }
                }
                else
                {
                    _startRotationInput = mPos;
                } 

                // The pivot is the screen-center ground point flattened to y = 0, refreshed every
                // frame whether or not the rig is rotating.
                _rotationPoint = new Vector3(centerVector.x, 0, centerVector.z);
                _lastInput = mPos;
                _rotating = true;
                var eulerAngles = _mTransform.eulerAngles;
                // Mirrors the negated rig yaw onto the minimap, which keeps looking straight down.
                minimap_Transform.localEulerAngles = new(90, -eulerAngles.y, eulerAngles.z);
            }
            else
            {
                _rotationPoint = new Vector3(centerVector.x, 0, centerVector.z);
                _lastInput = MouseInput;
                _rotating = false;
            }
        }

        /// <summary>
        /// Spins the rig around the last pivot at moveSpeed degrees per second for duration seconds
        /// of scaled time. overrideZoom applies during the spin, and the saved field of view is
        /// restored at the end. It does not set Locked.
        /// </summary>
        public IEnumerator RotateOverTime(float moveSpeed, float duration, float overrideZoom)
        {
            SetZoom(overrideZoom);
            float t = 0f;
            while(t < duration)
            {
                t += Time.deltaTime;
                _mTransform.RotateAround(_rotationPoint, Vector3.up, Time.deltaTime * moveSpeed);
                yield return null;
            }
            ResetZoom();
        }

        /// <summary>
        /// Applies three movement sources in one frame: screen-edge scrolling, ground dragging with
        /// DragCamera, and keyboard axes. Each is clamped by ClampDesiredInput before it is
        /// translated.
        /// </summary>
        private void Move()
        {
            if (useScreenEdgeInput && !ControlsManager.IsMouseOverUI())
            {
                Vector3 desiredMove = new Vector3();

                Rect leftRect = new Rect(0, 0, screenEdgeBorder, Screen.height);
                Rect rightRect =
                    new Rect(Screen.width - screenEdgeBorder, 0, screenEdgeBorder, Screen.height);
                Rect upRect =
                    new Rect(0, Screen.height - screenEdgeBorder, Screen.width, screenEdgeBorder);
                Rect downRect = new Rect(0, 0, Screen.width, screenEdgeBorder);

                // Each axis is picked separately, so a corner gives a diagonal; left is checked
                // before right and up before down.
                desiredMove.x = leftRect.Contains(MouseInput) ? -1 : rightRect.Contains(MouseInput) ? 1 : 0;
                desiredMove.z = upRect.Contains(MouseInput) ? 1 : downRect.Contains(MouseInput) ? -1 : 0;

                // Rotates the screen direction by the rig's yaw, so the top of the screen maps to
                // the rig's forward on the ground.
                desiredMove = Quaternion.Euler(new Vector3(0f, transform.eulerAngles.y, 0f)) * desiredMove;

                desiredMove *= screenEdgeMovementSpeed;
                desiredMove *= Time.unscaledDeltaTime;
                desiredMove = ClampDesiredInput(desiredMove);

                if (desiredMove != Vector3.zero)
                {
                    global::UI.RadialMenu.RadialMenu.Instance?.Close();
                }

                // The clamp works in world axes, where centerVector lives, so the move is
                // converted back to local axes for Translate in Space.Self.
                desiredMove = _mTransform.InverseTransformDirection(desiredMove);

                _mTransform.Translate(desiredMove, Space.Self);
            }

            if (ControlsManager.Instance.Get(InputAction.DragCamera) && !ControlsManager.IsMouseOverUI())
            {
                // Intersects the mouse ray with the y = 0 plane rather than the floor colliders.
                var groundPlane = new Plane(Vector3.up, Vector3.zero);
                var mousePos = ControlsManager.Instance.GetMousePosition();
                var cameraRay = cam.ScreenPointToRay(mousePos);

                if (groundPlane.Raycast(cameraRay, out var rayDistance))
                {
                    CursorManager.Instance.DraggingCamera = true;
                    if (!_isDragging)
                    {
                        _startDrag = cameraRay.GetPoint(rayDistance);
                        _isDragging = true;
                    }
                    else
                    {
                        // Moves by the offset between the grabbed point and the point now under
                        // the mouse, which keeps the grabbed ground under the cursor as the rig
                        // follows.
                        var desiredMove = _startDrag - cameraRay.GetPoint(rayDistance);
                        desiredMove = ClampDesiredInput(desiredMove);
                        if (desiredMove != Vector3.zero)
                        {
                            global::UI.RadialMenu.RadialMenu.Instance.Close();
                        }

                        desiredMove = _mTransform.InverseTransformDirection(desiredMove);
                        // Drops the vertical part so a drag never changes the rig's height.
                        desiredMove.y = 0;
                        _mTransform.Translate(desiredMove, Space.Self);
                    }
                }
            }
            else
            {
                CursorManager.Instance.DraggingCamera = false;
                _isDragging = false;
            }

            // While Alternative is held, keyboard axes are left to Rotation for cardinal snaps.
            if (ControlsManager.Instance.Get(InputAction.Alternative))
            {
                return;
            }

            Vector3 desiredMoveAlt = new Vector3(KeyboardInput.x, 0, KeyboardInput.y);
            desiredMoveAlt *= keyboardMovementSpeed;
            desiredMoveAlt *= Time.unscaledDeltaTime;
            desiredMoveAlt = Quaternion.Euler(new Vector3(0f, transform.eulerAngles.y, 0f)) * desiredMoveAlt;
            desiredMoveAlt = ClampDesiredInput(desiredMoveAlt);
            if (desiredMoveAlt != Vector3.zero)
            {
                global::UI.RadialMenu.RadialMenu.Instance?.Close();
                TutorialManager.Instance.CheckCameraProgress();
                HasMoved = true;
            }

            desiredMoveAlt = _mTransform.InverseTransformDirection(desiredMoveAlt);
            _mTransform.Translate(desiredMoveAlt, Space.Self);
        }

        /// <summary>
        /// Zeroes any axis that would push the screen center further past 0 or mapSize, while still
        /// allowing movement back inside. For example, with centerVector.x = -1, an input x of -0.2
        /// becomes 0 but 0.2 passes.
        /// </summary>
        private Vector3 ClampDesiredInput(Vector3 desiredInput)
        {
            if (desiredInput == Vector3.zero)
            {
                return desiredInput;
            }

            if (centerVector.x <= 0 && desiredInput.x < 0 || centerVector.x >= mapSize && desiredInput.x > 0)
            {
                desiredInput.x = 0;
            }

            if (centerVector.z <= 0 && desiredInput.z < 0 || centerVector.z >= mapSize && desiredInput.z > 0)
            {
                desiredInput.z = 0;
            }

            return desiredInput;
        }

        /// <summary>
        /// Changes the field of view by the zoom input, or sets it to newZoom when a value other
        /// than -1 is passed. Because it returns early when there is no input, newZoom takes effect
        /// only on a frame with zoom input, and zoom over UI counts as no input.
        /// </summary>
        private void HeightCalculation(Vector3 focusOn, float newZoom = -1)
        {
            float zoomValue = !ControlsManager.IsMouseOverUI() ?  ControlsManager.Instance.GetZoom() * zoomSpeed : 0;

            float currentSize = cam.fieldOfView;

            // Exact equality is enough here because the clamp below pins the value onto a bound.
            if (zoomValue == 0 || (zoomValue < 0 && currentSize == maxCamSize) || (zoomValue > 0 && currentSize == minCamSize))
            {
                return;
            }

            float newSize = newZoom == -1 ? cam.fieldOfView - zoomValue : newZoom;

            var ray = cam.ScreenPointToRay(focusOn);

            // Only a change above 0.1 whose ray hits the floor counts as a zoom; it closes the
            // radial menu and keeps the first floor point hit.
            if (Mathf.Abs(newSize - cam.fieldOfView) > .1f && Physics.Raycast(ray, out var hitInfo, Mathf.Infinity, floorLayerMask))
            {
                if (!_changed)
                {
                    _lastValue = hitInfo.point;
                }

                _changed = true;
                global::UI.RadialMenu.RadialMenu.Instance.Close();
            }

            cam.fieldOfView = Mathf.Clamp(newSize, minCamSize, maxCamSize);
        }

        /// <summary>
        /// With limitMap on, refreshes centerVector from the viewport-center ray; if that ray
        /// misses the floor, the previous center is kept.
        /// </summary>
        private void LimitPosition()
        {
            if(limitMap)
            {
                Ray ray = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));

                int targetLayerMask = floorLayerMask;

                float posX = _mTransform.position.x;
                float posZ = _mTransform.position.z;

                _mTransform.position = new Vector3(posX, _mTransform.position.y, posZ);
                
                if(Physics.Raycast(ray, out var hit, Mathf.Infinity, targetLayerMask))
                {
                    centerVector = hit.point;
                }
            }
        }

        /// <summary>
        /// Saves the free-camera poses and zoom, then applies a fixed follow pose and snaps to the
        /// target. The follow pose is zero yaw, the camera 80 units up and pitched 65 degrees, and
        /// a field of view of 2. Calling it again while following overwrites the saved values with
        /// the follow pose.
        /// </summary>
        public void SetTarget(Transform target)
        {
            SetZoom(2.0f);
            _prevMLocalPosition = _mTransform.localPosition;
            _prevMLocalEulerAngles = _mTransform.localEulerAngles;
            _prevCamLocalPosition = _camTransform.localPosition;
            _prevCamLocalEulerAngles = _camTransform.localEulerAngles;
            _initialCameraPos = new Vector3(_mTransform.position.x, _mTransform.position.y, _mTransform.position.z);
            _initialTargetPos = new Vector3(target.position.x, target.position.y, target.position.z);
            _mTransform.localEulerAngles = new Vector3(0, 0, 0);
            _camTransform.localPosition = new Vector3(0, 80, 0);
            _camTransform.localEulerAngles = new Vector3(65, 0, 0);
            targetFollow = target;
            FollowTarget();
        }

        /// <summary>
        /// Restores what SetTarget saved, in local space, and leaves follow mode.
        /// </summary>
        public void ResetTarget()
        {
            targetFollow = null;
            _mTransform.localPosition = _prevMLocalPosition;
            _mTransform.localEulerAngles = _prevMLocalEulerAngles;
            _camTransform.localPosition = _prevCamLocalPosition;
            _camTransform.localEulerAngles = _prevCamLocalEulerAngles;
            ResetZoom();
        }

        /// <summary>
        /// Only one level is remembered, so a second SetZoom before ResetZoom replaces the first
        /// saved value.
        /// </summary>
        private void SetZoom(float zoom)
        {
            lastCamSize = cam.fieldOfView;
            cam.fieldOfView = zoom;
        }

        private void ResetZoom()
        {
            cam.fieldOfView = lastCamSize;
        }

        /// <summary>
        /// Shifts the rig by the ground offset from the current centerVector to the target, so the
        /// target ends up at screen center; centerVector itself is not updated here.
        /// </summary>
        public void MoveToWorldPosition(Vector3 newWorldPosition)
        {
            var moveAmount = _mTransform.InverseTransformDirection(newWorldPosition - centerVector);
            moveAmount.y = 0;
            _mTransform.Translate(moveAmount);
        }

        /// <summary>
        /// Leaves follow mode, locks input and steps the screen center linearly toward
        /// newWorldPosition over seconds of scaled time. LimitPosition does not run while Locked,
        /// so centerVector is advanced by hand on each step. It ends with an exact move and a fresh
        /// center ray before unlocking.
        /// </summary>
        public IEnumerator MoveToWorldPositionOverTime(Vector3 newWorldPosition, float seconds)
        {
            if (FollowingTarget)
            {
                ResetTarget();
            }
            Locked = true;
            var elapsedTime = 0f;
            var startingPos = centerVector;
            while (elapsedTime < seconds)
            {
                // Each step moves by the lerped point minus the tracked center; halfway from
                // (0,0,0) to (10,0,10), the rig has moved 5 on x and on z in total.
                var nextStep = Vector3.Lerp(startingPos, newWorldPosition, elapsedTime / seconds);
                MoveToWorldPosition(nextStep);
                var moveAmt = nextStep - centerVector;
                moveAmt.y = 0;
                centerVector += moveAmt;
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            MoveToWorldPosition(newWorldPosition);
            LimitPosition();
            Locked = false;
        }

        /// <summary>
        /// Stores the field of view, rig yaw, camera pitch, the rig's world x/z and the camera's
        /// local position.
        /// </summary>
        public object OnSave()
        {
            return new CameraSaveData(cam.fieldOfView, _mTransform.localEulerAngles.y, _camTransform.localEulerAngles.x,
                _mTransform.position.x, _mTransform.position.z, _camTransform.localPosition.x, _camTransform.localPosition.y, _camTransform.localPosition.z);
        }

        public void OnLoad(SaveSystem.SaveData saveData)
        {
            // Runs one Update before the saved values overwrite the pose. The saved world x/z are
            // then written into localPosition, with y taken from the current world height.
            Update();
            cam.fieldOfView = saveData.cameraSaveData.Zoom;
            _mTransform.localEulerAngles = new Vector3(0,saveData.cameraSaveData.ParentRotation,0);
            _camTransform.localEulerAngles = new Vector3(saveData.cameraSaveData.CamRotation, 0, 0);
            _mTransform.localPosition = new Vector3(saveData.cameraSaveData.ParentPositionX, _mTransform.position.y, saveData.cameraSaveData.ParentPositionZ);
            _camTransform.localPosition = new Vector3(saveData.cameraSaveData.CamPositionX, saveData.cameraSaveData.CamPositionY, saveData.cameraSaveData.CamPositionZ);
            var eulerAngles = _mTransform.eulerAngles;
            // Re-syncs the minimap with the loaded yaw.
            minimap_Transform.localEulerAngles = new(90, -eulerAngles.y, eulerAngles.z);
        }
    }
}
