/*
 * Builds a free-flying camera pose from mouse look and WASD keys. Update is empty, so input is
 * read only when GetPose runs. GetPosition moves from the rig's current position along the rig's
 * axes. GetForward adds axis input to stored pitch and yaw. Start seeds those angles from the
 * transform, and OnEnable does so from a look at the initial target when one is set.
 */
using UnityEngine;

namespace CaltaLia {
    public class FreeLookPoseProvider : MousePoseProvider, ICameraPoseProvider {

        protected float xAngle;
        protected float yAngle;
        bool shiftIsDown = false;

        public Transform intialTarget;
        public float normalPositionChangeSpeed = 10;
        public float shiftPositionChangeSpeed = 30;

        protected override Vector3 GetForward() {
            Vector3 value = GetValueFromAxis();
            xAngle += -value.y * lookSensitivityX;
            yAngle += value.x * lookSensitivityY;

            // Pitch stops just short of straight up or down, where yaw would stop changing the
            // view direction.
            xAngle = Mathf.Clamp(xAngle, -89f, 89f);
            Quaternion rotation = Quaternion.Euler(xAngle, yAngle, 0);
            return rotation * Vector3.forward;
        }

        public void Reset() {
        }

        void OnEnable() {
            LookAtInitialTarget();
        }

        public void LookAtInitialTarget() {
            if(intialTarget) {
                transform.LookAt(intialTarget);
                // DeltaAngle maps eulerAngles.x from 0..360 into -180..180, so a view tilted 10°
                // up reads -10 rather than 350, and the clamp then works.
                xAngle = Mathf.DeltaAngle(0f, transform.rotation.eulerAngles.x);
                yAngle = transform.rotation.eulerAngles.y;
            }
        }

        void OnDisable() {
        }

        public override void Start() {
            base.Start();

            xAngle = Mathf.DeltaAngle(0f, transform.rotation.eulerAngles.x);
            yAngle = transform.rotation.eulerAngles.y;

            allowDispatch = true;
        }

        public OrientedPoint GetPose() {
            Vector3 position = GetPosition();
            Vector3 forward = GetForward();
            // The direction is passed through the forward initializer, not through the
            // constructor's rotation.
            return new OrientedPoint(position, Quaternion.identity) { forward = forward };
        }

        public override void Update() {

        }

        protected override Vector3 GetPosition() {
            float move = normalPositionChangeSpeed;
            Vector3 pos = cameraRig.transform.position;

            // Press and release events set a flag that is kept between calls, so the faster speed
            // holds while shift stays down.
            if(Input.GetKeyDown(KeyCode.LeftShift)) {
                shiftIsDown = true;
            }
            if(Input.GetKeyUp(KeyCode.LeftShift)) {
                shiftIsDown = false;
            }

            if(shiftIsDown) {
                move = shiftPositionChangeSpeed;
            }

            // Directions come from the rig's transform, so movement follows the rig's orientation,
            // not the world axes.
            if(Input.GetKey(KeyCode.W)) {
                pos += cameraRig.transform.forward * move * Time.deltaTime;
            }
            if(Input.GetKey(KeyCode.S)) {
                pos -= cameraRig.transform.forward * move * Time.deltaTime;
            }
            if(Input.GetKey(KeyCode.A)) {
                pos -= cameraRig.transform.right * move * Time.deltaTime;
            }
            if(Input.GetKey(KeyCode.D)) {
                pos += cameraRig.transform.right * move * Time.deltaTime;
            }

            return pos;
        }
    }
}
