/*
 * Plays music and ambient clips on two alternating audio sources, crossfading between them. Update
 * schedules each next clip on the DSP clock about one second before the current one ends.
 * PlayMusic loads the clip lists and resets timing, so the next Update schedules the first clip to
 * start 0.2 seconds later. PlayMusicInstant starts one clip right away and can hold scheduling
 * until PlayMusic runs again. Channel levels are kept here, mirrored into the game options and
 * multiplied by the master level when applied; each frame this object also follows the camera.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace RensaTro.Audio
{
    public class SoundManager : MonoSingleton<SoundManager>
    {
        /// <summary>
        /// Range for the random gap used when an ambient clip is scheduled; a zero range keeps the
        /// ambient turn-taking off.
        /// </summary>
        private Vector2Int _randomTimeBetweenClips = Vector2Int.zero;

        public AudioSource EffectsSource;

        public AudioSource[] musicSourceArray;

        /// <summary>
        /// Index into musicSourceArray, only ever 0 or 1; after each flip, 1 - toggle is the source
        /// just scheduled and toggle the one fading out.
        /// </summary>
        private int toggle;

        public ClipInfo[] audioClipArray;
    
        public ClipInfo[] ambientClipArray;

        /// <summary>
        /// Position in audioClipArray for list-order picks; it wraps to zero and is also taken
        /// modulo the ambient list length.
        /// </summary>
        private int nextClip;

        private float currentMasterVolume;

        private float currentSFXVolume;

        private float currentMusicVolume;

        private float currentAmbientSFXVolume;

        public CameraController cameraController;


        /// <summary>
        /// DSP time at which the next clip is queued; each scheduled clip adds its length or gap to
        /// it.
        /// </summary>
        private double nextStartTime;

        private bool _overridePlay;

        private bool _shouldPlayAmbientSounds;

        private bool _isPlaying;

        /// <summary>
        /// Set by PlayMusicInstant to stop Update from scheduling further clips until PlayMusic
        /// clears it.
        /// </summary>
        private bool _playOnce;

        /// <summary>
        /// Effective levels multiply a channel by the master level, e.g. music 0.5 with master 0.8
        /// gives 0.4.
        /// </summary>
        private float MusicVolume => currentMusicVolume * currentMasterVolume;

        private float SFXVolume => currentSFXVolume * currentMasterVolume;

        private float AmbientVolume => currentAmbientSFXVolume * currentMasterVolume;

        void Start()
        {
            MonoSingleton<GameOptionsManager>.Instance.LoadGameSettings();
        }

        void Update()
        {
            if (cameraController != null)
            {
                if (cameraController.FollowingTarget)
                {
                    // Height follows the camera's orthographic size, so zooming out raises this
                    // object.
                    transform.position = new Vector3(cameraController.centerVector.x, cameraController.cam.orthographicSize, cameraController.centerVector.z);
                }
                else
                {
                    transform.position = new Vector3(cameraController.centerVector.x, cameraController.cam.orthographicSize, cameraController.centerVector.z);
                }
            }
            
            if (_playOnce) return;

            // schedule the next clip before the current song is over
            if (_overridePlay || (AudioSettings.dspTime > nextStartTime - 1) && (LoadingScreenManager.Instance is null || !LoadingScreenManager.Instance.IsActive))
            {
                // Because && binds tighter than ||, an override schedules at once even during
                // loading; otherwise scheduling waits for the one-second lead and an inactive
                // loading screen. An empty music list stops here even when ambient clips exist.
                if (audioClipArray.Length == 0) return;

                //Check if we can play ambient clips or regular ones
                ClipInfo[] clipInfoArray = _shouldPlayAmbientSounds && ambientClipArray.Length != 0 ? ambientClipArray : audioClipArray;

                //Find AudioClip to play;
                var musicToPlay = musicSourceArray[toggle].clip;

                // By time of day, a random clip whose window contains the current time is picked;
                // if none fits, the clip already on this source is reused, or the next one in list
                // order when the source has none.
                if (DayNightManager.Instance is not null && !_overridePlay)
                {
                    float time = DayNightManager.Instance.TimeOfDay;
                    // Both window bounds are exclusive: with TimeAllowed (6, 18), a time of 12
                    // matches but exactly 6 does not.
                    var temp = clipInfoArray.Where(x => time > x.TimeAllowed.x && time < x.TimeAllowed.y).ToList();
                    if (temp.Any())
                    {
                        musicToPlay = temp.OrderBy(x => UnityEngine.Random.Range(0, 100)).First().Audio;
                    }
                    else if (musicToPlay == null)
                    {
                        musicToPlay = clipInfoArray[nextClip % clipInfoArray.Length].Audio;
                    }
                }
                else
                {
                    musicToPlay = clipInfoArray[nextClip % clipInfoArray.Length].Audio;
                }

                musicSourceArray[toggle].clip = musicToPlay;

                // Queued on the DSP clock at nextStartTime instead of played now, so it follows
                // the previous clip without a gap.
                musicSourceArray[toggle].PlayScheduled(nextStartTime);
                //calculate next duration
                double duration = _shouldPlayAmbientSounds && ambientClipArray.Length != 0
                    ? UnityEngine.Random.Range(_randomTimeBetweenClips.x, _randomTimeBetweenClips.y)
                    : (double)musicToPlay.samples / musicToPlay.frequency;

                //Apply it to when next music should start.
                
                nextStartTime += duration;
                
                // Flips the flag after each scheduling, so with ambient clips and a non-zero gap
                // range, music and ambient picks take turns; the loop setting goes to the source
                // just scheduled.
                if (!_shouldPlayAmbientSounds && ambientClipArray.Length != 0 && _randomTimeBetweenClips != Vector2Int.zero)
                {
                    _shouldPlayAmbientSounds = true;
                    musicSourceArray[toggle].loop = true;
                }
                else
                {
                    _shouldPlayAmbientSounds = false;
                    musicSourceArray[toggle].loop = false;
                }

                // flip the source
                toggle = 1 - toggle;
                // Once set, CalculateVolumeLevels adjusts 1 - toggle instead of toggle.
                _isPlaying = true;
                // Wraps within the music list, e.g. with three clips 0, 1, 2, 0; it advances on
                // ambient turns too.
                nextClip = nextClip < audioClipArray.Length - 1 ? nextClip + 1 : 0;

                // Ends any fade still running, so two fades never drive the same sources at once.
                StopAllCoroutines();

                if (!_overridePlay)
                {
                    StartCoroutine(Fade(toggle));
                }
                else
                {
                    // Override skips the crossfade: the new source gets its full level at once and
                    // the old one is muted.
                    if (_shouldPlayAmbientSounds && ambientClipArray.Length != 0)
                    {
                        musicSourceArray[1 - toggle].volume = AmbientVolume;
                    }
                    else
                    {
                        musicSourceArray[1 - toggle].volume = MusicVolume;
                    }

                    musicSourceArray[toggle].volume = 0f;
                }

                // Cleared so later clips wait for the normal timing check.
                _overridePlay = false;
            }
        }

        /// <summary>
        /// Linear two-second crossfade driven by frame time: with target 0.8, one second in gives
        /// both the incoming and the outgoing source 0.4.
        /// </summary>
        IEnumerator Fade(int toggle)
        {
            float timeToFade = 2f;
            float timeElapsed = 0f;
            // Uses the ambient level when the ambient flag is off and ambient clips exist,
            // otherwise the music level; the flag is read after Update has already flipped it.
            float targetVolume = !_shouldPlayAmbientSounds && ambientClipArray.Length != 0
                ? currentAmbientSFXVolume * currentMasterVolume
                : currentMusicVolume * currentMasterVolume;
            while (timeElapsed < timeToFade)
            {
                musicSourceArray[1 - toggle].volume = Mathf.Lerp(0, targetVolume, timeElapsed / timeToFade);
                musicSourceArray[toggle].volume = Mathf.Lerp(targetVolume, 0, timeElapsed / timeToFade);
                timeElapsed += Time.deltaTime;

                yield return null;
            }

            // Snaps to exact values, because the last frame's lerp stops short of the target.
            musicSourceArray[1 - toggle].volume = targetVolume;
            musicSourceArray[toggle].volume = 0;
        }

        public void PlayEffect(AudioClip clip)
        {
            // The single effects source is shared, so a new effect replaces and restarts over any
            // one still playing.
            EffectsSource.clip = clip;
            EffectsSource.Play();
        }

        public void PlayMusic(ClipInfo[] clips, Vector2Int randomTimeBetweenClips, ClipInfo[] ambientClips, bool overridePlay)
        {
            // Clears any PlayMusicInstant hold so Update schedules again.
            _playOnce = false;

            if (overridePlay)
            {
                // An override restarts from the music list rather than on an ambient turn.
                _shouldPlayAmbientSounds = false;
            }

            audioClipArray = clips;
            ambientClipArray = ambientClips;
            // Putting nextStartTime 0.2 s ahead makes dspTime already exceed nextStartTime - 1, so
            // the next Update queues the first clip.
            nextStartTime = AudioSettings.dspTime + 0.2;
            _randomTimeBetweenClips = randomTimeBetweenClips;
            _overridePlay = overridePlay;
            nextClip = 0;
        }

        public void PlayMusicInstant(ClipInfo[] clips, bool playOnce = true)
        {
            // Needs a non-empty array and uses only its first clip; samples / frequency gives
            // seconds, e.g. 1,323,000 at 44,100 Hz is 30 s, after which the next clip is due.
            double duration = (double)clips[0].Audio.samples / clips[0].Audio.frequency;
            nextStartTime = AudioSettings.dspTime + duration;

            // Plays on 1 - toggle, the source Update last made current, without flipping toggle.
            musicSourceArray[1 - toggle].clip = clips[0].Audio;

            musicSourceArray[1 - toggle].Play();

            musicSourceArray[1 - toggle].volume = MusicVolume;
            musicSourceArray[toggle].volume = 0f;
            // With true, Update schedules nothing after this clip; with false, scheduling resumes
            // as it ends.
            _playOnce = playOnce;
        }

        /// <summary>
        /// This method changes the current master/main volume of ALL possible sounds in the game.
        /// </summary>
        /// <param name="newLevel">Level that the volume should be set to</param>
        public void ChangeMasterVolume(float newLevel)
        {
            currentMasterVolume = newLevel;
            MonoSingleton<GameOptionsManager>.Instance.MasterVolume = newLevel;
            CalculateVolumeLevels();
        }

        /// <summary>
        /// This method changes the current UI SFX/sounds volume.
        /// </summary>
        /// <param name="newLevel">Level that the volume should be set to</param>
        public void ChangeAmbientEffectVolume(float newLevel)
        {
            currentAmbientSFXVolume = newLevel;
            MonoSingleton<GameOptionsManager>.Instance.AmbientUISFXVolume = newLevel;
            CalculateVolumeLevels();
        }

        /// <summary>
        /// This method changes the current UI SFX/sounds volume.
        /// </summary>
        /// <param name="newLevel">Level that the volume should be set to</param>
        public void ChangeEffectVolume(float newLevel)
        {
            currentSFXVolume = newLevel;
            MonoSingleton<GameOptionsManager>.Instance.UISFXVolume = newLevel;
            CalculateVolumeLevels();
        }

        /// <summary>
        /// This method changes the current Music/soundtrack volume.
        /// </summary>
        /// <param name="newLevel">Level that the volume should be set to</param>
        public void ChangeMusicVolume(float newLevel)
        {
            currentMusicVolume = newLevel;
            MonoSingleton<GameOptionsManager>.Instance.MusicVolume = newLevel;
            CalculateVolumeLevels();
        }

        /// <summary>
        /// Sets the audible source: 1 - toggle once any clip has been scheduled, toggle before
        /// that. The ambient level applies when the ambient flag is off and ambient clips exist.
        /// </summary>
        private void CalculateVolumeLevels()
        {
            if (!_shouldPlayAmbientSounds && ambientClipArray.Length != 0)
            {
                musicSourceArray[_isPlaying ? (1 - toggle) : toggle].volume = AmbientVolume;
            }
            else
            {
                musicSourceArray[_isPlaying ? (1 - toggle) : toggle].volume = MusicVolume;
            }

            // Then mutes the source at toggle and applies the effects level.
            musicSourceArray[toggle].volume = 0f;
            EffectsSource.volume = SFXVolume;
        }

        public float GetStationVolume()
        {
            // Read from the options on each call and scaled by master, e.g. 0.6 × 0.5 = 0.3.
            return MonoSingleton<GameOptionsManager>.Instance.StationSFXVolume * currentMasterVolume;
        }
        
        public void Reset()
        {
            // Only toggle is reset; clip lists, timing and flags keep their values.
            toggle = 0;
        }
    }
}
