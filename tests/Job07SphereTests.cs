using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Fenlano.Tests
{
    public class Job07SphereTests : WorldTest
    {
        SharedData shared;
        StateMachine sm;

        /// <summary>Starts the game, waits for the map and presses Play in the level details.</summary>
        SelectCurrentSphereWindow OpenSphereChoice(int levelID)
        {
            sm = World.Machine(World.Boot());
            shared = World.Shared(sm);
            World.ChooseLevel(shared, levelID, false);
            return shared.menuUI.selectCurrentSphereWindow;
        }

        static SelectCurrentSphereCarouselItem Item(SelectCurrentSphereWindow w, int i)
        {
            return (SelectCurrentSphereCarouselItem)w.carousel.GetItem(i);
        }

        /// <summary>
        /// Play in the level details opens the sphere choice with one carousel item per sphere slot
        /// (the owned first sphere available, the rest locked with their unlock level), the sliders
        /// on its stats; Select starts the level, where SphereManager builds that model's view with
        /// the view class and parts FenlanoSphereDetails names.
        /// </summary>
        [Fact]
        public void ChoosingTheSphereStartsTheLevelWithItsView()
        {
            SelectCurrentSphereWindow window = OpenSphereChoice(1);
            FenlanoSphereData[] progression = EconomyConfig.fenlanoSpheresProgression;

            Assert.True(window.isVisible);
            Assert.Equal(GameSessionStatus.SelectSphere, SessionManager.CurrentSessionStatus);
            Assert.Equal(0, shared.economy.GetSelectedSphereSlotIndex());
            Assert.Equal(0, window.carousel.GetIndex());
            for (int i = 0; i < progression.Length; i++)
            {
                var item = Item(window, i);
                Assert.Equal(FenlanoSphereDetails.GetName(progression[i].model), item.titleLabel.text);
                Assert.Equal(progression[i].model.ToString(), item.sphereImage.sprite.name);
                Assert.Equal(i > 0, item.descriptionLabel.gameObject.activeSelf);
                if (i > 0) Assert.Contains("Level " + EconomyConfig.fenlanoSpheresUnlockLevels[i], item.descriptionLabel.text);
            }
            Assert.Equal(Mathf.Lerp(0.07f, 1, progression[0].topSpeed), window.sliderTopSpeed.value, 4);
            Assert.Equal(Mathf.Lerp(0.07f, 1, progression[0].handling), window.sliderHandling.value, 4);

            // An instant jump drops the spring of a step, so the item stays where it was put.
            EngineLoop.RunFrame();
            window.carousel.GoRight();
            window.carousel.SetIndex(0);
            float centred = Item(window, 0).rectTransform.anchoredPosition.x;
            EngineLoop.RunFrames(60);
            Assert.Equal(centred, Item(window, 0).rectTransform.anchoredPosition.x, 2);

            // A locked sphere cannot be chosen: Select recentres on the owned one.
            window.carousel.SetIndex(3);
            window.selectButton.button.onClick.Invoke();
            Assert.True(window.isVisible);
            Assert.Equal(0, window.carousel.GetIndex());

            window.selectButton.button.onClick.Invoke();
            Assert.False(window.isVisible);
            EngineLoop.RunFrames(30);
            Assert.IsType<StateGame>(sm.CurrentState);

            FenlanoSphereModels model = progression[0].model;
            VisualSphereView view = shared.sphereManager.GetViewByIndex(0);
            Assert.IsType(FenlanoSphereDetails.GetDetails(model).viewType, view);
            Assert.Equal(FenlanoSphereDetails.GetName(model), view.name);
            SlotInfoVO slot = shared.economy.GetSlotInfo(progression[0]);
            Assert.Equal(model + "_Tire_" + slot.visualInfo.tireLevel, view.tirePart.name);
            Assert.Equal(model + "_Body_" + slot.visualInfo.bodyLevel, view.bodyPart.name);
            Assert.Equal(model + "_Core_" + slot.visualInfo.coreLevel, view.corePart.name);
            Assert.Same(view.tiltContainer.transform, view.bodyPart.transform.parent);
            Assert.Same(view.spinContainer.transform, view.tirePart.transform.parent);
            AssertNoExceptions();
        }

        /// <summary>
        /// With level 6 reached, Play unlocks the second sphere: the carousel starts on the old
        /// sphere with the new one shown locked, then moves to it and plays its unlock.
        /// </summary>
        [Fact]
        public void ASphereUnlockedByProgressIsRevealedInTheCarousel()
        {
            File.WriteAllText(Path.Combine(dataPath, "UserInventory.json"),
                "{\"adsRemoved\":false,\"playerName\":\"Ann\",\"lastUsedSphereIndex\":0,\"spheresCount\":1,\"serializedLevelData\":[" +
                string.Join(",", Enumerable.Range(1, 6).Select(i => "{\"levelVersion\":1,\"stars\":1,\"bestTime\":" + (i < 6 ? 99000 : 0) + ",\"levelID\":" + i + "}")) + "]}");

            SelectCurrentSphereWindow window = OpenSphereChoice(6);

            Assert.Equal(1, shared.economy.GetSelectedSphereSlotIndex());
            Assert.Equal(0, window.carousel.GetIndex());
            Assert.True(Item(window, 1).descriptionLabel.gameObject.activeSelf);
            Assert.NotEqual(Color.white, Item(window, 1).sphereImage.color);
            EngineLoop.RunFrames(Mathf.CeilToInt(0.5f * 60));
            Assert.Equal(1, window.carousel.GetIndex());
            Assert.Equal(Mathf.Lerp(0.07f, 1, EconomyConfig.fenlanoSpheresProgression[1].topSpeed), window.sliderTopSpeed.value, 4);
            EngineLoop.RunFrames(Mathf.CeilToInt(2f * 60));
            Assert.Equal(0f, Item(window, 1).descriptionLabel.color.a, 3);
            Assert.Equal(Color.white, Item(window, 1).sphereImage.color);
            Assert.Equal(Vector3.one, Item(window, 1).sphereImage.rectTransform.localScale);
            AssertNoExceptions();
        }
    }
}
