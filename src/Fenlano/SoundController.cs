/*
 * Builds a single audio object that owns every level, menu and UI audio source, routes them into
 * mixer groups taken from a configuration asset, and forwards sphere events to a
 * SphereSoundController on the same GameObject. Init replaces any existing object, then Configure
 * builds everything in a fixed order: stored volumes, the UI click source, the sphere controller,
 * the level and menu sources, and finally the event subscriptions. Gameplay code drives it through
 * the public On and Prepare calls, while UI feedback arrives through static UI events. The four
 * menu loops play together and are crossfaded only by volume with DOTween. Level music is shared
 * with the sphere controller and starts at one of the environment's predefined start points.
 * Volumes persist through SoundStorableData, which is saved when the session goes to background.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;


namespace Fenlano {
    public class SoundController : MonoBehaviour {

        /// <summary>
        /// Added to this same GameObject by Configure; most gameplay calls below are only forwarded
        /// to it, so it must exist before any of them run.
        /// </summary>
        private SphereSoundController currentSphereSoundController;

        /// <summary>
        /// Holds the two user volume sliders, read and written by the volume properties and saved
        /// when the session enters background.
        /// </summary>
        SoundStorableData persistentSoundData;

        /// <summary>
        /// Last state passed to SetBackgroundMusicState; switchBackgroundMusic compares against it
        /// to choose which loop fades in and which fades out.
        /// </summary>
        private BackgroundMusicState currentBackgroundMusicState;


        private AudioListener audioListener;

        /// <summary>
        /// Level music; its clip comes from the current environment holder, and the same source is
        /// handed to the sphere controller in ConfigureEnvironment.
        /// </summary>
        private AudioSource musicLoopSource;
        private AudioSource checkpointSource;
        private AudioSource spawnpointSource;
        private AudioSource keyWindowOpenSource;
        private AudioSource finishSource;
        private AudioSource pickupsWindowCloseSource;

        /// <summary>
        /// These four menu loops are started and stopped together; which one is heard is chosen
        /// only by fading its volume.
        /// </summary>
        private AudioSource pVPBackgroundSource;
        private AudioSource mapBackgroundSource;
        private AudioSource garageBackgroundSource;
        private AudioSource menuBackgroundLoopSource;

        private SoundConfigurationHolder soundConfigurationHolder;
        private EnvironmentSoundsHolder currentEnvironmentSoundsHolder;
        /// <summary>
        /// Index into the current environment's MusicStartPoints, kept between calls so the
        /// sequential mode can step on to the next start point.
        /// </summary>
        int offsetIndex;

        /// <summary>
        /// Shared source for UI one-shots; created in ConfigureUI, before the UI events are
        /// subscribed.
        /// </summary>
        private AudioSource clickSource;
        /// <summary>
        /// Length in seconds of every menu-loop fade, in and out.
        /// </summary>
        float menuBackgroundSoundfadeInOutDuration = .5f;

        /// <summary>
        /// Mixer value the next MuteMusic call writes; starting at -80 dB means the first call
        /// mutes and stores the level it replaced.
        /// </summary>
        float previousMusicVolume = -80f;
        /// <summary>
        /// Destroying the old object immediately, not at frame end, runs its OnDestroy and drops
        /// its static event subscriptions before the new instance registers its own.
        /// GameObject.Find only sees active objects.
        /// </summary>
        public static SoundController Init() {
            GameObject SoundControllerGameObjectHook = GameObject.Find("SoundController");
            if (SoundControllerGameObjectHook != null) {
                DestroyImmediate(SoundControllerGameObjectHook);
            }

            SoundControllerGameObjectHook = new GameObject("SoundController");
            SoundController newInstaceSoundController = (SoundController)SoundControllerGameObjectHook.AddComponent<SoundController>();
            // Configure runs right after AddComponent, so the returned instance is fully usable.
            newInstaceSoundController.Configure();
            return newInstaceSoundController;
        }

        /// <summary>
        /// The holder must load before the volume setters, which evaluate its curve and write its
        /// mixer. The sphere controller must exist before ConfigureEnvironment passes it
        /// musicLoopSource, and every source must exist before subscriptions let UI events play
        /// sounds. The two setters call markForSaving, so the next background save writes even if
        /// nothing changed.
        /// </summary>
        private void Configure() {
            persistentSoundData = new SoundStorableData();
            audioListener = (AudioListener)this.gameObject.AddComponent<AudioListener>();
            // Every method below reads this holder; Resources.Load yields null when the asset is
            // absent.
            soundConfigurationHolder = (SoundConfigurationHolder)Resources.Load("Prefabs/_Sound/SoundConfigurationHolder_1");
            persistentSoundData.Load();
            this.SoundVolume = persistentSoundData.soundVolume;
            this.MusicVolume = persistentSoundData.musicVolume;

            ConfigureUI();

            initAndConfigureSphereSoundController();

            ConfigureEnvironment();
            
            RegisterEventListeners(true);

        }

        void initAndConfigureSphereSoundController() {
            currentSphereSoundController = (SphereSoundController)this.gameObject.AddComponent<SphereSoundController>();
            currentSphereSoundController.ConfigureSphereSoundSources(soundConfigurationHolder);
        }

        public SoundConfigurationHolder DEBUG_GetSoundConfigurationHolder() {
            return soundConfigurationHolder;
        }

        public void SetBackgroundMusicState(BackgroundMusicState newState)
        {
            switchBackgroundMusic(newState);
        }

        public void SetFenlanoTarget(FenlanoTarget fenlanoTarget) {
            currentSphereSoundController.SetFenlanoTarget(fenlanoTarget);
        }

        /// <summary>
        /// The id selects an environment asset by name; an id with no asset leaves the current
        /// music untouched.
        /// </summary>
        public void PrepareForEnvironment(int environmentID) {
            
            ChangeEnvironment (environmentID);
        }

        public void PrepareForSphere(FenlanoSphereData sphere) {
            currentSphereSoundController.LoadSphereSounds(sphere);
        }

        public void PrepareForSphere(int sphereModel) {
            // The int is cast straight to the enum, with no range check.
            this.PrepareForSphere((FenlanoSphereModels)sphereModel);
        }

        public void PrepareForSphere(FenlanoSphereModels sphereModel) {
            currentSphereSoundController.LoadSphereSounds(sphereModel);
        }

        public void SetTopSpeed(float topSpeed) {
            currentSphereSoundController.setTopSpeed(topSpeed);
        }

        /// <summary>
        /// Save writes only if a volume was marked changed since the last save or load.
        /// </summary>
        private void handleApplicationWillEnteredBackground(GameSessionStatus sessionStatus) {
            this.persistentSoundData.Save();
        }

        public void OnSphereCollision(Collision collisionInfo) {
            currentSphereSoundController.HandleSphereCollision(collisionInfo);
        }

        public void OnSoundEmitterCreated(SoundEmitter emitter) {
            soundEmitterCreated(emitter);
        }

        public void EnterLevel() {
            currentSphereSoundController.SphereStartEngine();
        }

        public void ExitLevel() {
            // Music stays stopped until OnSphereStartMoving plays it again.
            musicLoopSource.Stop();
            currentSphereSoundController.SphereStopRunning();
            currentSphereSoundController.SphereStopEngine();
        }

        public void OnFinishReached() {            
            // In development builds the volume is re-read from the holder on every play, so edits
            // to the asset are heard at once; other builds keep the value set in
            // ConfigureEnvironment.
            if (Debug.isDebugBuild) {
                finishSource.volume = soundConfigurationHolder.FinishVolume;
            }
            finishSource.Play();
            currentSphereSoundController.SphereStopRunning();
        }

        public void OnPause() {
            currentSphereSoundController.MuteSphereSounds(true);
        }
        
        public void OnResume() {
            currentSphereSoundController.MuteSphereSounds(false);
        }

        public void OnSphereStartMoving() {
            // Guarded so repeated start-moving calls keep the loop's position instead of
            // restarting it from the start point chosen by ChangeEnvironment.
            if (!musicLoopSource.isPlaying) {
                musicLoopSource.Play();
            }
            currentSphereSoundController.SphereStartRunning();
        }

        public void OnSphereDeath() {
            currentSphereSoundController.SphereStopRunning();
            // The respawn one-shot follows straight after the running sound stops.
            OnRespawn();
        }

        public void OnCheckpoint() {            
            if (Debug.isDebugBuild) {
                checkpointSource.volume = soundConfigurationHolder.CheckpointVolume;
            }
            checkpointSource.Play();
        }

        public void OnSpawnPoint() {
            // PlayOneShot's scale multiplies the source's own volume, which was already set to
            // SpawnpointVolume, so a SpawnpointVolume of 0.8 sounds at 0.8 × 0.8 = 0.64.
            spawnpointSource.PlayOneShot(soundConfigurationHolder.Spawnpoint, soundConfigurationHolder.SpawnpointVolume);
        }

        private void OnRespawn() {
            // Shares the spawn point source, so the level heard is ReSpawnVolume times
            // SpawnpointVolume.
            spawnpointSource.PlayOneShot(soundConfigurationHolder.ReSpawn, soundConfigurationHolder.ReSpawnVolume);
        }

        public void OnKey() {
            PlayKeySound();
        }

        public void OnCollectable(CollectableTypes collectableType) {
            PlayCollectableSound(collectableType);
        }

        public void MuteMusic()
        {
            // Each call swaps the music level with the stored one, so calls alternate between mute
            // and restore.
            MuteMusicImplementation();
        }
        
        /// <summary>
        /// Value is the menu slider position stored as given; the setter maps it through the
        /// configuration curve into mixer decibels.
        /// </summary>
        public float SoundVolume {
            get {
                return persistentSoundData.soundVolume;
            }

            set {
                persistentSoundData.soundVolume = value;
                persistentSoundData.markForSaving();
                // Mathf.Lerp clamps t to 0..1, so curve output 0 gives -80 dB, 1 gives +5 dB and
                // 0.5 gives -37.5 dB.
                float mappedVolume = Mathf.Lerp(-80f, 5f, soundConfigurationHolder.VolumeMenuCurve.Evaluate(value));
                // The sound-effects parameter is set on the mixer reached through musicGroup, so
                // both volume parameters must exist on that one mixer.
                soundConfigurationHolder.musicGroup.audioMixer.SetFloat("SoundFXVolume", mappedVolume);
            }
        }

        public float MusicVolume {
            get {
                return persistentSoundData.musicVolume;
            }

            set {
                persistentSoundData.musicVolume = value;
                persistentSoundData.markForSaving();
                // Music tops out at -14 dB: a curve output of 0.5 gives -80 + 0.5 × 66 = -47 dB.
                float mappedVolume = Mathf.Lerp(-80f, -14f, soundConfigurationHolder.VolumeMenuCurve.Evaluate(value));
                soundConfigurationHolder.musicGroup.audioMixer.SetFloat("MusicVolume", mappedVolume);
            }
        }

        /// <summary>
        /// Creates every level and menu source on this GameObject. Music and menu loops go to the
        /// music group, 2D and unaffected by reverb zones; the event sounds go to the pickups group
        /// with their volumes from the holder.
        /// </summary>
        void ConfigureEnvironment() {            
            musicLoopSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            // No clip is set here; ChangeEnvironment supplies one, and until then Play has nothing
            // to play.
            musicLoopSource.loop = true;
            musicLoopSource.bypassReverbZones = true;
            musicLoopSource.spatialBlend = 0.0f;
            musicLoopSource.panStereo = 0.0f;
            musicLoopSource.volume = 1.0f;
            musicLoopSource.outputAudioMixerGroup = soundConfigurationHolder.musicGroup;

            currentSphereSoundController.SetMusicLoopSource(musicLoopSource);

            pVPBackgroundSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            pVPBackgroundSource.loop = true;
            pVPBackgroundSource.bypassReverbZones = true;
            pVPBackgroundSource.spatialBlend = 0.0f;
            pVPBackgroundSource.panStereo = 0.0f;
            // Background loops start silent; switchBackgroundMusic fades the selected one up to
            // its configured volume.
            pVPBackgroundSource.volume = 0.0f;
            pVPBackgroundSource.outputAudioMixerGroup = soundConfigurationHolder.musicGroup;
            pVPBackgroundSource.clip = soundConfigurationHolder.PVPSoundLoop;

            garageBackgroundSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            garageBackgroundSource.loop = true;
            garageBackgroundSource.bypassReverbZones = true;
            garageBackgroundSource.spatialBlend = 0.0f;
            garageBackgroundSource.panStereo = 0.0f;
            garageBackgroundSource.volume = 0.0f;
            garageBackgroundSource.outputAudioMixerGroup = soundConfigurationHolder.musicGroup;
            garageBackgroundSource.clip = soundConfigurationHolder.GarageSoundLoop;

            mapBackgroundSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            mapBackgroundSource.loop = true;
            mapBackgroundSource.bypassReverbZones = true;
            mapBackgroundSource.spatialBlend = 0.0f;
            mapBackgroundSource.panStereo = 0.0f;
            mapBackgroundSource.volume = 0.0f;
            mapBackgroundSource.outputAudioMixerGroup = soundConfigurationHolder.musicGroup;
            mapBackgroundSource.clip = soundConfigurationHolder.MapSoundLoop;

            menuBackgroundLoopSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            menuBackgroundLoopSource.loop = true;
            menuBackgroundLoopSource.bypassReverbZones = true;
            menuBackgroundLoopSource.spatialBlend = 0.0f;
            menuBackgroundLoopSource.panStereo = 0.0f;
            // playMenuBackgroundLoopSource sets this to 0 before playing and fades it in, so this
            // 1.0 only holds until the first menu state.
            menuBackgroundLoopSource.volume = 1.0f;
            menuBackgroundLoopSource.outputAudioMixerGroup = soundConfigurationHolder.musicGroup;
            menuBackgroundLoopSource.clip = soundConfigurationHolder.MenuLoopSound;
            
            checkpointSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            checkpointSource.loop = false;
            checkpointSource.volume = soundConfigurationHolder.CheckpointVolume;
            checkpointSource.spatialBlend = 0.0f;
            checkpointSource.panStereo = 0.0f;
            checkpointSource.outputAudioMixerGroup = soundConfigurationHolder.pickupsGroup;            
            checkpointSource.clip = soundConfigurationHolder.Checkpoint;

            spawnpointSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            spawnpointSource.loop = false;
            spawnpointSource.volume = soundConfigurationHolder.SpawnpointVolume;
            spawnpointSource.spatialBlend = 0.0f;
            spawnpointSource.panStereo = 0.0f;
            spawnpointSource.outputAudioMixerGroup = soundConfigurationHolder.pickupsGroup;
            spawnpointSource.clip = soundConfigurationHolder.Spawnpoint;

            keyWindowOpenSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            keyWindowOpenSource.loop = false;
            keyWindowOpenSource.volume = soundConfigurationHolder.PickupKeyVolume;
            keyWindowOpenSource.spatialBlend = 0.0f;
            keyWindowOpenSource.panStereo = 0.0f;
            keyWindowOpenSource.outputAudioMixerGroup = soundConfigurationHolder.pickupsGroup;
            keyWindowOpenSource.clip = soundConfigurationHolder.Key;

            finishSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            finishSource.loop = false;
            finishSource.volume = soundConfigurationHolder.FinishVolume;
            finishSource.spatialBlend = 0.0f;
            finishSource.panStereo = 0.0f;
            finishSource.outputAudioMixerGroup = soundConfigurationHolder.pickupsGroup;
            finishSource.clip = soundConfigurationHolder.Finish;

            // Has no default clip: each PlayOneShot call supplies the clip, and
            // PlayCollectableSound sets the volume per collectable type.
            pickupsWindowCloseSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            pickupsWindowCloseSource.loop = false;
            pickupsWindowCloseSource.volume = soundConfigurationHolder.PickupCoinVolume;
            pickupsWindowCloseSource.spatialBlend = 0.0f;
            pickupsWindowCloseSource.panStereo = 0.0f;
            pickupsWindowCloseSource.outputAudioMixerGroup = soundConfigurationHolder.pickupsGroup;
        }

        void ChangeEnvironment(int environmentID) {
            // The id is appended to the asset name, so id 3 loads
            // "Prefabs/_Sound/EnvironmentsSounds_3".
            EnvironmentSoundsHolder environmentSoundHolder = (EnvironmentSoundsHolder)Resources.Load("Prefabs/_Sound/EnvironmentsSounds_" + environmentID.ToString());
            ChangeEnvironment(environmentSoundHolder);
        }

        public void ChangeEnvironment(EnvironmentSoundsHolder environmentSoundHolder) {
            // A null holder returns early, keeping the previous holder, clip and playback
            // untouched.
            if (environmentSoundHolder != null) {
                currentEnvironmentSoundsHolder = environmentSoundHolder;
            } else {
                return;
            }

            // The clip is stopped before it is swapped. Playback does not resume here; it resumes
            // only through OnSphereStartMoving.
            musicLoopSource.Stop();
            musicLoopSource.clip = currentEnvironmentSoundsHolder.MusicLoop;
            this.gameMusicSetPredefinedRandomStartTime();
        }

        

        /// <summary>
        /// Only coin and energy make a sound; any other collectable type does nothing. The source
        /// volume is set first because PlayOneShot without a scale plays at the source volume.
        /// </summary>
        private void PlayCollectableSound(CollectableTypes collectableType) {


            switch (collectableType) {
                case CollectableTypes.coin:
                    {
                        pickupsWindowCloseSource.volume = soundConfigurationHolder.PickupCoinVolume;
                        pickupsWindowCloseSource.PlayOneShot(soundConfigurationHolder.PickupCoin);
                        break;
                    }
                case CollectableTypes.energy:
                    {
                        pickupsWindowCloseSource.volume = soundConfigurationHolder.PickupEnergyVolume;
                        pickupsWindowCloseSource.PlayOneShot(soundConfigurationHolder.PickupEnergy);
                        break;
                    }
            }            
        }

        private void PlayKeySound() {
            // Development builds refresh the volume from the holder before every play.
            if (Debug.isDebugBuild) {
                keyWindowOpenSource.volume = soundConfigurationHolder.PickupKeyVolume;
            }
            keyWindowOpenSource.Play();
        }

        /// <summary>
        /// With random true it picks any start point. With false it steps to the next one and
        /// wraps, so with three points index 2 moves to 3, which exceeds 2 and becomes 0. Needs a
        /// current environment holder, so ChangeEnvironment must have succeeded first.
        /// </summary>
        public void gameMusicSetPredefinedRandomStartTime( bool random = true) {

            if (random) {
                offsetIndex = UnityEngine.Random.Range(0, currentEnvironmentSoundsHolder.MusicStartPoints.Length);
            } else {
                offsetIndex++;
                if (offsetIndex > currentEnvironmentSoundsHolder.MusicStartPoints.Length - 1) {
                    offsetIndex = 0;
                }
            }

            float targetOffsetSec = currentEnvironmentSoundsHolder.MusicStartPoints[offsetIndex];
            int maxSamplRate = currentEnvironmentSoundsHolder.MusicLoop.frequency;
            // Seconds are turned into samples of the clip: a start point of 12.5 s on a 44100 Hz
            // clip gives 551250, which sets the playback position directly.
            int targetOffsetSamples = (int)(targetOffsetSec * maxSamplRate);
            musicLoopSource.timeSamples = targetOffsetSamples;
        }

        /// <summary>
        /// Does nothing when the state is unchanged. Otherwise it first brings up the new state's
        /// loop, then fades out the old state's loop, so a menu-to-menu change crossfades over the
        /// same half second.
        /// </summary>
        void switchBackgroundMusic(BackgroundMusicState newState) {
            if (this.currentBackgroundMusicState != newState) {
                switch (newState) {
                    case BackgroundMusicState.Map: {
                            // Ensures the four menu sources are playing before one of them is
                            // faded up.
                            playMenuBackgroundLoopSource(true);
                            // Stops any running fade on this source and resets it to silence, so
                            // the fade-in always starts from 0 even if a fade-out was halfway.
                            DOTween.Kill(mapBackgroundSource);
                            mapBackgroundSource.volume = 0;
                            mapBackgroundSource.DOFade(soundConfigurationHolder.MapSoundLoopVolume, menuBackgroundSoundfadeInOutDuration);
                            break;
                        }
                    case BackgroundMusicState.Garage: {
                            playMenuBackgroundLoopSource(true);
                            DOTween.Kill(garageBackgroundSource);
                            garageBackgroundSource.volume = 0;
                            garageBackgroundSource.DOFade(soundConfigurationHolder.GarageSoundLoopVolume, menuBackgroundSoundfadeInOutDuration);
                            break;
                        }
                    case BackgroundMusicState.PVP: {
                            playMenuBackgroundLoopSource(true);
                            DOTween.Kill(pVPBackgroundSource);
                            pVPBackgroundSource.volume = 0;
                            pVPBackgroundSource.DOFade(soundConfigurationHolder.PVPSoundLoopVolume, menuBackgroundSoundfadeInOutDuration);
                            break;
                        }
                    case BackgroundMusicState.Gameplay: {
                            // Gameplay only fades the shared menu loop; the old state's loop is
                            // faded by the second switch, and the fade-out's completion stops all
                            // four sources.
                            playMenuBackgroundLoopSource(false);
                            break;
                        }
                }

                // The old state's loop fades to 0 but keeps playing, so it can fade back in later
                // without restarting.
                switch (this.currentBackgroundMusicState) {
                    case BackgroundMusicState.Map: {
                            DOTween.Kill(mapBackgroundSource);
                            mapBackgroundSource.DOFade( 0, menuBackgroundSoundfadeInOutDuration);
                            break;
                        }
                    case BackgroundMusicState.Garage: {     
                            DOTween.Kill(garageBackgroundSource);
                            garageBackgroundSource.DOFade(0, menuBackgroundSoundfadeInOutDuration);
                            break;
                        }
                    case BackgroundMusicState.PVP: {
                            DOTween.Kill(pVPBackgroundSource);
                            pVPBackgroundSource.DOFade(0, menuBackgroundSoundfadeInOutDuration);
                            break;
                        }
                }
            }
            // Assigned on every call, including unchanged ones.
            currentBackgroundMusicState = newState;
        }

        /// <summary>
        /// Starts, revives or stops the group of four menu sources as one unit, keyed on whether
        /// the shared menu loop is playing or fading.
        /// </summary>
        void playMenuBackgroundLoopSource( bool play) {

            // Only the first menu-type state after gameplay or startup starts the sources; later
            // menu states find it playing and leave it alone unless a fade on it is still running.
            if ( play && !menuBackgroundLoopSource.isPlaying ) {
                DOTween.Kill(menuBackgroundLoopSource);
                menuBackgroundLoopSource.volume = 0;
                menuBackgroundLoopSource.Play();

                pVPBackgroundSource.volume = 0;
                pVPBackgroundSource.Play();

                garageBackgroundSource.volume = 0;
                garageBackgroundSource.Play();

                mapBackgroundSource.volume = 0;
                mapBackgroundSource.Play();
                
                menuBackgroundLoopSource.DOFade(soundConfigurationHolder.MenuLoopSoundVolume, menuBackgroundSoundfadeInOutDuration);
            } else if( play && DOTween.IsTweening(menuBackgroundLoopSource) ) {
                // A fade-out from a previous switch to gameplay is cancelled before its OnComplete
                // stops the loops, and the menu loop fades back in.
                DOTween.Kill(menuBackgroundLoopSource);
                menuBackgroundLoopSource.DOFade(soundConfigurationHolder.MenuLoopSoundVolume, menuBackgroundSoundfadeInOutDuration);
            } else if( !play && menuBackgroundLoopSource.isPlaying ) {
                DOTween.Kill(menuBackgroundLoopSource);
                menuBackgroundLoopSource.Play();
                // The sources keep playing silently until this fade finishes, and only then are
                // all four stopped together.
                menuBackgroundLoopSource.DOFade(0, menuBackgroundSoundfadeInOutDuration).OnComplete(() => {
                    menuBackgroundLoopSource.Stop();
                    pVPBackgroundSource.Stop();
                    garageBackgroundSource.Stop();
                    mapBackgroundSource.Stop();
                });
            }
        }

        /// <summary>
        /// Creates the UI source on the menu group; its clip and 0.5 volume stay until a
        /// development-build click refreshes the volume.
        /// </summary>
        void ConfigureUI() {            
            clickSource = (AudioSource)this.gameObject.AddComponent<AudioSource>();
            clickSource.outputAudioMixerGroup = soundConfigurationHolder.menuGroup;
            clickSource.loop = false;
            clickSource.volume = 0.5f;
            clickSource.spatialBlend = 0.0f;
            clickSource.panStereo = 0.0f;
            clickSource.clip = soundConfigurationHolder.Click;
        }

        /// <summary>
        /// The click plays at ClickVolume scaled by the source volume; development builds first set
        /// the source volume to ClickVolume too.
        /// </summary>
        void PlayUIButtonClickedSound() {
            if (clickSource != null) {
                if (Debug.isDebugBuild) {
                    clickSource.volume = soundConfigurationHolder.ClickVolume;
                }
                clickSource.PlayOneShot(soundConfigurationHolder.Click, soundConfigurationHolder.ClickVolume);
            }
        }

        void PlayUIStarAppearedSound() {
            if (clickSource != null) {
                clickSource.PlayOneShot(soundConfigurationHolder.StarReward, soundConfigurationHolder.StarRewardVolume);
            }
        }

        void PlayUICoinsAddedSound() {
            if (clickSource != null) {
                clickSource.PlayOneShot(soundConfigurationHolder.CoinReward, soundConfigurationHolder.CoinRewardVolume);
            }
        }

        void PlayUITicketsAddedSound() {
            if (clickSource != null) {
                clickSource.PlayOneShot(soundConfigurationHolder.TicketReward, soundConfigurationHolder.TicketRewardVolume);
            }
        }

        void PlayUISphereUnlocked()
        {
            if (clickSource != null)
            {
                // The unlock plays the key pickup clip and volume.
                clickSource.PlayOneShot(soundConfigurationHolder.Key, soundConfigurationHolder.PickupKeyVolume);
            }
        }

        void PlayUIXpAddedSound() {
            if (clickSource != null) {
                clickSource.PlayOneShot(soundConfigurationHolder.XpReward, soundConfigurationHolder.XpRewardVolume);
            }
        }

        void PlayUIWindowOpenSound( UIWindow.WindowType windowType) {
            // Window sounds use the key source, so their level is also scaled by its
            // PickupKeyVolume; every window type plays the same clip.
            keyWindowOpenSource.PlayOneShot(soundConfigurationHolder.WindowOpen, soundConfigurationHolder.WindowOpenVolume);
        }

        void PlayUIWindowCloseSound(UIWindow.WindowType windowType) {
            keyWindowOpenSource.PlayOneShot(soundConfigurationHolder.WindowClose, soundConfigurationHolder.WindowCloseVolume);
        }

        void PlayUIButtonHighlight() {           
            clickSource.PlayOneShot(soundConfigurationHolder.ButtonHighlight, soundConfigurationHolder.ButtonHighlightVolume);
        }

        void PlayUIStarCountNo() {
            clickSource.PlayOneShot(soundConfigurationHolder.StartCountNo, soundConfigurationHolder.StartCountNoVolume);
        }

        void PlayUIStarCountGo() {
            clickSource.PlayOneShot(soundConfigurationHolder.StartCountGo, soundConfigurationHolder.StartCountGoVolume);
        }

        /// <summary>
        /// Swaps the live music level with the stored one. With music at -30 dB, the first call
        /// sets -80 and stores -30, and the second sets -30 and stores -80. A MusicVolume change
        /// made in between is replaced by the stored value on the next call.
        /// </summary>
        void MuteMusicImplementation()
        {
            float currentVolume;            
            soundConfigurationHolder.musicGroup.audioMixer.GetFloat("MusicVolume", out currentVolume);
            soundConfigurationHolder.musicGroup.audioMixer.SetFloat("MusicVolume", previousMusicVolume);
            previousMusicVolume = currentVolume;
        }

        SoundEmitterSoundsHolder LoadSoundEmitterSounds(SoundEmitter soundEmitter) {
            // The asset name is the emitter type's enum name appended to the prefix; a missing
            // asset gives null, which is passed on to the emitter.
            SoundEmitterSoundsHolder soundEmitterSoundsHolder = (SoundEmitterSoundsHolder)Resources.Load("Prefabs/_Sound/SoundEmitterSoundsHolder_" + soundEmitter.type.ToString());

            return soundEmitterSoundsHolder;
        }

        void soundEmitterCreated(SoundEmitter soundEmitter) {
            // Each emitter type gets its own set of sounds, all routed to the actors group; a type
            // not listed here gets none.
            switch (soundEmitter.type) {
                case SoundEmitterType.PushBox: {
                    ConfigurePushBox(soundEmitter);
                    break;
                }
                case SoundEmitterType.MovingPlatform: {
                    ConfigureMovingPlatform(soundEmitter);
                    break;
                }
                case SoundEmitterType.PushBall: {
                    ConfigurePushBall(soundEmitter);
                    break;
                }
                case SoundEmitterType.Trampoline: {
                    ConfigureTrampoline(soundEmitter);
                    break;
                }
            }
        }

        void ConfigureMovingPlatform(SoundEmitter soundEmitter) {
            var soundEmitterSounds = LoadSoundEmitterSounds(soundEmitter);
            soundEmitter.EnableHoverSound(soundEmitterSounds, soundConfigurationHolder.actorsGroup);
        }

        void ConfigurePushBall(SoundEmitter soundEmitter) {
            var soundEmitterSounds = LoadSoundEmitterSounds(soundEmitter);
            soundEmitter.EnableCollisionSound(soundEmitterSounds, soundConfigurationHolder.actorsGroup);
            soundEmitter.EnableRollSound(soundEmitterSounds, soundConfigurationHolder.actorsGroup);
        }

        void ConfigurePushBox(SoundEmitter soundEmitter) {
            var soundEmitterSounds = LoadSoundEmitterSounds(soundEmitter);
            soundEmitter.EnableCollisionSound(soundEmitterSounds, soundConfigurationHolder.actorsGroup);
            soundEmitter.EnableAngularCollisionSound(soundEmitterSounds, soundConfigurationHolder.actorsGroup);
            soundEmitter.EnableRollSound(soundEmitterSounds, soundConfigurationHolder.actorsGroup);
        }

        void ConfigureTrampoline(SoundEmitter soundEmitter) {
            var soundEmitterSounds = LoadSoundEmitterSounds(soundEmitter);
            soundEmitter.EnableOnTriggerCollisionSound(soundEmitterSounds, soundConfigurationHolder.actorsGroup);
        }

        /// <summary>
        /// The subscribe and unsubscribe lists mirror each other; a handler added to one must also
        /// go in the other. The events are reached through their type names, so they outlive this
        /// component.
        /// </summary>
        void RegisterEventListeners(bool register) {
            if (register) {
                SessionManager.OnApplicationEnteredBackground += handleApplicationWillEnteredBackground;                

                UIPublicEvents.OnUIButtonClicked += PlayUIButtonClickedSound;
                UIPublicEvents.OnUIStarAppeared += PlayUIStarAppearedSound;

                UIPublicEvents.OnUICoinsAdded += PlayUICoinsAddedSound;
                UIPublicEvents.OnUITicketsAdded += PlayUITicketsAddedSound;
                UIPublicEvents.OnUIXpAdded += PlayUIXpAddedSound;
                UIPublicEvents.OnUISphereUnlocked += PlayUISphereUnlocked;

                UIPublicEvents.OnUIWindowOpen += PlayUIWindowOpenSound;
                UIPublicEvents.OnUIWindowClose += PlayUIWindowCloseSound;
                UIPublicEvents.OnUIButtonHighlight += PlayUIButtonHighlight;

                UIPublicEvents.OnUIStarCountNo += PlayUIStarCountNo;
                UIPublicEvents.OnUIStarCountGo += PlayUIStarCountGo;


            } else {
                SessionManager.OnApplicationEnteredBackground -= handleApplicationWillEnteredBackground;
                
                UIPublicEvents.OnUIButtonClicked -= PlayUIButtonClickedSound;
                UIPublicEvents.OnUIStarAppeared -= PlayUIStarAppearedSound;

                UIPublicEvents.OnUICoinsAdded -= PlayUICoinsAddedSound;
                UIPublicEvents.OnUITicketsAdded -= PlayUITicketsAddedSound;
                UIPublicEvents.OnUIXpAdded -= PlayUIXpAddedSound;
                UIPublicEvents.OnUISphereUnlocked -= PlayUISphereUnlocked;

                UIPublicEvents.OnUIWindowOpen -= PlayUIWindowOpenSound;
                UIPublicEvents.OnUIWindowClose -= PlayUIWindowCloseSound;
                UIPublicEvents.OnUIButtonHighlight -= PlayUIButtonHighlight;

                UIPublicEvents.OnUIStarCountNo -= PlayUIStarCountNo;
                UIPublicEvents.OnUIStarCountGo -= PlayUIStarCountGo;

              
            }
        }

        void OnDestroy() {
            // Unsubscribing here keeps the static events from calling into a destroyed instance,
            // which Init relies on when it replaces the object.
            RegisterEventListeners(false);
        }
    }
}
