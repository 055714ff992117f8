using System.Linq;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job05MapTests : WorldTest
    {
        /// <summary>
        /// After start the map shows level 1 unlocked and highlighted, level 2 unlocked but unplayed
        /// (lock), levels of a closed arena grey; pressing level 1 opens its details, pressing level 2
        /// the locked-level window.
        /// </summary>
        [Fact]
        public void MapShowsLevelStatesAndSelectionOpensTheRightWindow()
        {
            SharedData shared = World.Shared(World.Machine(World.Boot()));
            MenuUI menu = shared.menuUI;
            Map map = menu.mapScreen.map;
            World.WireHotspots(map);
            LevelSelector level1 = map.levelSelectors[1], level2 = map.levelSelectors[2];
            LevelSelector closed = map.levelSelectors.Last(l => l != null);
            Assert.DoesNotContain(shared.economy.GetLevelSettings(closed.GetLevelID()).environment, shared.economy.GetOpenedEnvironments());

            Assert.Equal("spriteBlue", level1.backgroundImage.sprite.name);
            Assert.False(level1.lockImage.gameObject.activeSelf);
            Assert.True(level1.starsDisplay.gameObject.activeSelf);
            Assert.Equal("spriteDarkBlue", level2.backgroundImage.sprite.name);
            Assert.True(level2.lockImage.gameObject.activeSelf);
            Assert.Equal("spriteGrey", closed.backgroundImage.sprite.name);
            Assert.False(closed.lockImage.gameObject.activeSelf);

            // Level 1 has no best time yet: it pulses up to 1.25 scale in each 1.3 s loop; level 2 does not.
            Assert.InRange(MaxScaleOverOneLoop(level1), 1.2f, 1.25f);
            Assert.Equal(1f, MaxScaleOverOneLoop(level2), 3);

            level1.hotspotButton.onClick.Invoke();
            Assert.True(menu.levelDetailsWindow.isVisible);
            Assert.True(menu.levelDetailsWindow.gameObject.activeSelf);
            Assert.Equal(GameSessionStatus.LevelInfo, SessionManager.CurrentSessionStatus);
            Assert.Equal("Level 1", menu.levelDetailsWindow.titleField.text);
            Assert.False(menu.lockedLevelWindow.isVisible);
            menu.levelDetailsWindow.backButton.button.onClick.Invoke();

            level2.hotspotButton.onClick.Invoke();
            Assert.True(menu.lockedLevelWindow.isVisible);
            menu.lockedLevelWindow.buttonOk.button.onClick.Invoke();
            Assert.False(menu.lockedLevelWindow.isVisible);
            AssertNoExceptions();
        }

        static float MaxScaleOverOneLoop(LevelSelector selector)
        {
            float max = 0;
            for (float t = 0; t < 1.4f; t += 1 / 60f)
            {
                EngineLoop.RunFrame();
                max = Mathf.Max(max, selector.backgroundImage.rectTransform.localScale.x);
            }
            return max;
        }

        /// <summary>
        /// Back on the map after a level (first case) or an arena (second case) was unlocked, the
        /// selector first shows its before-unlock look and the map takes no input; when the
        /// animation ends the real state is back, input returns and the highlight starts.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReturningAfterAnUnlockAnimatesItThenHighlights(bool arena)
        {
            StateMachine sm = World.Machine(World.Boot());
            SharedData shared = World.Shared(sm);
            MapScreen mapScreen = shared.menuUI.mapScreen;
            LevelSelector level1 = mapScreen.map.levelSelectors[1];
            EngineLoop.RunFrames(30);

            // As StateGame.Quit returns to the menu, with the last check made before the unlock.
            if (arena) shared.lastUnlockedEnvironment = 0; else shared.lastUnlockedLevelID = 0;
            sm.ChangeState(typeof(StateMenu), true);
            shared.menuUI.GoToMap();
            Assert.Equal(arena ? -1 : 1, shared.justUnlockedLevelID);
            Assert.Equal(arena ? 1 : -1, shared.justUnlockedEnvironment);

            EngineLoop.RunFrames(Mathf.CeilToInt(0.3f * 60));
            // Before the swap: grey for a just-opened arena, dark blue with the lock for a level.
            Assert.Equal(arena ? "spriteGrey" : "spriteDarkBlue", level1.backgroundImage.sprite.name);
            Assert.Equal(!arena, level1.lockImage.gameObject.activeSelf);

            EngineLoop.RunFrames(Mathf.CeilToInt(2.5f * 60));
            Assert.Equal("spriteBlue", level1.backgroundImage.sprite.name);
            Assert.False(level1.lockImage.gameObject.activeSelf);
            Assert.True(shared.UI.interactable);
            // The highlight loop is running again.
            Assert.InRange(MaxScaleOverOneLoop(level1), 1.2f, 1.25f);
            AssertNoExceptions();
        }
    }
}
