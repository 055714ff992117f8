/*
 * Decides whether interstitial and rewarded ads may play, plays them through Unity Ads, and
 * reports each outcome to one waiting caller. Every timing rule compares SessionManager's total
 * play time against marks kept in persistentAdData. Showing an interstitial restarts its interval.
 * Showing a rewarded ad restarts that placement's interval and pushes the earliest interstitial
 * time forward, as do resuming from background and AddInterstitialDelayForIAP. Remote settings
 * overwrite the stored intervals, switches and delays, and are saved when they arrive. The data is
 * also saved whenever the app goes to the background.
 */
using UnityEngine.Advertisements;
using UnityEngine;

/// <summary>
/// Static scheduler for interstitial and rewarded ads. All times are total play time from
/// Fenlano.SessionManager, compared against marks persisted in AdStorableData.
/// </summary>
public static class AdController
{
    public delegate void ShowAdCallback(ShowResult result);

    /// <summary>
    /// Unity Ads placement IDs passed to Advertisement.IsReady and Advertisement.Show; each
    /// placement enum value maps to exactly one of these strings in the switches below.
    /// </summary>
    const string InterstitialPlacementIdOnFinishLevel = "interstitial_OnFinishLevel";
    const string InterstitialPlacementIdOnRespawn = "interstitial_OnRespawn";
    const string InterstitialPlacementIdOnChangeScreen = "interstitial_OnChangeScreen";

    /// <summary>
    /// Rewarded placement IDs; ShowRewarded falls back to the low-energy ID when the placement
    /// matches no case.
    /// </summary>
    const string RewardedPlacementIdOnLowEnergy = "rewarded_LowEnergy";
    const string RewardedPlacementIdPVPExtraTry = "rewarded_PVPOneMoreTry";
    const string RewardedPlacementIdPVPTickets = "rewarded_PVPTickets";


    /// <summary>
    /// Single pending callback per ad kind: a second Show call before the first result arrives
    /// replaces it, so only the latest caller is notified, and the handler clears the slot after
    /// one call.
    /// </summary>
    static ShowAdCallback rewardedAdCallback;
    static ShowAdCallback interstitialAdCallback;

    /// <summary>
    /// Holds both the remotely tuned settings and the play-time marks of past shows; it is loaded
    /// in the static constructor before anything reads it.
    /// </summary>
    static AdStorableData persistentAdData = new AdStorableData();

    #region Remote Settings Constants
    /// <summary>
    /// Remote Settings keys read in RemoteSettingsUpdated and listed again there for the
    /// missing-key check, so a new key must be added in both places.
    /// </summary>
    const string InterstitialOnboardingLastUnlockedLevelKey = "Interstitial_OnboardingFinish_LastUnlockedLevel";
    const string InterstitialOnboardingTimeIntervalKey = "Interstitial_ShowTimeInterval_Onboarding";

    const string InterstitialOnFinishLevelPlacementKey = "Interstitial_OnFinishedLevel_IsEnabled";
    const string InterstitialOnFinishLevelTimeIntervalKey = "Interstitial_OnFinishedLevel_ShowTimeInterval";
    const string InterstitialOnRespawnPlacementKey = "Interstitial_OnRespawn_IsEnabled";
    const string InterstitialOnRespawnTimeIntervalKey = "Interstitial_OnRespawn_ShowTimeInterval";
    const string InterstitialOnChangeScreenPlacementKey = "Interstitial_OnChangeScreen_IsEnabled";
    const string InterstitialOnChangeScreenTimeIntervalKey = "Interstitial_OnChangeScreen_ShowTimeInterval";

    const string InterstitialDelayForBackgroundKey = "Interstitial_DelayForBackground";
    const string InterstitialDelayForRewardedKey = "Interstitial_DelayForRewarded";
    const string InterstitialDelayForIAPKey = "Interstitial_DelayForIAP";

    const string RewardedLowEnergyPlacementKey = "Rewarded_LowEnergy_IsEnabled";
    const string RewardedLowEnergyTimeIntervalKey = "Rewarded_LowEnergy_ShowTimeInterval";

    const string RewardedPVPTicketsPlacementKey = "Rewarded_PVP_Tickets_IsEnabled";
    const string RewardedPVPTicketsTimeIntervalKey = "Rewarded_PVP_Tickets_ShowTimeInterval";

