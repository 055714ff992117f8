namespace Fenlano
{
    /// <summary>
    /// Describes the opponent for a challenge: record name, level, time, name and model, plus three
    /// stat levels that match FenlanoSphereProps.
    /// </summary>
    public struct PVPChallengeInput
    {
        public string gameRecordName;
        public int levelID;
        public int opponentTime;
        public string opponentName;
        public FenlanoSphereModels opponentModel;
        public int opponentTopSpeedLevel;
        public int opponentHandlingLevel;
        public int opponentEnergyLevel;
    }
}
