/*
 * Lists A/B test segments, grouped by experiment: onboarding, controls, help, ads, level design,
 * level version 7, no shortcuts and PostXDevicesAuthorization. Each group opens with its
 * NotSegmented member, and IEconomy.Init takes one of these segments.
 */
namespace Fenlano
{
    public enum ABTestSegments
    {
        /// <summary>
        /// Values are implicit and run from 0 upward, so inserting a member shifts the numbers of
        /// every member after it.
        /// </summary>
        OnboardingNotSegmented,
        OnboardingLowHandling,
        OnboardingPvPChallenge,
        OnboardingNewLevels,
        ControlsNotSegmented,
        ControlsOld,
        ControlsNew,
        HelpNotSegmented,
        HelpAutoYes,
        HelpAutoNo,
        AdsNotSegmented,
        AdsYes,
        AdsNo,
        AdsLater,
        LevelDesign_NotSegmented,
        LevelDesign_Old,
        LevelDesign_New,
        LevelVersion7_NotSegmented,
        LevelVersion7_NewUsers,
        NoShortcuts_NotSegmented,
        NoShortcuts_NewUsers,
        PostXDevicesAuthorization_NotSegmented,
    }
}