    const string RewardedPVPExtraTryPlacementKey = "Rewarded_PVP_ExtraTry_IsEnabled";
    const string RewardedPVPExtraTryTimeIntervalKey = "Rewarded_PVP_ExtraTry_ShowTimeInterval";
    const string RewardedPVPExtraTryMaximumTimeDifferenceKey = "Rewarded_PVP_ExtraTry_ShowOnMaximumTimeDifference";
    #endregion


    /// <summary>
    /// Runs once, on first access to any member of the class. Load must come first because the
    /// background delay and the NotBefore mark it updates both come from the loaded data.
    /// </summary>
    static AdController()
    {
        persistentAdData.Load();
        addInterstitialDelayForAppBackground();
        Fenlano.SessionManager.OnApplicationEnteredBackground += SessionManager_OnApplicationEnteredBackground;
        Fenlano.SessionManager.OnApplicationResumed += SessionManager_OnApplicationResumed;
        RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler(RemoteSettingsUpdated);
        // Debug builds request remote settings at once instead of waiting for the normal refresh,
        // so RemoteSettingsUpdated fires early while testing.
        if (Debug.isDebugBuild)
        {
            RemoteSettings.ForceUpdate();
        }
    }

    /// <summary>
    /// Empty on purpose: calling it is enough to trigger the static constructor and so load data
    /// and hook the events at a chosen moment.
    /// </summary>
    public static void Init() { }

