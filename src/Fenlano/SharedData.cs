/*
 * One instance is passed whole to mediators such as the finish and upload ones, which read the
 * services they need from it; nothing here checks that a service was set, so each property stays
 * null until its setter has run.
 */
namespace Fenlano
{
    /// <summary>
    /// The services and progress markers the states share. The loaders fill it through the Set
    /// methods; the states read the properties.
    /// </summary>
    public class SharedData
    {
        /// <summary>
        /// Every property has a private setter, so code outside this class can change it only
        /// through the matching Set method.
        /// </summary>
        public AnalyticsController analyticsController { get; private set; }
        public UI UI { get; private set; }
        public MenuUI menuUI { get; private set; }
        public GameUI gameUI { get; private set; }
        public IEconomy economy { get; private set; }
        public Backend backend { get; private set; }
        /// <summary>
        /// The finish mediator reads the level's fastest race from this, and the upload of a
        /// complete finish may then update that race through TryUpdateFastestRace.
        /// </summary>
        public FastestRaceManager fastestRaceManager { get; private set; }
        SocialManager socialManager;
        public SphereManager sphereManager { get; private set; }
        public IGameplay gameplay { get; private set; }
        /// <summary>
        /// Paused when the finish is reached; its record is then taken and encoded into the race
        /// upload.
        /// </summary>
        public GameRecorder gameRecorder { get; private set; }
        public GameRecordPlayer gameRecordPlayer { get; private set; }
        public SoundController soundController { get; private set; }
        /// <summary>
        /// Every mediator's base constructor receives this, so it must be set before the first
        /// mediator is made.
        /// </summary>
        public MediatorManager mediatorManager { get; private set; }
        public ILevel level { get; private set; }
        public PlayTestController playtestUI { get; private set; }

        /// <summary>
        /// Last unlocked level and arena as seen at the previous check, and what that check found
        /// newly unlocked (-1 for nothing).
        /// </summary>
        public int lastUnlockedLevelID;
        public int justUnlockedLevelID;
        public int lastUnlockedEnvironment;
        public int justUnlockedEnvironment;

        /// <summary>
        /// Each setter simply overwrites, so a second call replaces the earlier reference.
        /// </summary>
        public void SetAnalyticsController(AnalyticsController analyticsController) { this.analyticsController = analyticsController; }
        public void SetUI(UI ui) { this.UI = ui; }
        public void SetMenuUI(MenuUI menuUI) { this.menuUI = menuUI; }
        public void SetGameUI(GameUI gameUI) { this.gameUI = gameUI; }
        public void SetEconomy(IEconomy economy) { this.economy = economy; }
        public void SetBackend(Backend backend) { this.backend = backend; }
        public void SetFastestRaceManager(FastestRaceManager fastestRaceManager) { this.fastestRaceManager = fastestRaceManager; }
        public void SetSocialManager(SocialManager socialManager) { this.socialManager = socialManager; }
        /// <summary>
        /// Stores into sphereManager; the method name differs from the property it fills.
        /// </summary>
        public void SetVisualSphereViewManager(SphereManager sphereManager) { this.sphereManager = sphereManager; }
        public void SetGameplay(IGameplay gameplay) { this.gameplay = gameplay; }
        public void SetGameRecorder(GameRecorder gameRecorder) { this.gameRecorder = gameRecorder; }
        public void SetGameRecordPlayer(GameRecordPlayer gameRecordPlayer) { this.gameRecordPlayer = gameRecordPlayer; }
        public void SetSoundController(SoundController soundController) { this.soundController = soundController; }
        public void SetMediatorManager(MediatorManager mediatorManager) { this.mediatorManager = mediatorManager; }
        public void SetLevel(ILevel level) { this.level = level; }
        public void SetPlaytestUI(PlayTestController playtestUI) { this.playtestUI = playtestUI; }
    }
}
