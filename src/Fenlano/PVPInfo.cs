namespace Fenlano
{
    /// <summary>
    /// Carries the state of a PvP entry. It holds an ID, tier and level, the user's best time and
    /// average result as floats, the opponent's time as an int, and the close time as a long. It
    /// also holds tries and attempts, currency, cost, rewards and the opened PvP count.
    /// </summary>
    public struct PVPInfo
    {
        public PVPStatus status;
        public int pvpID;
        public int tier;
        public int levelID;
        public string levelName;
        public string userName;
        public float userBestTime;
        public long closeTime;
        public int remainingTries;
        public int attemptCount;
        public float averageResult;
        public int opponentTime;
        public string opponentName;
        public int availableCurrency;
        public int entryCost;
        public int rewardWin;
        public int rewardLose;
        public int openedPVPCount;
    }
}
