/*
 * Lists onboarding actions: app start and load, auto help, the LevelX steps from info through
 * play, watch, exit and quit, and a sphere unlock. Values are implicit.
 */
namespace Fenlano
{
    public enum OnboardingActionType
    {
        AppStarted,
        AppLoaded,
        AutoHelp,
        LevelXInfo,
        LevelXSelectSphere,
        LevelXLoaded,
        LevelXStarted,
        LevelXFinish,
        LevelXFinishScreen,
        LevelXMap,
        LevelXPlayAgain,
        LevelXWatch,
        LevelXExit,
        LevelXQuitApp,
        SphereUnlocked
    }
}
