/*
 * Lists mission types with explicit values. watchRecording (-2) and unknown (-1) sit below
 * NoMission (0), and each number stays fixed if members are reordered.
 */
namespace Fenlano
{
    public enum MissionTypes
    {
        watchRecording = -2,
        unknown = -1,
        NoMission = 0,
        FinishLevel = 1,
        CollectKey = 2,
        CollectCoins = 3,
        CollectEnergy = 4,
        PVP = 5,
        PVPChallenge = 6,
        Finish = 7,
        Record = 8,
        Star = 9
    }
}
