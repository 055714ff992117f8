/*
 * Exercises SoundController through the calls the game states make and reads the results back from
 * audio sources and the mixer. RegisterSoundConfiguration puts a configuration asset under the
 * resource path the controller loads, so it runs before every SoundController.Init, including
 * after EngineLoop.Reset. The tests cover volume sliders and their storage, the background music
 * states, level sound emitters, and the sphere's rolling, engine and collision sounds. Mixer
 * parameters are read with GetFloat, and the frame counts given to RunFrames let fades and
 * transitions finish.
 */
using System.Linq;
using Fenlano;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Fenlano.Tests
{
    public class Job18SoundTests : EngineTest
    {
        /// <summary>
        /// A one-second mono clip at 44100 Hz. Only its identity matters, since sources are found
        /// by comparing clip references.
        /// </summary>
        static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

        // The SoundConfigurationHolder_1 asset SoundController.Configure loads: one mixer behind the
        // music group, a straight 0..1 volume curve and the clips the menu loops and one-shots use.
        static SoundConfigurationHolder RegisterSoundConfiguration()
        {
            // Every group shares this one mixer, which is why Mixer can read any parameter through
            // musicGroup.
            var mixer = new AudioMixer("Main");
            var holder = new SoundConfigurationHolder
            {
                musicGroup = new AudioMixerGroup(mixer, "Music"),
                menuGroup = new AudioMixerGroup(mixer, "Menu"),
                pickupsGroup = new AudioMixerGroup(mixer, "Pickups"),
                actorsGroup = new AudioMixerGroup(mixer, "Actors"),
                ballGroup = new AudioMixerGroup(mixer, "Ball"),
                VolumeMenuCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)),
                MenuLoopSound = Clip("menu"), MenuLoopSoundVolume = 0.8f,
                MapSoundLoop = Clip("map"), MapSoundLoopVolume = 0.6f,
                GarageSoundLoop = Clip("garage"), GarageSoundLoopVolume = 0.7f,
                PVPSoundLoop = Clip("pvp"),
            };
            // A registration after a Reset gives a fresh holder, whose new mixer holds no values
            // until Init writes them.
            Resources.AddAsset("Prefabs/_Sound/SoundConfigurationHolder_1", holder);
            return holder;
        }

        static float Mixer(SoundConfigurationHolder holder, string name)
        {
            // GetFloat returning false means the controller never wrote that parameter, so the
            // assertion fails with its name instead of yielding a default.
            Assert.True(holder.musicGroup.audioMixer.GetFloat(name, out float value), name + " never set");
            return value;
        }

        [Fact]
        public void VolumeSlidersReachMixerThroughCurve_AndAreStoredOnBackground()
        {
            Job20SessionTests.LoadSessionManager();
            var holder = RegisterSoundConfiguration();
            SoundController sound = SoundController.Init();
            // The same default maps to 5 dB for effects and -14 dB for music, so each channel has
            // its own range. At volume 0.5 they give -37.5 and -47.
            Assert.Equal(5f, Mixer(holder, "SoundFXVolume"), 3);      // stored defaults of 1
            Assert.Equal(-14f, Mixer(holder, "MusicVolume"), 3);

            // As StateMenu/StateGame join the settings and pause screens to the controller.
            var go = new GameObject("SoundVolumes");
            // The screen's fields are wired while its object is inactive, so they are in place
            // when it is enabled.
            go.SetActive(false);
            var screen = go.AddComponent<SoundVolumesScreen>();
            Job19WindowsTests.WireVolumes(screen);
            go.SetActive(true);
            // The listeners send slider changes to the controller's properties, which write the
            // mixer; SetVolumes then shows the current values on the sliders.
            screen.SetVolumeListeners(v => sound.SoundVolume = v, v => sound.MusicVolume = v);
            screen.SetVolumes(sound.SoundVolume, sound.MusicVolume);

            screen.sliderSound.value = 0.55f;                           // volume 0.5
            Assert.Equal(0.5f, sound.SoundVolume, 4);
            Assert.Equal(-37.5f, Mixer(holder, "SoundFXVolume"), 2);
            screen.sliderMusic.value = 0.55f;
            Assert.Equal(-47f, Mixer(holder, "MusicVolume"), 2);
            screen.sliderSound.value = 0f;                              // clamped to the visible sliver
            Assert.Equal(0.1f, screen.sliderSound.value, 4);
            // Volume 0 at the slider's floor writes -80, the same value a mute writes.
            Assert.Equal(-80f, Mixer(holder, "SoundFXVolume"), 2);
            // The effects slider is moved back first, so the mute below is checked on music alone.
            screen.sliderSound.value = 0.55f;
            screen.buttonMusic.button.onClick.Invoke();                 // mute music
            Assert.Equal(0f, sound.MusicVolume, 4);
            Assert.Equal(-80f, Mixer(holder, "MusicVolume"), 2);

            EngineLoop.PauseApplication(true);                          // saved on going to background

            EngineLoop.Reset(dataPath);                                 // next launch
            var holder2 = RegisterSoundConfiguration();
            SoundController.Init();
            // The values saved on pause are read back by the new Init: effects keep 0.5 and music
            // keeps its muted 0.
            Assert.Equal(-37.5f, Mixer(holder2, "SoundFXVolume"), 2);
            Assert.Equal(-80f, Mixer(holder2, "MusicVolume"), 2);
        }

        [Fact]
        public void MusicStatesCrossfadeMenuLoops_GameplayStopsThem_MuteMusicToggles()
        {
            var holder = RegisterSoundConfiguration();
            SoundController sound = SoundController.Init();
            // Init leaves the menu loops as AudioSources on the controller, each told apart by its
            // clip.
            var sources = sound.GetComponents<AudioSource>();
            AudioSource menu = sources.Single(s => s.clip == holder.MenuLoopSound);
            AudioSource map = sources.Single(s => s.clip == holder.MapSoundLoop);
            AudioSource garage = sources.Single(s => s.clip == holder.GarageSoundLoop);

            sound.SetBackgroundMusicState(BackgroundMusicState.Map);
            // 40 frames let the crossfade settle. All three menu loops keep playing and only their
            // volumes change.
            EngineLoop.RunFrames(40);
            Assert.True(menu.isPlaying && map.isPlaying && garage.isPlaying);
            Assert.Equal(0.8f, menu.volume, 3);
            Assert.Equal(0.6f, map.volume, 3);
            // Garage is playing but silent: a state is reached through volumes, with the active
            // loop at its configured volume.
            Assert.Equal(0f, garage.volume, 3);

            sound.SetBackgroundMusicState(BackgroundMusicState.Garage);
            EngineLoop.RunFrames(40);
            Assert.Equal(0f, map.volume, 3);
            Assert.Equal(0.7f, garage.volume, 3);
            sound.SetBackgroundMusicState(BackgroundMusicState.Garage);  // same state: nothing restarts
            Assert.Equal(0.7f, garage.volume, 3);

            // Back to the map before gameplay's fade-out ends: the map music plays on.
            sound.SetBackgroundMusicState(BackgroundMusicState.Gameplay);
            EngineLoop.RunFrames(10);
            sound.SetBackgroundMusicState(BackgroundMusicState.Map);
            EngineLoop.RunFrames(40);
            Assert.True(menu.isPlaying && map.isPlaying);
            Assert.Equal(0.8f, menu.volume, 3);
            Assert.Equal(0.6f, map.volume, 3);

            sound.SetBackgroundMusicState(BackgroundMusicState.Gameplay);
            EngineLoop.RunFrames(40);
            // Once gameplay's fade completes, every menu loop is stopped, not only silenced.
            Assert.False(menu.isPlaying || map.isPlaying || garage.isPlaying);

            sound.MusicVolume = 0.5f;                                   // -47 dB
            // MuteMusic toggles: the first call writes -80, and the second restores the -47 of the
            // 0.5 set just before.
            sound.MuteMusic();
            Assert.Equal(-80f, Mixer(holder, "MusicVolume"), 2);
            sound.MuteMusic();
            Assert.Equal(-47f, Mixer(holder, "MusicVolume"), 2);

            // A second Init replaces the controller, keeping one listener in the scene.
            SoundController.Init();
            Assert.Single(Object.FindObjectsOfType<AudioListener>());
        }

        [Fact]
        public void LevelInitConfiguresEmitters_SoundOnlyAfterLevelStart()
        {
            var holder = RegisterSoundConfiguration();
            // One holder serves both emitter types. PlatformLoopVolume 1 makes the hover volume
            // equal the speed factor alone.
            var sounds = new SoundEmitterSoundsHolder { PlatformLoopClip = Clip("hover"), CollisionClip = Clip("hit"), PlatformLoopVolume = 1f };
            Resources.AddAsset("Prefabs/_Sound/SoundEmitterSoundsHolder_MovingPlatform", sounds);
            Resources.AddAsset("Prefabs/_Sound/SoundEmitterSoundsHolder_Trampoline", sounds);
            SoundController sound = SoundController.Init();

            var platform = new GameObject("Platform");
            // A kinematic body gives the platform a velocity that the emitter reads for its loop
            // volume.
            platform.AddComponent<Rigidbody>().isKinematic = true;
            var hover = platform.AddComponent<SoundEmitter>();
            hover.type = SoundEmitterType.MovingPlatform;
            var trampoline = new GameObject("Trampoline").AddComponent<SoundEmitter>();
            trampoline.type = SoundEmitterType.Trampoline;

            // As StateGame joins the level to the controller.
            var level = new GameObject("Level").AddComponent<Level>();
            // The handler is attached between PrepareForGame and Init, in the order StateGame
            // uses, and four frames let the emitters be set up.
            level.PrepareForGame();
            level.OnSoundEmitterCreated += sound.OnSoundEmitterCreated;
            level.Init();
            EngineLoop.RunFrames(4);

            AudioSource hoverSource = platform.GetComponent<AudioSource>();
            Assert.Same(sounds.PlatformLoopClip, hoverSource.clip);
            // Both emitters route to the configuration holder's actors group.
            Assert.Same(holder.actorsGroup, hoverSource.outputAudioMixerGroup);
            AudioSource hitSource = trampoline.GetComponent<AudioSource>();
            Assert.Same(holder.actorsGroup, hitSource.outputAudioMixerGroup);

            platform.GetComponent<Rigidbody>().velocity = new Vector3(0.5f, 0, 0);   // 0.25 * PlatformLoopVolume
            trampoline.HandleTrigger();
            Assert.False(hitSource.isPlaying);                      // silent before the start
            EngineLoop.RunFrames(60);
            // A second of frames with the platform moving still leaves the loop at 0 while the
            // level has not started.
            Assert.Equal(0f, hoverSource.volume);

            level.StartLevel();
            trampoline.HandleTrigger();
            Assert.True(hitSource.isPlaying);
            EngineLoop.RunFrames(60);
            // After StartLevel the same 0.5 speed gives 0.25 * 1 = 0.25.
            Assert.Equal(0.25f, hoverSource.volume, 2);

            // ResetLevel silences the hover loop again within one frame.
            level.ResetLevel();
            EngineLoop.RunFrame();
            Assert.Equal(0f, hoverSource.volume);
        }

        [Fact]
        public void SphereSoundsFollowSpeed_PauseMutes_CollisionsScaleWithImpact()
        {
            var holder = RegisterSoundConfiguration();
            // Curves flat at 1 keep curve factors out of the expected numbers below.
            var flat = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
            var sphere = new SphereSoundsHolder
            {
                RollingLoop = Clip("roll"), EngineLoop = Clip("engine"), GroundCollision = Clip("ground"),
                VelocityToPitch = flat, VelocityToVolume = flat, AccelerationToAccelerationVolume = flat,
                RollingVolume = 0.5f, MaxCollisionVolume = 0.5f,
            };
            Resources.AddAsset("Prefabs/_Sound/SphereSounds_Hornet", sphere);
            var gameplay = new GameObject("Gameplay").AddComponent<Gameplay>();
            gameplay.cameraOperator = new GameObject("CameraOperator").AddComponent<CameraOperator>();
            var target = new GameObject("Target").AddComponent<FenlanoTarget>();

            // As StateLoading and StateGame drive the controller into a run.
            SoundController sound = SoundController.Init();
            sound.SetFenlanoTarget(target);
            sound.PrepareForSphere((int)FenlanoSphereModels.Hornet);
            sound.SetTopSpeed(20f);
            sound.EnterLevel();
            var sources = sound.GetComponents<AudioSource>();
            AudioSource rolling = sources.Single(s => s.clip == sphere.RollingLoop);
            AudioSource engine = sources.Single(s => s.clip == sphere.EngineLoop);
            AudioSource ground = sources.Single(s => s.clip == sphere.GroundCollision);
            Assert.True(engine.isPlaying);

            // A 60-second music clip with one start point at 12.5 s. PrepareForEnvironment(1)
            // loads the holder registered under EnvironmentsSounds_1.
            var environment = new EnvironmentSoundsHolder { MusicLoop = AudioClip.Create("music", 44100 * 60, 1, 44100, false), MusicStartPoints = new[] { 12.5f } };
            Resources.AddAsset("Prefabs/_Sound/EnvironmentsSounds_1", environment);
            sound.PrepareForEnvironment(1);
            AudioSource music = sound.GetComponents<AudioSource>().Single(s => s.clip == environment.MusicLoop);

            target.stateAir = FenlanoTarget.StatesAir.GROUND;
            target.relativeVelocityMagnitude = 10f;                  // half of top speed
            sound.OnSphereStartMoving();
            Assert.Equal(12.5f, music.time, 2);                      // the music starts from the environment's start point
            EngineLoop.RunFrames(3);
            Assert.True(rolling.isPlaying);
            // Speed ratio 10 / 20 = 0.5 gives (0.5 * 0.9 + 0.1) * RollingVolume 0.5 = 0.275.
            Assert.Equal((0.5f * 0.9f + 0.1f) * 0.5f, rolling.volume, 3);
            // For the same ratio, pitch is 0.5 * 0.5 + 0.4 = 0.65.
            Assert.Equal(0.5f * 0.5f + 0.4f, rolling.pitch, 3);

            // Pause zeroes both the rolling and engine volumes, and resume brings rolling back to
            // the 0.275 worked out above.
            sound.OnPause();
            Assert.Equal(0f, rolling.volume);
            Assert.Equal(0f, engine.volume);
            sound.OnResume();
            Assert.Equal(0.275f, rolling.volume, 3);

            // 10 units/s into the surface gives 0.5; plain surfaces play 1.2 times louder.
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            // One contact with an upward normal, hit at 10 units/s along it.
            var hit = new Collision { collider = wall, relativeVelocity = new Vector3(0, 10, 0), contacts = new[] { new ContactPoint(Vector3.zero, Vector3.up) } };
            sound.OnSphereCollision(hit);
            Assert.True(ground.isPlaying);
            // On a plain wall the 0.5 impact becomes 0.5 * 1.2 = 0.6, times MaxCollisionVolume 0.5
            // gives 0.3.
            Assert.Equal(0.6f * 0.5f, ground.volume, 3);
            // With a SoundEmitter on the wall the 1.2 factor is gone: 0.5 * 0.5 = 0.25.
            wall.gameObject.AddComponent<SoundEmitter>();
            sound.OnSphereCollision(hit);
            Assert.Equal(0.5f * 0.5f, ground.volume, 3);
            // Stopped first, so the check below reflects only the soft hit.
            ground.Stop();
            hit.relativeVelocity = new Vector3(0, 0.5f, 0);          // 0.025: under the floor
            sound.OnSphereCollision(hit);
            Assert.False(ground.isPlaying);

            // ExitLevel stops both the engine loop and the rolling loop.
            sound.ExitLevel();
            Assert.False(rolling.isPlaying || engine.isPlaying);
        }
    }
}
