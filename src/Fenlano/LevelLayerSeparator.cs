/*
 * Moves the parts of each placed level selector into shared layer containers at startup, then
 * removes itself.
 */
using UnityEngine;

namespace Fenlano
{
    // used after LevelSelectors are created in LevelScreenPlacer to 
    // destroy Level Selectors and put their child elements to a 
    // proper layers
    public class LevelLayerSeparator : MonoBehaviour
    {
        public Map map;

        [Space(10)]
        public Transform layerBackgrounds;
        public Transform layerGlows;
        public Transform layerMissions;
        public Transform layerTexts;
        public Transform layerButtons;

        void Awake()
        {
            DistributeToLayers();
            // Removes only this component; the reparented objects stay where they were moved.
            Destroy(this);	// destroy self
        }

        public void DistributeToLayers()
        {
            for (int i = 0; i < map.levelSelectors.Length; i++)
            {
                LevelSelector level = map.levelSelectors[i];
                // Entries can be null, because Map stores selectors by level ID and leaves gaps.
                if (level)
                {
                    // worldPositionStays keeps each element in place on screen. The number, stars
                    // and lock go under the background so they follow its scale animations.
                    level.backgroundImage.transform.SetParent(layerBackgrounds, true);
                    level.levelNumberField.transform.SetParent(level.backgroundImage.transform, true);
                    level.starsDisplay.transform.SetParent(level.backgroundImage.transform, true);
                    level.lockImage.transform.SetParent(level.backgroundImage.transform, true);
                    level.hotspotButton.transform.SetParent(layerButtons, true);
                }
            }
        }
    }
}
