/*
 * Lists how a race ended for the backend, with Finished as the zero default.
 */
namespace Fenlano
{
    public enum BackendRaceStatus
    {
        Finished,
        Quit,
        AppQuit,
        FinishedFail
    }
}
