/*
 * Orbits the camera around a target at a fixed distance, steered by mouse input. Update
 * accumulates elevation and azimuth in radians. GetPose turns those angles into a position around
 * the target, then derives forward from the direction to the target. SetTarget places the camera
 * behind the target's heading and derives the starting angles from that offset. orientedPoint is
 * shared state: GetPosition writes its position before GetForward reads it, which is why GetPose
 * calls them in that order.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
    public class FenlanoMouseOrbitPoseProvider : MousePoseProvider, ICameraPoseProvider
    {
        public FenlanoTarget fenlanoTarget;
        float xAngle;
        float yAngle;
        public float distance = 5.0f;
        float adjustmentFactor = 0.1f;
        OrientedPoint orientedPoint = OrientedPoint.zero;

        public override void Start()
        {
            base.Start();
            SetTarget(fenlanoTarget);
        }

        public void Reset()
        {

        }

        protected override Vector3 GetForward()
        {
            orientedPoint.rotation.SetLookRotation(fenlanoTarget.position - orientedPoint.position);
            return orientedPoint.forward;
        }

        public void OnEnable()
        {
            if (fenlanoTarget)
            {
                SetTarget(fenlanoTarget);
            }
        }

        public override void Update()
        {
            if (allowDispatch)
            {
                Vector3 value = GetValueFromAxis();
                // With adjustmentFactor 0.1, an axis value of 1 at sensitivity 2 turns the angle
                // by 0.2 rad.
                xAngle += -value.y * lookSensitivityX * adjustmentFactor;
                yAngle += value.x * lookSensitivityY * adjustmentFactor;

                // The limit is in radians, the unit SphericalToCartesian uses, so elevation stays
                // short of straight above or below the target.
                xAngle = Mathf.Clamp(xAngle, -1.4279966f, 1.4279966f);
            }
        }

        public OrientedPoint GetPose()
        {
            Vector3 position = GetPosition();
            Vector3 forward = GetForward();
            return new OrientedPoint(position, Quaternion.identity) { forward = forward };
        }

        /// <summary>
        /// A null target keeps the current fenlanoTarget, and input stays disabled until a non-null
        /// target is given.
        /// </summary>
        public void SetTarget(FenlanoTarget target)
        {
            if (target)
            {
                fenlanoTarget = target;
            }
            // With a null argument and no stored target, there is nothing to orbit, and the state
            // stays untouched.
            if (!fenlanoTarget) return;

            //Get the base
            Vector3 pos;
            pos = fenlanoTarget.position - fenlanoTarget.heading.normalized * distance;

            float radius;
            // The offset from target to camera is converted, so mouse input starts from the placed
            // position. Radius is discarded because distance stays fixed.
            CartesianToSpherical(-(fenlanoTarget.heading.normalized * distance), out radius, out xAngle, out yAngle);

            orientedPoint.position = pos;
            orientedPoint.forward = fenlanoTarget.heading.normalized;

            if (target)
            {
                allowDispatch = true;
            }
        }


        protected override Vector3 GetPosition()
        {
            // The position is rebuilt on every call from the target's position, so a moving target
            // carries the camera with it.
            Vector3 pos = fenlanoTarget.position + SphericalToCartesian(distance, xAngle, yAngle);
            orientedPoint.position = pos;
            return pos;
        }


        Vector3 SphericalToCartesian(float radius, float elevation, float polar)
        {
            // These negations undo those at the end of CartesianToSpherical, so the two
            // conversions round-trip.
            elevation = -elevation;
            polar = -polar;

            Vector3 outCart;
            outCart = new Vector3();

            float a = radius * Mathf.Cos(elevation);
            outCart.x = a * Mathf.Cos(polar);
            outCart.y = radius * Mathf.Sin(elevation);
            outCart.z = a * Mathf.Sin(polar);

            return outCart;
        }

        void CartesianToSpherical(Vector3 cartCoords, out float outRadius, out float outElevation, out float outPolar)
        {
            // A zero x would divide by zero in the Atan below. For example, (0,0,-5) gives polar
            // -π/2 before negation, and SphericalToCartesian turns it back into about (0,0,-5).
            if (cartCoords.x == 0)
                cartCoords.x = Mathf.Epsilon;
            outRadius = Mathf.Sqrt((cartCoords.x * cartCoords.x)
                + (cartCoords.y * cartCoords.y)
                + (cartCoords.z * cartCoords.z));
            outPolar = Mathf.Atan(cartCoords.z / cartCoords.x);
            // Atan covers only -π/2..π/2, so adding π moves offsets with negative x into the
            // opposite half.
            if (cartCoords.x < 0)
                outPolar += Mathf.PI;
            outElevation = Mathf.Asin(cartCoords.y / outRadius);

            outPolar = -outPolar;
            outElevation = -outElevation;
        }
    }
}