    #region Interstitial Functions
    /// <summary>
    /// An interstitial may show only if its placement is switched on, Unity Ads has it ready, and
    /// playTimeToInterstitial is zero or negative. A placement outside the three cases skips the
    /// first two checks and depends on timing alone.
    /// </summary>
    public static bool CanShowInterstitial(InterstitialAdPlacement placement, int lastUnlockedLevel)
    {
        bool display = true;
        switch (placement)
        {
            case InterstitialAdPlacement.ChangeScreen:
                display &= persistentAdData.InterstitialChangeScreenPlacementEnabled;
                display &= Advertisement.IsReady(InterstitialPlacementIdOnChangeScreen);
                break;
            case InterstitialAdPlacement.FinishLevel:
                display &= persistentAdData.InterstitialFinishLevelPlacementEnabled;
                display &= Advertisement.IsReady(InterstitialPlacementIdOnFinishLevel);
                break;
            case InterstitialAdPlacement.Respawn:
                display &= persistentAdData.InterstitialRespawnPlacementEnabled;
                display &= Advertisement.IsReady(InterstitialPlacementIdOnRespawn);
                break;
        }
        // The timing check runs even when display is already false, so the remaining time is
        // always available for the log line.
        float playTimeToShow = playTimeToInterstitial(placement, lastUnlockedLevel);
        if (playTimeToShow > 0f)
        {
            display = false;
        }
        logDebugMessage("Can Show Interstitial '" + placement + "':" + display
            + "\nTimeToInterstitial:" + playTimeToShow + " Last Unlocked:" + lastUnlockedLevel);
        return display;
    }
    /// <summary>
    /// With the default lastUnlockedLevel of 0, the onboarding interval applies whenever the remote
    /// onboarding threshold is 0 or more.
    /// </summary>
    public static void ShowInterstitial(InterstitialAdPlacement placement, AdController.ShowAdCallback callback, int lastUnlockedLevel = 0)
    {
        // The callback is stored before the check so that a refusal reaches the caller as
        // ShowResult.Failed through the same path as a real result.
        interstitialAdCallback = callback;
        if (!CanShowInterstitial(placement, lastUnlockedLevel))
        {
            HandleShowInterstitialResult(ShowResult.Failed);
            return;
        }
        if (Debug.isDebugBuild)
        {
            float playTimeToShow = playTimeToInterstitial(placement, lastUnlockedLevel);
            logDebugMessage("Show Interstitial!\nTimeToInterstitial before showing:" + playTimeToShow + " Last Unlocked:" + lastUnlockedLevel);
        }
        // The interval restarts when the ad is requested, not when it finishes, so a show that
        // later fails or is skipped still counts.
        persistentAdData.LastIntestitialShowTotalPlayTime = Fenlano.SessionManager.TotalPlayTime;
        persistentAdData.markForSaving();

        // Marks the session as being inside an interstitial.
        Fenlano.SessionManager.SetSessionStatus(Fenlano.GameSessionStatus.InterstitialAd);
        ShowOptions options = new ShowOptions
        {
            resultCallback = HandleShowInterstitialResult
        };
        switch (placement)
        {
            case InterstitialAdPlacement.ChangeScreen:
                Advertisement.Show(InterstitialPlacementIdOnChangeScreen, options);
                break;
            case InterstitialAdPlacement.FinishLevel:
                Advertisement.Show(InterstitialPlacementIdOnFinishLevel, options);
                break;
            case InterstitialAdPlacement.Respawn:
                Advertisement.Show(InterstitialPlacementIdOnRespawn, options);
                break;
        }

    }
    /// <summary>
    /// Public hook for purchases: pushes the earliest interstitial time out by the remote IAP
    /// delay.
    /// </summary>
    public static void AddInterstitialDelayForIAP()
    {
        setMinimumInterstitialDelay(persistentAdData.InterstitialDelayForIAP);
    }
    static void addInterstitialDelayForAppBackground()
    {
        setMinimumInterstitialDelay(persistentAdData.InterstitialDelayForAppBackground);
    }
    static void addInterstitialDelayForRewarded()
    {
        setMinimumInterstitialDelay(persistentAdData.InterstitialDelayForRewarded);
    }
    /// <summary>
    /// Moves InterstitialNotBefore only forward, so overlapping delays do not add up and the
    /// furthest one wins. Example: play time 200 and delay 30 give 230; if NotBefore is already 250
    /// nothing changes, and if it is 210 it becomes 230.
    /// </summary>
    static void setMinimumInterstitialDelay(float delay)
    {
        float delayedShowTime = delay + Fenlano.SessionManager.TotalPlayTime;
        if (persistentAdData.InterstitialNotBefore < delayedShowTime)
        {
            persistentAdData.InterstitialNotBefore = delayedShowTime;
            persistentAdData.markForSaving();
        }
    }
    /// <summary>
    /// Returns the seconds of play still to wait, and a value of zero or less means an interstitial
    /// is due. The next show time is the later of (last show + interval) and InterstitialNotBefore.
    /// Example: last show 100, interval 60, NotBefore 130, play time 150 gives max(160, 130) − 150
    /// = 10, so it is refused.
    /// </summary>
    static float playTimeToInterstitial(InterstitialAdPlacement placement, int lastUnlockedLevel)
    {
        float totalPlayTime = Fenlano.SessionManager.TotalPlayTime;
        // The finish-level interval is the default if the placement matches no case below.
        float timeInterval = persistentAdData.InterstitialFinishTimeInterval;
        // Players at or below the remote onboarding level use the onboarding interval for every
        // placement, whatever the placement's own interval is.
        if (lastUnlockedLevel <= persistentAdData.InterstitialFinishedOnboardingLastUnlockedLevel)
        {
            timeInterval = persistentAdData.InterstitialOnboardingTimeInterval;
            logDebugMessage("Interstitial is in onboarding mode!");
        }
        else
        {
            switch (placement)
            {
                case InterstitialAdPlacement.ChangeScreen:
                    timeInterval = persistentAdData.InterstitialChangeScreenTimeInterval;
                    break;
                case InterstitialAdPlacement.Respawn:
                    timeInterval = persistentAdData.InterstitialRespawnTimeInterval;
                    break;
                case InterstitialAdPlacement.FinishLevel:
                    timeInterval = persistentAdData.InterstitialFinishTimeInterval;
                    break;
            }
        }

        float nextShowTime = persistentAdData.LastIntestitialShowTotalPlayTime + timeInterval;
        nextShowTime = (nextShowTime > persistentAdData.InterstitialNotBefore) ? nextShowTime : persistentAdData.InterstitialNotBefore;
        float playTimeToShow = nextShowTime - totalPlayTime;
        logDebugMessage(string.Format("totalPlayTime = {0} interstitialTimeInterval = {1} \n LastIntestitialShowTotalPlayTime = {2} nextPlayTimeToShow = {3}", totalPlayTime, timeInterval, persistentAdData.LastIntestitialShowTotalPlayTime, nextShowTime));
        return playTimeToShow;
    }
    /// <summary>
    /// Used only for the debug log lines in the rewarded functions.
    /// </summary>
    static float playTimeSinceInterstitial()
    {
        return Fenlano.SessionManager.TotalPlayTime - persistentAdData.LastIntestitialShowTotalPlayTime;
    }
    /// <summary>
    /// Unity Ads calls this as the resultCallback, and ShowInterstitial also calls it directly for
    /// refusals. The callback is invoked once and then cleared.
    /// </summary>
    private static void HandleShowInterstitialResult(ShowResult result)
    {
        logDebugMessage("Interstitial " + result.ToString());
        if (interstitialAdCallback != null)
        {
            interstitialAdCallback(result);
            interstitialAdCallback = null;
        }
    }
    #endregion

