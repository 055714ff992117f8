using UnityEngine;
#if FENLANO_DEBUG
using UnityEditor;
#endif
using System.Linq;
using Fenlano;

public class RunFinishInfo
{
    public RunFinishInfo(GameObjective gameObjective, int sphereIndex, int time, int deathCount, bool allCheckpointsActivated)
    {
        this.gameObjective = gameObjective;
        this.sphereIndex = sphereIndex;
        this.time = time;
        this.deathCount = deathCount;
        this.allCheckpointsActivated = allCheckpointsActivated;
    }

    public int sphereIndex { get; private set; }
    public int time { get; private set; }
    public bool allCheckpointsActivated;
    public int deathCount { get; private set; }
    public GameObjective gameObjective;
    public LevelDefinition levelDefinition { get; private set; }
    public UserLevelData userLevelDataAtRunStart { get; private set; }

    // Level data is known in level controller so it will be set from there.
    public void SetLevelInfo(LevelDefinition levelDefinition, UserLevelData userLevelData)
    {
        this.levelDefinition = levelDefinition;
        userLevelDataAtRunStart = userLevelData;
    }

    public bool IsNewBestTime()
    {
        return time < userLevelDataAtRunStart.GetBestTime();
    }

    public bool IsPlayForRecord()
    {
        int nrStars = levelDefinition.GetStarsCountForTime(userLevelDataAtRunStart.GetBestTime());
        return nrStars == 3;
    }

    public bool IsNewRecord()
    {
        if (IsPlayForRecord())
            return IsNewBestTime();

        return false;
    }
    // This info is not always available in runFinishInfo so we'll use it from here
    public int GetNumberOfStarsAtRunStart()
    {
        return levelDefinition.GetStarsCountForTime(userLevelDataAtRunStart.GetBestTime());
    }
}
