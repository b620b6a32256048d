/*
 * Holds a scene's music and ambient clip lists and passes them to the SoundManager singleton,
 * shuffled when Randomize is set. This happens on Start when playOnStart is set, or whenever
 * StartPlaying is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RensaTro.Editor;
using UnityEngine;

namespace RensaTro.Audio
{
    public class LevelPlaylist : MonoSingleton<LevelPlaylist>
    {
        private SoundManager soundManager;
        public bool overridePlay;
        public bool Randomize = true;
        [field: MinMaxSlider(0, 120), SerializeField]
        public Vector2Int RandomTimeBetweenClips { get; set; } = new(40, 80);
        public bool playOnStart;
        public List<ClipInfo> clips;
        public List<ClipInfo> ambientClips;

        private void Start()
        {
            if (playOnStart) StartPlaying();
        }

        public void StartPlaying()
        {
            soundManager = MonoSingleton<SoundManager>.Instance;

            if (Randomize)
            {
                // Shuffles by sorting on a fresh random key per element; OrderBy leaves the
                // serialized lists in their order.
                var random = clips.OrderBy(x => UnityEngine.Random.Range(0, 100)).ToArray();
                var randomAmbient = ambientClips.OrderBy(x => UnityEngine.Random.Range(0, 100)).ToArray();
                soundManager.PlayMusic(random, RandomTimeBetweenClips, randomAmbient, overridePlay);
            }
            else
            {
                soundManager.PlayMusic(clips.ToArray(), RandomTimeBetweenClips, ambientClips.ToArray(), overridePlay);
            }
        }
    }
}
