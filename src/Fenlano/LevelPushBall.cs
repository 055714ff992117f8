/*
 * Holds the editor settings for a pushable ball and prepares its levelObject for play. Refresh
 * scales it by size, and PrepareForGame tags and reparents it and sets the Rigidbody mass from
 * size. Surface points lie on a sphere whose radius is half of size.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano {
    public class LevelPushBall : LevelItem {

        private const float density = 3f;
        public float size = 1;

        public LevelPushBall() {
        }

        protected override GameObject levelObject {
            get {
                if(_levelObject == null) {
                    var child = transform.Find("LevelObject");
                    if(child != null) {
                        _levelObject = child.gameObject;
                    }
                    _levelObject.name = "LevelObject";
                }
                return _levelObject;
            }
        }

        public override void Init() {
            base.Init();
        }

        public override void PrepareForGame() {
            levelObject.name = "Push Ball";
            levelObject.tag = "PushBall";
            levelObject.transform.SetParent(transform.parent);

          
            levelObject.GetOrAddComponent_<SoundEmitter>().type = SoundEmitterType.PushBall;
            // Mass is sphere volume times a density of 3: size 1 gives 0.5³ × 4/3 × π × 3, about
            // 1.57.
            levelObject.GetComponent<Rigidbody>().mass = Mathf.Pow(size / 2f, 3) * (4f / 3f) * Mathf.PI * density;
            levelObject.GetComponent<Rigidbody>().maxAngularVelocity = 20;
            base.PrepareForGame();
        }

        public override void Refresh() {
            name = "Push Ball " + instanceId;
            levelObject.transform.localScale = Vector3.one * size;
            base.Refresh();
        }
        #region LevelItem
        public override int GetSurfacesCount() {
			return 1;
        }

        public override OrientedPoint GetSurfacePoint(int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World) {
			// x wraps into [0,1) and is shifted by a quarter turn: x 0.25 gives longitude 0, on
			// +x.
			float xPercent = relativePosition.x - Mathf.FloorToInt (relativePosition.x);
			xPercent = xPercent - 0.25f + 1;
			xPercent -= Mathf.FloorToInt (xPercent);
			// y is flipped, so 0 maps to the bottom pole and 0.5 to the equator.
			float yPercent = 1 - relativePosition.y + Mathf.FloorToInt (relativePosition.y);
			float radius = size / 2f;

			float theta = Mathf.Lerp (0, Mathf.PI, yPercent);
			float lamda = Mathf.Lerp (0, Mathf.PI * 2f, xPercent);

			Vector3 point;
			point.x = radius * Mathf.Sin (theta) * Mathf.Cos (lamda);
			point.y = radius * Mathf.Cos (theta);
			point.z = radius * Mathf.Sin (theta) * Mathf.Sin (lamda);

			// Each point faces the ball's centre.
			OrientedPoint result = new OrientedPoint (point, Quaternion.LookRotation(-point));

			if (relativeTo == Space.World) {
				result = TransformOrientedPoint (result);
			}

			return result;
        }

        public override Vector2 GetSurfaceDefaultRelativePosition(int surfaceIndex) {
            return Vector2.zero;
        }
        #endregion

    }
}
