/*
 * Holds the map's level selectors in an array indexed by level ID. The placer clears and fills the
 * array, Init subscribes to every selector, and presses are forwarded to OnLevelSelected and the
 * UI click event. The lookup methods skip empty slots.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Fenlano
{
    public class Map : MonoBehaviour
    {
        [HideInInspector]
        public LevelSelector[] levelSelectors;

        [System.Serializable]
        public class LevelSelected : UnityEvent<int> { }
        public LevelSelected OnLevelSelected;

        public void Init()
        {
            // Must run after registration; selectors added later get no listener.
            AddSelectorListeners();
        }

        private void AddSelectorListeners()
        {
            for (int i = 0; i < levelSelectors.Length; i++)
            {
                LevelSelector level = levelSelectors[i];
                if (level)
                {
                    level.OnSelect += OnSelectorPressed;
                }
            }
        }

        public void RegisterLevelSelector(LevelSelector selector)
        {
            // Overwrites any selector already at that index; the ID must be below the size given
            // to ClearLevelSelectors.
            levelSelectors[selector.GetLevelID()] = selector;

        }

        public void ClearLevelSelectors(int size)
        {
            // Drops the references only; the old selector objects are not destroyed here.
            levelSelectors = new LevelSelector[size];
        }

        private void OnSelectorPressed(int levelID)
        {
            if (OnLevelSelected != null)
            {
                OnLevelSelected.Invoke(levelID);
            }
            // Fires even when OnLevelSelected has no listener.
            UIPublicEvents.FireOnUIButtonClicked();
        }

        public void SetLevelDetails(LevelDefinition levelDefinition, UserLevelData userLevelData, MissionTypes mission, LevelSelector.EnvironmentState environmentState)
        {
            // An ID beyond the array throws; an empty slot only logs an error.
            LevelSelector levelSeletor = levelSelectors[levelDefinition.levelID];
            if (levelSeletor != null)
            {
                levelSeletor.SetDetails(levelDefinition, userLevelData, mission, environmentState);
            }
            else
            {
                Debug.LogError(string.Format("Level {0} button not found on the map, Make sure you have added all levels in the Map Layout Editor", levelDefinition.levelID));
            }
        }

        public void StartHightlightLevel(int levelID)
        {
            LevelSelector levelSeletor = levelSelectors[levelID];
            if (levelSeletor != null)
            {
                levelSeletor.StartHighlight();
            }
        }

        public void ShowUnlockLevel(int levelID, float delay = 0f)
        {
            LevelSelector levelSeletor = levelSelectors[levelID];
            if (levelSeletor != null)
            {
                levelSeletor.ShowUnlockAnimation(delay);
            }
        }
    }
}
