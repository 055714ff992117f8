namespace Fenlano
{
    /// <summary>
    /// Sends a run of the current session to the backend as a race. The recorder keeps only the
    /// samples, so the record's header (sphere, stats, time) is filled from the session first. A
    /// complete finish may also become the level's cached fastest race.
    /// </summary>
    public class MediatorUploadGameRecord : BaseMediator
    {
        public MediatorUploadGameRecord(SharedData shared, GameRecord gameRecord, int time, int deaths, BackendRaceStatus raceStatus) : base(shared.mediatorManager)
        {
            IEconomy economy = shared.economy;
            FenlanoSphereData sphere = economy.GetUserSphere(economy.GetSessionSphereIndex());
            FenlanoSpherePhysicalInfo physicalInfo = economy.GetSlotInfo(sphere).physicalInfo;
            LevelDefinition levelDefinition = economy.GetLevelSettings(economy.GetSessionLevelID());

            gameRecord.sphereModel = sphere.model;
            gameRecord.sphereTopSpeed = physicalInfo.topSpeed;
            gameRecord.sphereHandling = physicalInfo.handling;
            gameRecord.gameTimeInSeconds = time / 1000f;

            BackendRace race = new BackendRace();
            race.UserName = economy.GetPlayerName();
            race.Track = levelDefinition.levelID;
            race.TrackVersion = levelDefinition.levelVersion;
            race.RaceType = economy.GetSessionGameObjective().missionType;
            // Tier takes the model's numeric value, as the playtest upload does.
            race.SphereTier = (byte)sphere.model;
            race.SphereModel = sphere.model;
            race.SphereSpeed = physicalInfo.topSpeed;
            race.SphereHandling = physicalInfo.handling;
            race.SphereEnergyCore = 0;
            race.Time = time;
            race.Respawns = deaths;
            race.RaceStatus = raceStatus;
            race.RaceData = gameRecord.Encode();

            if (raceStatus == BackendRaceStatus.Finished)
            {
                shared.fastestRaceManager.TryUpdateFastestRace(race);
            }

            shared.backend.SaveRace(race);

            DestroyMediator();
        }
    }
}
