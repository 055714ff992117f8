/*
 * Subscribes to mouse, touch and keyboard events, or to the d-pad alone, depending on
 * GameConfig.INPUT_TYPE. Pointer and key events are wrapped as UnifiedInputInfo and passed to
 * Process. Process takes the delta from the last position, scales and clamps it in Standardize,
 * and adds it to inputContainer, while d-pad events overwrite inputContainer directly.
 * ConsumeFenlanoInput projects the summed offset through the camera onto a tilted plane, flattens
 * it to world XZ and clears it. ConsumeTap reports and clears a tap flag. Drag state lives in
 * allowDrag, targetTouchIndex and prevPosition; a press sets it and a release clears it.
 */
using CaltaLia;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fenlano 
{
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct UnifiedInputInfo
    {
        /// <summary>
        /// The frame is stamped with Time.frameCount when the struct is built, not taken from the
        /// source event.
        /// </summary>
        public UnifiedInputInfo(int index, Vector2 position)
        {
            this.index = index;
            this.position = position;
            this.frame = Time.frameCount;
        }

        public int index { get; private set; }
        public Vector2 position { get; private set; }
        public int frame { get; private set; }

        /// <summary>
        /// Only the index and position are carried over from the mouse info.
        /// </summary>
        public static UnifiedInputInfo fromMouseInfo(MouseButtonInfo mouseButtonInfo)
        {
            UnifiedInputInfo unifiedInputInfo = new UnifiedInputInfo(mouseButtonInfo.index, mouseButtonInfo.position);

            return unifiedInputInfo;
        }

        /// <summary>
        /// Only the index and position are carried over from the touch info.
        /// </summary>
        public static UnifiedInputInfo fromTouchInfo(TouchInfo touchInfo)
        {
            UnifiedInputInfo unifiedInputInfo = new UnifiedInputInfo(touchInfo.index, touchInfo.position);

            return unifiedInputInfo;
        }
    }

    /// <summary>
    /// Collects mouse, touch, keyboard or d-pad motion into one accumulated screen-space offset.
    /// Gameplay takes it each frame with ConsumeFenlanoInput.
    /// </summary>
    public class GameInputProcessor : MonoBehaviour
    {
        private MouseInput mouseInput;
        private TouchInput touchInput;
        private KeyboardInput keyboardInput;
        private DPadInput dPadInput;

        private Camera mainCamera;

        /// <summary>
        /// Set by a tap during an allowed press. It is cleared by a new press or by ConsumeTap.
        /// </summary>
        private bool tapPerformed;

        /// <summary>
        /// Last position seen by Process, and each delta is measured from it. Every press resets it
        /// so a new gesture does not jump from where the previous one ended.
        /// </summary>
        private Vector2 prevPosition;
        private Vector2 currentPosition;
        /// <summary>
        /// Running sum of standardized deltas until ConsumeFenlanoInput reads and zeroes it. D-pad
        /// events replace it instead of adding to it.
        /// </summary>
        private Vector2 inputContainer;

        /// <summary>
        /// True only between a press that began off the UI and its release. Drags, taps and
        /// releases are ignored while it is false.
        /// </summary>
        private bool allowDrag;

        /// <summary>
        /// Index of the one touch being followed, or -1 when none is followed. Other fingers are
        /// ignored until that touch ends.
        /// </summary>
        private int targetTouchIndex;
        /// <summary>
        /// Passed to UtilsOld.GetScreenTouchLimit when the clamp limit is computed. Nothing here
        /// ever changes it.
        /// </summary>
        private float fps = 60f;

        /// <summary>
        /// Holds the last arrow-key offset and keeps it between key events.
        /// </summary>
        private Vector2 keyboardEmulatedMousePosition = Vector2.zero;

        void Awake()
        {
            this.Init();
            // Stops Unity from turning touches into simulated mouse events, so touches arrive only
            // through the touch handlers.
            Input.simulateMouseWithTouches = false;
        }

        void OnEnable()
        {
            // Subscriptions follow the component's enabled state, so a disabled processor receives
            // no input events.
            this.EnableInputs();
        }

        void OnDisable()
        {
            this.DisableInputs();
        }

        #region EventHandlers

        private void OnMouseButtonDown(MouseButtonInfo mouseButtonInfo)
        {
            // Only the primary button (index 0) starts a drag, and only when the pointer is not
            // over UI.
            if (IsMouseOverUI() || mouseButtonInfo.index != 0) return;

            this.allowDrag = true;

            this.tapPerformed = false;
            // Resetting both positions makes the first drag delta start at the press point.
            this.prevPosition = this.currentPosition = mouseButtonInfo.position;
        }

        private void OnMouseButtonDrag(MouseButtonInfo mouseButtonInfo)
        {
            if (!this.allowDrag || mouseButtonInfo.index != 0) return;


            this.Process(UnifiedInputInfo.fromMouseInfo(mouseButtonInfo));
        }

        private void OnMouseButtonUp(MouseButtonInfo mouseButtonInfo)
        {
            if (mouseButtonInfo.index != 0) return;

            if (this.allowDrag)
            {
                // The release position is processed once more, so movement between the last drag
                // event and the release still counts.
                this.Process(UnifiedInputInfo.fromMouseInfo(mouseButtonInfo));
            }

            this.allowDrag = false;
        }

        private void OnMouseButtonTap(MouseButtonInfo mouseButtonInfo)
        {
            // A tap counts only while a press that began off the UI is still allowed to drag.
            if (!this.allowDrag || mouseButtonInfo.index != 0) return;

            this.tapPerformed = true;
        }

        private void OnTouchBegin(TouchInfo touchInfo)
        {
            if (this.IsTouchOverUI(touchInfo.index)) return;


            // Only the first touch starts tracking. A second finger put down while one is followed
            // is ignored.
            if (this.targetTouchIndex == -1)
            {
                this.allowDrag = true;

                this.tapPerformed = false;
                this.prevPosition = this.currentPosition = touchInfo.position;
                this.targetTouchIndex = touchInfo.index;
            }
        }

        private void OnTouchDrag(TouchInfo touchInfo)
        {
            if (!this.allowDrag) return;
            if (touchInfo.index != this.targetTouchIndex) return;

            this.Process(UnifiedInputInfo.fromTouchInfo(touchInfo));
        }

        private void OnTouchEnd(TouchInfo touchInfo)
        {
            // The end of any touch other than the followed one changes nothing.
            if (touchInfo.index != this.targetTouchIndex) return;

            if (this.allowDrag)
            {
                this.Process(UnifiedInputInfo.fromTouchInfo(touchInfo));
            }

            // Clearing the index lets the next touch begin a new drag.
            this.targetTouchIndex = -1;
            this.allowDrag = false;
        }

        private void OnTouchTap(TouchInfo touchInfo)
        {
            // Unlike the mouse tap, this checks no touch index, so any tap counts while a drag is
            // allowed.
            if (!this.allowDrag) return;

            this.tapPerformed = true;
        }

        private void OnKeyStay(KeyCode keyCode)
        {
            float fenlanoDirectionalMultiplier = 10f;
            float throttleMultiplier = 30f;

            // Zeroing prevPosition makes Process's delta equal the emulated position, so each key
            // event adds a fixed offset. For example, the right arrow gives (30, 0) before
            // Standardize scales and clamps it.
            prevPosition = currentPosition = Vector2.zero;

            // Each event carries one key code, so only one of these branches applies. Vertical
            // keys use 10 and horizontal keys use 30.
            if (keyCode == KeyCode.UpArrow)
            {
                this.keyboardEmulatedMousePosition = Vector2.up * fenlanoDirectionalMultiplier;
            }

            if (keyCode == KeyCode.DownArrow)
            {
                this.keyboardEmulatedMousePosition = Vector2.down * fenlanoDirectionalMultiplier;
            }

            if (keyCode == KeyCode.LeftArrow)
            {
                keyboardEmulatedMousePosition = -Vector2.right * throttleMultiplier;
            }

            if (keyCode == KeyCode.RightArrow)
            {
                keyboardEmulatedMousePosition = Vector2.right * throttleMultiplier;
            }

            // Index 0 mimics the primary mouse button.
            this.Process(new UnifiedInputInfo(0, this.keyboardEmulatedMousePosition));

        }

        private void OnDPad(Vector2 dPadInput)
        {
            // The d-pad sets the container outright instead of adding to it, so only the latest
            // d-pad vector is consumed.
            this.inputContainer = dPadInput;
        }

        #endregion EventHandlers

        /// <summary>
        /// Clears the tap flag and discards the pending input by consuming it, with subscriptions
        /// removed and then added again around those steps. The keyboard's tracked keys are reset
        /// and re-added along the way, while allowDrag and targetTouchIndex keep their values.
        /// </summary>
        public void ResetInputs()
        {
            DisableInputs();
            this.ConsumeTap();
            this.ConsumeFenlanoInput();
            EnableInputs();
        }

        private void EnableInputs()
        {
            // A value of 1 selects mouse, touch and keyboard input. Any other value uses only the
            // d-pad.
            if (GameConfig.INPUT_TYPE == 1)
            {
                mouseInput = GeneralInput.mouseInput;
                // Any source GeneralInput returns as null is skipped.
                if (mouseInput != null)
                {
                    mouseInput.OnMouseButtonDown += OnMouseButtonDown;
                    mouseInput.OnMouseButtonDrag += OnMouseButtonDrag;
                    mouseInput.OnMouseButtonTap += OnMouseButtonTap;
                    mouseInput.OnMouseButtonUp += OnMouseButtonUp;
                }

                touchInput = GeneralInput.touchInput;
                if (touchInput != null)
                {
                    touchInput.OnTouchBegin += OnTouchBegin;
                    touchInput.OnTouchDrag += OnTouchDrag;
                    touchInput.OnTouchTap += OnTouchTap;
                    touchInput.OnTouchEnd += OnTouchEnd;
                }

                keyboardInput = GeneralInput.keyboardInput;
                if (keyboardInput != null)
                {
                    keyboardInput.AddTrackedKey(KeyCode.LeftArrow);
                    keyboardInput.AddTrackedKey(KeyCode.RightArrow);
                    keyboardInput.AddTrackedKey(KeyCode.UpArrow);
                    keyboardInput.AddTrackedKey(KeyCode.DownArrow);

                    keyboardInput.OnKeyStay += OnKeyStay;
                }
            }
            else
            {
                dPadInput = GeneralInput.dPadInput;
                if (dPadInput != null)
                {
                    dPadInput.OnDPad += OnDPad;
                }
            }
        }

        /// <summary>
        /// Unsubscribes from whichever source fields are set. A field is only assigned by
        /// EnableInputs, and each one keeps its reference afterwards.
        /// </summary>
        private void DisableInputs()
        {
            if (mouseInput != null)
            {
                mouseInput.OnMouseButtonDown -= OnMouseButtonDown;
                mouseInput.OnMouseButtonDrag -= OnMouseButtonDrag;
                mouseInput.OnMouseButtonUp -= OnMouseButtonUp;
                mouseInput.OnMouseButtonTap -= OnMouseButtonTap;
            }

            if (touchInput != null)
            {
                touchInput.OnTouchBegin -= OnTouchBegin;
                touchInput.OnTouchDrag -= OnTouchDrag;
                touchInput.OnTouchEnd -= OnTouchEnd;
                touchInput.OnTouchTap -= OnTouchTap;
            }

            if (keyboardInput != null)
            {
                keyboardInput.OnKeyStay -= OnKeyStay;
                // Tracked arrow keys are cleared here and added again by EnableInputs.
                keyboardInput.ResetTrackedKeys();
            }

            if (dPadInput != null)
            {
                dPadInput.OnDPad -= this.OnDPad;
            }
        }

        private void Init()
        {
            // A value of -1 means no touch is being followed.
            this.targetTouchIndex = -1;
            this.allowDrag = false;
            this.tapPerformed = false;

            // Caches the CameraOperator's camera once. ScreenToWorld projects through it, so it
            // must be set before any input is consumed.
            this.mainCamera = Singleton<CameraOperator>.Instance.theCamera;
        }

        #region Consumers

        /// <summary>
        /// Returns true at most once per recorded tap, because it clears the flag as it reads it.
        /// </summary>
        public bool ConsumeTap()
        {
            if (this.tapPerformed)
            {
                this.tapPerformed = false;
                return true;
            }

            return false;
        }

        private void Process(UnifiedInputInfo payload)
        {
            this.currentPosition = payload.position;

            // This is the delta since the previous event. prevPosition then moves forward, so
            // successive deltas add up to the total movement.
            Vector2 inputDelta = this.currentPosition - this.prevPosition;
            this.prevPosition = this.currentPosition;

            #region NORMALIZE THE INPUT WITH ANTI LAG CODE
            inputDelta = this.Standardize(inputDelta);
            #endregion

            this.AppendInput(inputDelta);
        }

        private void AppendInput(Vector2 newInput)
        {
            this.inputContainer += newInput;
        }

        /// <summary>
        /// Reads the pending sum without clearing it.
        /// </summary>
        public Vector2 GetCurrentInput()
        {
            return this.inputContainer;
        }

        public Vector3 ConsumeFenlanoInput()
        {
            Vector3 consumedMovement = Vector3.zero;

            // With nothing accumulated, this returns zero and skips the camera projection.
            if (this.inputContainer != Vector2.zero) // if not null
            {
                consumedMovement = this.ScreenToWorld(this.inputContainer);
                this.inputContainer = Vector2.zero;
            }

            return consumedMovement;
        }

        #endregion Consumers
       

        #region Utils

        /// <summary>
        /// Scales the delta by UtilsOld.GetScreenTouchMultiplier, clamps its length to
        /// UtilsOld.GetScreenTouchLimit for the stored fps, and then multiplies by 1.5. The
        /// result's length is therefore at most 1.5 times the limit. For example, with a limit of
        /// 20, a scaled delta of length 50 ends at length 30.
        /// </summary>
        private Vector2 Standardize(Vector2 input)
        {
            //normalize the input vector with anti lag system
            float factor = UtilsOld.GetScreenTouchLimit(true, this.fps);
            input *= UtilsOld.GetScreenTouchMultiplier();

            float increaser = 1.5f;
            input = (Vector3.ClampMagnitude(input, factor) * increaser); // clamp to screensize limit

            return input;
        }

        /// <summary>
        /// Keeps only the horizontal direction of the projection and gives it the screen offset's
        /// length, so world movement follows pixel distance, not plane distance. For example, a
        /// screen offset of (30, 40) gives a flat world vector of length 50. If the projection has
        /// no horizontal part, Normalize leaves zero and the result is zero.
        /// </summary>
        private Vector3 ScreenToWorld(Vector2 offset)
        {
            Vector3 wOffset = this.GetDirectionForTouchOffset(offset);
            wOffset.y = 0;
            wOffset.Normalize();
            wOffset *= offset.magnitude;
            return wOffset;
        }

        /// <summary>
        /// Gets the direction for a screen space touch offset.
        /// </summary>
        /// <param name="touchOffset">A screen space touch offset.</param>
        /// <returns>A world space direction vector.</returns>
        private Vector3 GetDirectionForTouchOffset(Vector3 touchOffset)
        {
            // Anchor point at the far clip distance straight ahead of the camera. The plane passes
            // through it, and results are measured from it.
            Vector3 hitPoint = mainCamera.transform.TransformPoint(Vector3.forward * mainCamera.farClipPlane);

            Vector3 normal = mainCamera.transform.TransformDirection(Quaternion.Euler(-20, 0, 0) * Vector3.up); // extra elevation to account surface curvature
            Plane trackPlane = new Plane(normal, hitPoint); // XZ
            // The offset is applied around the screen centre, so a zero offset casts through the
            // anchor and gives a zero result.
            Vector3 touchPoint = new Vector3(Screen.width / 2 + touchOffset.x, Screen.height / 2 + touchOffset.y, 0);

            float distance; // trace length

            Ray ray = mainCamera.ScreenPointToRay(touchPoint);
            // The return value is ignored. Plane.Raycast sets distance negative when the plane
            // lies behind the ray origin, and to zero when the ray is parallel to it.
            trackPlane.Raycast(ray, out distance);

            Vector3 hit = ray.GetPoint(distance);
            Vector3 result = hit - hitPoint; // XZ plane
            // A negative distance means the hit lies behind the ray origin, so the difference
            // vector is flipped.
            if (distance < 0) result *= -1f; // invert
            return result; // WORLD SPACE
        }

        private bool IsTouchOverUI(int pointerId)
        {
            // A missing EventSystem counts as not over UI.
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(pointerId))
                return true;

            return false;
        }

        private bool IsMouseOverUI()
        {
            // A missing EventSystem counts as not over UI.
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
                return true;

            return false;
        }


        #endregion Utils
    }

}
