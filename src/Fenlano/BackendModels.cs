/*
 * Declares the serializable shapes shared by all backend calls: the login block that every request
 * and response carries as UserData, the status envelope present in every response, and the race
 * record that several calls send or receive.
 */
namespace Fenlano
{
    [System.Serializable]
    public class BackendLoginData
    {
        public string GUID;
        public string InstallID;
        public string PlayerName;
        public string GameCenterId;

        public int Segment;
    }

    [System.Serializable]
    public class BackendPayloadBase
    {
        /// <summary>
        /// Filled from the credentials on requests, and read back from responses by
        /// BackendOperation.
        /// </summary>
        public BackendLoginData UserData;
    }

    [System.Serializable]
    public class BackendDefaultRequest : BackendPayloadBase
    {
        public BackendDefaultRequest() : base()
        {

        }
    }

    [System.Serializable]
    public class BackendResponseBase
    {
        /// <summary>
        /// BackendOperation extracts user data only when this is 200 and OperationStatus is OK or
        /// UserDataOnly.
        /// </summary>
        public int Status;
        public string Message;
        public OperationStatus OperationStatus;
    }

    [System.Serializable]
    public class BackendDefaultResponse : BackendResponseBase
    {
        public BackendDefaultResponseContent Content;
    }

    [System.Serializable]
    public class BackendDefaultResponseContent : BackendPayloadBase
    {
        public BackendDefaultResponseContent() : base()
        {

        }
    }

    [System.Serializable]
    public class BackendRace
    {
        public long? Id;
        public string UserName;
        public int Track;
        public int TrackVersion;
        public MissionTypes RaceType;
        public byte SphereTier;
        public FenlanoSphereModels SphereModel;
        public float SphereSpeed;
        public float SphereHandling;
        public float SphereEnergyCore;
        public int Time;
        public int Respawns;
        public BackendRaceStatus RaceStatus;
        public string RaceData;
    }
}
