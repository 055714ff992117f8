/*
 * Serializable per-level progress keyed by levelID and levelVersion, with stars and best time
 * starting at 0. v2_UserInventory treats a best time of 0 as no time yet. Clone copies all four
 * fields.
 */
using System;

namespace FenlanoV2
{
    [Serializable]
    public class v2_UserLevelData
    {        
        public int levelID = -1;
        public int levelVersion;
        public int stars;
        public int bestTime;

        public v2_UserLevelData(int levelID, int levelVersion)
        {
            this.levelID = levelID;
            this.levelVersion = levelVersion;
            bestTime = 0;
            stars = 0;
        }

        public v2_UserLevelData Clone()
        {
            v2_UserLevelData rVal = new v2_UserLevelData(levelID, levelVersion);
            rVal.bestTime = bestTime;
            rVal.stars = stars; 
            return rVal;
        }

        public int GetBestTime()
        {
            return bestTime;
        }
    }
}
