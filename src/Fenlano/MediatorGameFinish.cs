using DG.Tweening;

namespace Fenlano
{
    /// <summary>
    /// Ends a run that reached the finish: the sphere stops taking input and settles on the finish
    /// point under the finish camera, the economy closes the run (best time, stars, unlocks) and
    /// the run is logged; after a short pause the finish menu shows it against the known world
    /// record, and then the run is uploaded.
    /// </summary>
    public class MediatorGameFinish : BaseMediator
    {
        /// <summary>
        /// Seconds between the "Finish!" label and the finish menu.
        /// </summary>
        private const float finishMenuDelay = 1f;

        private SharedData shared;
        private RunFinishInfo finishInfo;
        private FastestRace fastestRace;

        public MediatorGameFinish(SharedData shared) : base(shared.mediatorManager)
        {
            this.shared = shared;
            IEconomy economy = shared.economy;
            ILevel level = shared.level;

            shared.soundController.OnFinishReached();
            shared.gameplay.SetInteractable(false);
            shared.gameplay.SetCameraMode(CameraOperator.Mode.gamefinish);
            shared.gameplay.GetVisualSphereGameController().StartFinishAnimation(level.GetFinishPoint());
            shared.gameRecorder.PauseRecording();

            finishInfo = economy.FinishRun(level.AllCheckpointsActivated());

            fastestRace = shared.fastestRaceManager.GetFastestRace(finishInfo.levelDefinition.levelID, finishInfo.levelDefinition.levelVersion);

            shared.analyticsController.LogLevelFinish(economy.GetSessionLevelID(), economy.GetUserSphere(economy.GetSessionSphereIndex()), finishInfo);
            shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXFinish, finishInfo.levelDefinition.levelID);

            shared.gameUI.HideIngameControls();
            shared.gameUI.ShowFinishLabel();

            DOVirtual.DelayedCall(finishMenuDelay, ShowFinishMenu);
        }

        private void ShowFinishMenu()
        {
            IEconomy economy = shared.economy;
            FenlanoSphereData sphere = economy.GetUserSphere(economy.GetSessionSphereIndex());

            shared.gameUI.ShowFinishMenu(finishInfo, sphere, economy.GetSlotInfo(sphere), fastestRace);
            shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.LevelXFinishScreen, finishInfo.levelDefinition.levelID);

            // Uploaded only now, as the upload may update in place the fastest race the menu shows.
            new MediatorUploadGameRecord(shared, shared.gameRecorder.GetGameRecord(), finishInfo.time, finishInfo.deathCount,
                finishInfo.allCheckpointsActivated ? BackendRaceStatus.Finished : BackendRaceStatus.FinishedFail);

            DestroyMediator();
        }
    }
}
