/*
 * Scrolls the texture of a platform's second material downward over time, using a copy of that
 * material owned by this platform.
 */
using UnityEngine;

namespace Fenlano
{
    public class StartPlatform : MonoBehaviour
    {
        public Renderer platformRenderer;

        private Material animatedMaterial;

        public float animationSpeed = 1f;

        Vector2 textureOffset = Vector2.zero;

        void Start()
        {
            Material[] materials = platformRenderer.sharedMaterials;
            // Copying the shared material keeps the scroll off other renderers that use the same
            // asset.
            animatedMaterial = new Material(materials[1]);
            materials[1] = animatedMaterial;
            platformRenderer.sharedMaterials = materials;
        }

        void Update()
        {
            textureOffset.y -= Time.deltaTime * animationSpeed;
            // Dropping the integer part keeps the offset within (-1, 0]; for example, -1.3 becomes
            // -0.3.
            textureOffset.y -= (int)textureOffset.y;

            animatedMaterial.SetTextureOffset("_MainTex", textureOffset);
        }
    }
}
