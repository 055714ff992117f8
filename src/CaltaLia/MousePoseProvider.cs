/*
 * Base for mouse-driven pose components: subclasses supply position and forward and read per-frame
 * mouse deltas through GetValueFromAxis. Start clears allowDispatch, so a subclass that sets it
 * must call base.Start first.
 */
using UnityEngine;

namespace CaltaLia
{
    public abstract class MousePoseProvider : MonoBehaviour
    {
        protected GameObject cameraRig;
        protected abstract Vector3 GetPosition();
        protected abstract Vector3 GetForward();

        protected bool allowDispatch = false;
        public bool lockCursor = false;
        public float lookSensitivityX = 10f;
        public float lookSensitivityY = 10f;

        public virtual void Start()
        {
            allowDispatch = false;
            cameraRig = gameObject;
            // Locking the cursor also hides it.
            Cursor.lockState = (lockCursor) ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !lockCursor;
        }

        protected virtual Vector3 GetValueFromAxis()
        {
            float mouseX = Input.GetAxis("Mouse X");
            float mouseY = Input.GetAxis("Mouse Y");

            return new Vector3(mouseX, mouseY, 0);
        }

        public virtual void Update()
        {
            if (allowDispatch) return;
        }
    }
}