    #region Rewarded Functions
    /// <summary>
    /// Same pattern as CanShowInterstitial: the placement switch and readiness checks, then the
    /// per-placement cooldown from playTimeToRewarded.
    /// </summary>
    public static bool CanShowRewarded(RewardedAdPlacement placement)
    {
        bool display = true;
        switch (placement)
        {
            case RewardedAdPlacement.LowEnergy:
                display &= persistentAdData.RewardedLowEnergyPlacementEnabled;
                display &= Advertisement.IsReady(RewardedPlacementIdOnLowEnergy);
                break;
            case RewardedAdPlacement.PVPExtraTry:
                display &= persistentAdData.RewardedPVPExtraTryPlacementEnabled;
                display &= Advertisement.IsReady(RewardedPlacementIdPVPExtraTry);
                break;
            case RewardedAdPlacement.PVPTicket:
                display &= persistentAdData.RewardedPVPTicketPlacementEnabled;
                display &= Advertisement.IsReady(RewardedPlacementIdPVPTickets);
                break;
        }
        // A remaining time of exactly 0 is allowed.
        display &= (playTimeToRewarded(placement) <= 0);

        if (Debug.isDebugBuild)
        {
            float playTimeSinceInterstitial = AdController.playTimeSinceInterstitial();
            logDebugMessage("Show Rewarded: " + display
                + "\nPlayTimeSinceInterstitial before showing Rewarded:" + playTimeSinceInterstitial
                + "\nTimeToRewarded before showing "+placement+" rewarded:" + playTimeToRewarded(placement));
        }
        return display;
    }
    /// <summary>
    /// In debug builds the log is written before the callback is stored, and CanShowRewarded below
    /// logs again.
    /// </summary>
    public static void ShowRewarded(RewardedAdPlacement placement, AdController.ShowAdCallback callback)
    {
        if (Debug.isDebugBuild)
        {
            float playTimeSinceInterstitial = AdController.playTimeSinceInterstitial();
            logDebugMessage("Show Rewarded!\nPlayTimeSinceInterstitial before showing Rewarded:" + playTimeSinceInterstitial
                + "\nTimeToRewarded before showing " + placement + " rewarded:" + playTimeToRewarded(placement));
        }

        rewardedAdCallback = callback;
        if (!CanShowRewarded(placement))
        {
            HandleShowRewardedResult(ShowResult.Failed);
            return;
        }
        // Before playing, the order is: set the session status, push back the next interstitial by
        // the rewarded delay, then stamp this placement's last-show time.
        Fenlano.SessionManager.SetSessionStatus(Fenlano.GameSessionStatus.RewardedAd);
        addInterstitialDelayForRewarded();
        string adPlacementString = RewardedPlacementIdOnLowEnergy;
        switch (placement)
        {
            case RewardedAdPlacement.LowEnergy:
                // Each placement has its own cooldown mark, so watching one rewarded placement
                // does not block the others.
                persistentAdData.LastRewardedLowEnergyShowTotalPlayTime = Fenlano.SessionManager.TotalPlayTime;
                adPlacementString = RewardedPlacementIdOnLowEnergy;
                break;
            case RewardedAdPlacement.PVPExtraTry:
                persistentAdData.LastRewardedPVPExtraTryShowTotalPlayTime = Fenlano.SessionManager.TotalPlayTime;
                adPlacementString = RewardedPlacementIdPVPExtraTry;
                break;
            case RewardedAdPlacement.PVPTicket:
                persistentAdData.LastRewardedPVPTicketsShowTotalPlayTime = Fenlano.SessionManager.TotalPlayTime;
                adPlacementString = RewardedPlacementIdPVPTickets;
                break;
        }
        persistentAdData.markForSaving();
        ShowOptions options = new ShowOptions
        {
            resultCallback = HandleShowRewardedResult
        };
        Advertisement.Show(adPlacementString, options);
    }

