/*
 * Shows a spawnpoint as either active or inactive. Activating it disables its trigger collider,
 * turns the LED yellow and plays the ray and sparkle particles. Deactivating it re-enables the
 * trigger, greys the LED and plays only the off sparkle. Each level reset sets every spawnpoint
 * back to inactive through the static Level.OnLevelReset event.
 */
using UnityEngine;

namespace Fenlano {
    public class Spawnpoint : CustomMonoBehaviour {

        public int spawnpointNumber;

        public Collider triggerCollider;
        public ParticleSystem particlesOnRay, particlesOnSparkle, particlesOffSparkle;
        public GameObject body;
        /// <summary>
        /// Second material of body's renderer. It is null when body is unset, and the colour
        /// changes are then skipped.
        /// </summary>
        private Material ledMaterial;

        private bool isActivated;

        [HideInInspector]
        public OrientedPoint spawnPoint = OrientedPoint.zero;

        void Awake() {
            // The handler is added here and removed in OnDestroy, so the static event drops
            // destroyed spawnpoints.
            Level.OnLevelReset += Level_OnLevelReset;

            if (body != null) {
                // Renderer.materials gives this renderer its own material instances, so
                // recolouring one LED leaves other spawnpoints unchanged.
                ledMaterial = body.GetComponent<Renderer>().materials[1];
            }

        }

        void OnDestroy() {
            Level.OnLevelReset -= Level_OnLevelReset;
        }

        void Level_OnLevelReset() {
            SetActivated(false);    //reset ALL spawnpoints
        }

        public void SetActivated(bool state) {
            isActivated = state;
            if (isActivated) {
                // With its collider disabled, the spawnpoint gets no trigger events until it is
                // deactivated.
                triggerCollider.enabled = false;

                if (ledMaterial != null) {
                    ledMaterial.SetColor("_Color", ColorUtils.FromHex("ffff00"));
                }

                particlesOnRay.gameObject.SetActive(true);
                particlesOnRay.Play();

                particlesOnSparkle.gameObject.SetActive(true);
                particlesOnSparkle.Play();

                particlesOffSparkle.gameObject.SetActive(false);
            }
            else {
                triggerCollider.enabled = true;

                if (ledMaterial != null) {
                    ledMaterial.SetColor("_Color", ColorUtils.FromHex("666666"));
                }

                particlesOnRay.gameObject.SetActive(false);
                particlesOnSparkle.gameObject.SetActive(false);

                particlesOffSparkle.gameObject.SetActive(true);
                particlesOffSparkle.Play();
            }

        }


    }
}
