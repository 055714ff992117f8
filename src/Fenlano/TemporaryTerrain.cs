/*
 * Terrain that the sphere starts fading on first touch. Over fadeTime seconds its materials fade
 * toward grey, and then its collider and renderer are disabled and a static event is raised with
 * the collider. A sphere respawn or a level reset restores it to full colour and makes it solid
 * again. The fade advances in FixedUpdate by fixed time steps, and touching the terrain during a
 * fade does not restart it.
 */
using UnityEngine;
using System;

namespace Fenlano {
    public class TemporaryTerrain : MonoBehaviour {

        public float fadeTime = 2f;

        MeshRenderer theRenderer;
        Collider theCollider;

        Color finalColor;
        /// <summary>
        /// Original _Color of each material, read once in Init and used as the fade's starting
        /// colour.
        /// </summary>
        Color[] initialColors;

        bool activated, disappeared;
        float passedTime;

        public static event Action<Collider> OnTemporaryTerrainDisappeared;

        void Awake() {
            Init();
            // Without a Gameplay instance at Awake, the respawn handler is never added, so only
            // level resets restore this terrain.
            if (Singleton<Gameplay>.Instance != null) {
                Singleton<Gameplay>.Instance.OnSphereRespawned += Gameplay_OnSphereRespawned;
            }
            else {
                Debug.Log("TemporaryTerrain: no gameplay instance found");
            }
            Level.OnLevelReset += Level_OnLevelReset;
        }

        void OnDestroy() {
            if (Singleton<Gameplay>.Instance != null) {
                Singleton<Gameplay>.Instance.OnSphereRespawned -= Gameplay_OnSphereRespawned;
            }
            Level.OnLevelReset -= Level_OnLevelReset;
        }

        void OnCollisionEnter(Collision collision) {
            // Only the first sphere contact counts. Later contacts are ignored until
            // ResetActivation.
            if (!activated) {
                if (collision.gameObject.layer == Layers.FenlanoSphere) {
                    Activate();
                }
            }
        }

        void FixedUpdate() {
            if (activated && !disappeared) {
                passedTime += Time.fixedDeltaTime;
                if (passedTime < fadeTime) {
                    // Falls from 1 toward 0 over time; for example, with fadeTime 2, after 0.5 s
                    // the fade is 0.75.
                    float currentFade = 1f - (passedTime / fadeTime);
                    SetFade(currentFade);
                }
                else {
                    Disappear();
                }
            }
        }

        #region Private

        void Init() {
            theRenderer = GetComponent<MeshRenderer>();
            theCollider = GetComponent<Collider>();

            finalColor = new Color(0.28f, 0.28f, 0.28f);
            initialColors = new Color[theRenderer.materials.Length];
            for (var i = 0; i < theRenderer.materials.Length; i++) {
                initialColors[i] = theRenderer.materials[i].GetColor("_Color");
            }
        }

        void ResetActivation() {
            activated = false;
            disappeared = false;
            theCollider.enabled = true;
            theRenderer.enabled = true;
            // SetFade(1) maps to 1 and lerps fully to initialColors, so the original look is
            // restored.
            SetFade(1f);
        }

        void Activate() {
            activated = true;
            disappeared = false;
            passedTime = 0f;
        }

        void Disappear() {
            disappeared = true;
            theCollider.enabled = false;
            theRenderer.enabled = false;

            if (OnTemporaryTerrainDisappeared != null) {
                // Listeners receive the collider, which is already disabled.
                OnTemporaryTerrainDisappeared(theCollider);
            }
        }

        void SetFade(float fadeValue) {
            // Maps 0..1 onto 0.25..1, so the colour never fully reaches finalColor and saturation
            // never drops below 0.25. For example, 0.75 becomes 0.8125.
            fadeValue = fadeValue * 0.75f + 0.25f;
            for (var i = 0; i < theRenderer.materials.Length; i++) {
                theRenderer.materials[i].SetFloat("_Saturation", fadeValue);
                theRenderer.materials[i].SetColor("_Color", Color.Lerp(finalColor, initialColors[i], fadeValue));
            }
        }

        #endregion

        #region Events

        void Gameplay_OnSphereRespawned() {
            ResetActivation();
        }

        void Level_OnLevelReset() {
            ResetActivation();
        }

        void Level_OnLevelPause(bool state) {

        }

        #endregion

    }
}
