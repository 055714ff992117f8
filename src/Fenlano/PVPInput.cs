namespace Fenlano
{
    /// <summary>
    /// Has the same opponent fields as PVPChallengeInput, plus pvpId and tier, which match fields
    /// in PVPInfo.
    /// </summary>
    public struct PVPInput
    {
        public string gameRecordName;
        public int pvpId;
        public int tier;
        public int levelID;
        public int opponentTime;
        public string opponentName;
        public FenlanoSphereModels opponentModel;
        public int opponentTopSpeedLevel;
        public int opponentHandlingLevel;
        public int opponentEnergyLevel;
    }
}
