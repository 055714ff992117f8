namespace Fenlano
{
    /// <summary>
    /// Carries the details of a challenge: its status, level ID and name, the user's and opponent's
    /// names, the opponent's time, available currency, entry cost and the rewards for a win or a
    /// loss.
    /// </summary>
    public struct PVPChallengeInfo
    {
        public PVPChallengeStatus status;
        public int levelID;
        public string levelName;
        public string userName;
        public string opponentName;
        public int opponentTime;
        public int availableCurrency;
        public int entryCost;
        public int rewardWin;
        public int rewardLose;
    }
}