    /// <summary>
    /// Remaining cooldown = interval − (play time − last show). Example: interval 300, last show
    /// 1000, play time 1200 gives 300 − 200 = 100 seconds left. A placement matching no case
    /// returns 0 and so never blocks.
    /// </summary>
    static float playTimeToRewarded(RewardedAdPlacement placement)
    {
        float timeRemaining = 0;
        switch (placement)
        {
            case RewardedAdPlacement.LowEnergy:
                timeRemaining = (persistentAdData.RewardedLowEnergyTimeInterval - (Fenlano.SessionManager.TotalPlayTime - persistentAdData.LastRewardedLowEnergyShowTotalPlayTime));
                break;
            case RewardedAdPlacement.PVPExtraTry:
                timeRemaining = (persistentAdData.RewardedPVPExtraTryTimeInterval - (Fenlano.SessionManager.TotalPlayTime - persistentAdData.LastRewardedPVPExtraTryShowTotalPlayTime));
                break;
            case RewardedAdPlacement.PVPTicket:
                timeRemaining = (persistentAdData.RewardedPVPTicketsTimeInterval - (Fenlano.SessionManager.TotalPlayTime - persistentAdData.LastRewardedPVPTicketsShowTotalPlayTime));
                break;
        }
        return timeRemaining;

    }
    /// <summary>
    /// Mirrors HandleShowInterstitialResult for the rewarded slot; ShowRewarded also calls it with
    /// Failed when the checks refuse.
    /// </summary>
    private static void HandleShowRewardedResult(ShowResult result)
    {
        logDebugMessage("Rewarded " + result.ToString());
        if (rewardedAdCallback != null)
        {
            rewardedAdCallback(result);
            rewardedAdCallback = null;
        }
    }
    #endregion

    /// <summary>
    /// Clears the extra interstitial delay and backdates every last-show mark by its interval, so
    /// each rewarded cooldown is exactly 0. The interstitial is backdated by the onboarding
    /// interval, so it is due at once only while onboarding or when the placement interval is no
    /// longer than that. Nothing is saved here.
    /// </summary>
    public static void ResetDelays_DEBUG()
    {
        persistentAdData.InterstitialNotBefore = 0;
        persistentAdData.LastIntestitialShowTotalPlayTime = Fenlano.SessionManager.TotalPlayTime - persistentAdData.InterstitialOnboardingTimeInterval;
        persistentAdData.LastRewardedLowEnergyShowTotalPlayTime = Fenlano.SessionManager.TotalPlayTime - persistentAdData.RewardedLowEnergyTimeInterval;
        persistentAdData.LastRewardedPVPTicketsShowTotalPlayTime = Fenlano.SessionManager.TotalPlayTime - persistentAdData.RewardedPVPTicketsTimeInterval;
        persistentAdData.LastRewardedPVPExtraTryShowTotalPlayTime = Fenlano.SessionManager.TotalPlayTime - persistentAdData.RewardedPVPExtraTryTimeInterval;
    }

