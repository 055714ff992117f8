/*
 * Orbits a hidden helper transform around a target using mouse deltas and reports the helper's
 * position, with a forward vector aimed at the target, as an OrientedPoint. Start creates the
 * helper and SetTarget places it behind the target. GetPose calls GetPosition before GetForward,
 * so the facing is computed from the position that was just rotated. The helper must exist before
 * GetPosition or GetForward run, because both use it without a check.
 */
using UnityEngine;

namespace CaltaLia
{
    public class MouseOrbitPoseProvider : MousePoseProvider, ICameraPoseProvider
    {
        public Transform target;
        public float distance = 5.0f;

        protected float xAngle = 0.0f;
        protected float yAngle = 0.0f;

        private Transform internalTransform;


        public override void Start()
        {
            base.Start();
            GameObject goo = new GameObject();//internal transform
            goo.name = "TransformRuntimeCreatedObject";
            internalTransform = goo.transform;
            SetTarget(target);
        }

        public void Reset()
        {
        }

        protected override Vector3 GetForward()
        {
            internalTransform.LookAt(target);
            return internalTransform.forward;
        }


        void OnEnable()
        {
            // On the first enable this runs before Start has created the helper, so the check
            // skips it. Later re-enables snap the helper back behind the target and discard any
            // orbit built up so far.
            if (internalTransform && target)
            {
                SetTarget(target);//to keep the internalTransform in the desired position
            }
        }


        public override void Update()
        {
        }

        public OrientedPoint GetPose()
        {
            Vector3 position = GetPosition(); //Around and around One axis sphere
            Vector3 forward = GetForward();   //LookAt target always
            return new OrientedPoint(position, Quaternion.identity){forward = forward};
        }

        public void SetTarget(Transform target)
        {
            if (target) this.target = target;
            // Starts the camera distance units behind the target, looking along its forward; a
            // null target leaves the helper untouched.
            if (!target) return;
            Vector3 position = target.position - target.forward * distance;
            internalTransform.position = position;
            internalTransform.forward = target.forward;
            if (target) allowDispatch = true;
        }

        protected override Vector3 GetPosition()
        {
            Vector3 values = GetValueFromAxis();
            // Mouse Y sets the pitch and Mouse X sets the yaw, scaled by the fields exactly as
            // written. For example, a Mouse X of 0.2 at sensitivity 10 gives a 2 degree yaw.
            float verticalAngle = -values.y * lookSensitivityX;
            float horizontalAngle = values.x * lookSensitivityY;

            // RotateAround keeps the distance to target.position, so the orbit radius stays at the
            // distance set by SetTarget. Yaw is applied first, so the pitch axis below is the
            // helper's right vector after that yaw.
            internalTransform.RotateAround(target.position, Vector3.up, horizontalAngle);
            internalTransform.RotateAround(target.position, internalTransform.right, verticalAngle);
            return internalTransform.position;
        }
    }
}
