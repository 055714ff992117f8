/*
 * Loads the level settings once, when constructed, and answers level lookups by ID; it also turns
 * normalized stat values or upgrade levels into physical top speed and handling by interpolating
 * between the GameConfig minimum and maximum.
 */
using System.Collections.Generic;
using CaltaLia;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Fenlano
{
    //============= REQUIREMENTS ===========
    public class Requirements
    {
        // Level Settings Data
        private LevelSettingsData levelSettingsData;

        //================= CONSTRUCTOR ===================
        public Requirements(ABTestSegments abTestSegment = ABTestSegments.LevelVersion7_NotSegmented)
        {
            levelSettingsData = LevelSettingsData.CreateInstance("LevelSettingsData", string.Empty);
        }

        public LevelDefinition GetLevelSettings(int levelID)
        {
            // An unknown level ID gives null rather than throwing, so callers have to check the
            // result before using it.
            if (levelSettingsData.levelData.ContainsKey(levelID))
                return levelSettingsData.levelData[levelID];

            return null;
        }

        public Dictionary<int, LevelDefinition> GetAllLevelSettings()
        {
            return levelSettingsData.levelData;
        }

        //============= UTILITY ================

        public float GetPhysicalMaxTopSpeed()
        {
            return GameConfig.TOPSPEED_MAX;
        }

        public float GetPhysicalTopSpeed(float topSpeedValue)
        {
            // Mathf.Lerp clamps its factor to 0..1, so 0 gives TOPSPEED_MIN, 1 gives TOPSPEED_MAX
            // and any value outside that range stays at those ends.
            return Mathf.Lerp(GameConfig.TOPSPEED_MIN, GameConfig.TOPSPEED_MAX, topSpeedValue);
        }

        public float GetPhysicalHandling(float handlingValue)
        {
            return Mathf.Lerp(GameConfig.HANDLING_MIN, GameConfig.HANDLING_MAX, handlingValue);
        }

        public float GetPhysicalTopSpeedForUpgradeLevel(int level)
        {
            // Upgrade level 7 gives 7 / 14 = 0.5, halfway between the limits; level 14 and above
            // gives the maximum.
            return GetPhysicalTopSpeed(level / 14f);
        }

        public float GetPhysicalHandlingForUpgradeLevel(int level)
        {
            return GetPhysicalHandling(level / 14f);
        }
    }
}