    #region Event Handlers
    /// <summary>
    /// Persists the marks and settings whenever the app leaves the foreground.
    /// </summary>
    static void SessionManager_OnApplicationEnteredBackground(Fenlano.GameSessionStatus sessionStatus)
    {
        persistentAdData.Save();
    }
    /// <summary>
    /// Each return from background holds interstitials back by the remote background delay.
    /// </summary>
    static void SessionManager_OnApplicationResumed(Fenlano.GameSessionStatus sessionStatus)
    {
        addInterstitialDelayForAppBackground();
    }
    static void logDebugMessage(string messageString)
    {
    }
    /// <summary>
    /// Each GetInt, GetBool or GetFloat passes the current stored value as its default, so a key
    /// absent from the remote set keeps its last known value instead of being reset.
    /// </summary>
    static void RemoteSettingsUpdated()
    {
        //Load Settings
        persistentAdData.InterstitialFinishedOnboardingLastUnlockedLevel = RemoteSettings.GetInt(InterstitialOnboardingLastUnlockedLevelKey, persistentAdData.InterstitialFinishedOnboardingLastUnlockedLevel);
        persistentAdData.InterstitialOnboardingTimeInterval = RemoteSettings.GetInt(InterstitialOnboardingTimeIntervalKey, persistentAdData.InterstitialOnboardingTimeInterval);
        persistentAdData.InterstitialFinishTimeInterval = RemoteSettings.GetInt(InterstitialOnFinishLevelTimeIntervalKey, persistentAdData.InterstitialFinishTimeInterval);
        persistentAdData.InterstitialRespawnTimeInterval = RemoteSettings.GetInt(InterstitialOnRespawnTimeIntervalKey, persistentAdData.InterstitialRespawnTimeInterval);
        persistentAdData.InterstitialChangeScreenTimeInterval = RemoteSettings.GetInt(InterstitialOnChangeScreenTimeIntervalKey, persistentAdData.InterstitialChangeScreenTimeInterval);
        persistentAdData.InterstitialDelayForRewarded = RemoteSettings.GetInt(InterstitialDelayForRewardedKey, persistentAdData.InterstitialDelayForRewarded);
        persistentAdData.InterstitialDelayForIAP = RemoteSettings.GetInt(InterstitialDelayForIAPKey, persistentAdData.InterstitialDelayForIAP);
        persistentAdData.InterstitialDelayForAppBackground = RemoteSettings.GetInt(InterstitialDelayForBackgroundKey, persistentAdData.InterstitialDelayForAppBackground);
        persistentAdData.InterstitialFinishLevelPlacementEnabled = RemoteSettings.GetBool(InterstitialOnFinishLevelPlacementKey, persistentAdData.InterstitialFinishLevelPlacementEnabled);
        persistentAdData.InterstitialRespawnPlacementEnabled = RemoteSettings.GetBool(InterstitialOnRespawnPlacementKey, persistentAdData.InterstitialRespawnPlacementEnabled);
        persistentAdData.InterstitialChangeScreenPlacementEnabled = RemoteSettings.GetBool(InterstitialOnChangeScreenPlacementKey, persistentAdData.InterstitialChangeScreenPlacementEnabled);

        persistentAdData.RewardedPVPExtraTryPlacementEnabled = RemoteSettings.GetBool(RewardedPVPExtraTryPlacementKey, persistentAdData.RewardedPVPExtraTryPlacementEnabled);
        persistentAdData.RewardedPVPExtraTryTimeInterval = RemoteSettings.GetInt(RewardedPVPExtraTryTimeIntervalKey, persistentAdData.RewardedPVPExtraTryTimeInterval);
        persistentAdData.RewardedPlacementPVPExtryTryMaximumTimeDifference = RemoteSettings.GetFloat(RewardedPVPExtraTryMaximumTimeDifferenceKey, persistentAdData.RewardedPlacementPVPExtryTryMaximumTimeDifference);

        persistentAdData.RewardedPVPTicketPlacementEnabled = RemoteSettings.GetBool(RewardedPVPTicketsPlacementKey, persistentAdData.RewardedPVPTicketPlacementEnabled);
        persistentAdData.RewardedPVPTicketsTimeInterval = RemoteSettings.GetInt(RewardedPVPTicketsTimeIntervalKey, persistentAdData.RewardedPVPTicketsTimeInterval);

        persistentAdData.RewardedLowEnergyPlacementEnabled = RemoteSettings.GetBool(RewardedLowEnergyPlacementKey, persistentAdData.RewardedLowEnergyPlacementEnabled);
        persistentAdData.RewardedLowEnergyTimeInterval = RemoteSettings.GetInt(RewardedLowEnergyTimeIntervalKey, persistentAdData.RewardedLowEnergyTimeInterval);

        // The key list is only checked for missing entries to log. It does not change any value.
        string[] keys = RemoteSettings.GetKeys();
        string[] validKeys = new string[] { InterstitialOnboardingLastUnlockedLevelKey ,
            InterstitialOnFinishLevelTimeIntervalKey,InterstitialOnRespawnTimeIntervalKey,
            InterstitialOnChangeScreenTimeIntervalKey,InterstitialOnboardingTimeIntervalKey,
            InterstitialDelayForRewardedKey,InterstitialDelayForIAPKey,InterstitialDelayForBackgroundKey,
            InterstitialOnFinishLevelPlacementKey,InterstitialOnRespawnPlacementKey,InterstitialOnChangeScreenPlacementKey,
            RewardedPVPExtraTryPlacementKey,RewardedPVPExtraTryTimeIntervalKey,RewardedPVPExtraTryMaximumTimeDifferenceKey,
            RewardedPVPTicketsPlacementKey,RewardedPVPTicketsTimeIntervalKey,
            RewardedLowEnergyPlacementKey,RewardedLowEnergyTimeIntervalKey
        };
        for (int index = 0; index < validKeys.Length; index++)
        {
            if (!RemoteSettings.HasKey(validKeys[index]))
            {
                logDebugMessage("missing key "+validKeys[index]);
            }
        }

        logDebugMessage("Remote Settings Updated and saving!");
        // Saves straight away so that fetched values survive a restart even if the app is never
        // backgrounded.
        persistentAdData.Save();
    }
    #endregion
}
