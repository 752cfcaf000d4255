/*
 * Plays game sound effects through one AudioSource, choosing among inspector-assigned clips by an
 * enum value. The static methods reach the component through Instance, which Awake sets. Play
 * stops whatever the source is playing and swaps its clip, while PlayOneShot layers clips over
 * each other. Both do nothing while user settings have sound disabled. A separate array of gem
 * click clips is picked by an index the caller supplies.
 */
using System;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.Foundation
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake with no duplicate check, so the most recently awoken AudioManager replaces
        /// any earlier one. It stays null until one wakes.
        /// </summary>
        public static AudioManager Instance { get; private set; }

        #region Inspector Fields

        [Header("Main menu")]
        [SerializeField] private AudioClip Click;

        [SerializeField] private AudioClip HighcoreGain;
        [SerializeField] private AudioClip FriendPassed;

        [Header("Spinning wheel")]
        [SerializeField] private AudioClip WheelChange;

        [SerializeField] private AudioClip DiamondWheelChimes;
        [SerializeField] private AudioClip DiamondWheelKlack;
        [SerializeField] private AudioClip WoodWheelKlack;

        [Header("In-game")]
        [SerializeField] private AudioClip GemClick;

        [SerializeField] private AudioClip GemCollide;
        [SerializeField] private AudioClip ReadyGo;
        [SerializeField] private AudioClip LastHurrayOutro;
        [SerializeField] private AudioClip FireballSpawned;
        [SerializeField] private AudioClip SpecialEventActivated;
        [SerializeField] private AudioClip SuperCubeBoostDissolve;
        [SerializeField] private AudioClip FireModeGemDissolved;
        [SerializeField] private AudioClip PlasmaDiamondDissolved;
        [SerializeField] private AudioClip LaserDiamondDissolved;
        [SerializeField] private AudioClip LoveDiamondDissolved;
        [SerializeField] private AudioClip DiamondSpawned;
        [SerializeField] private AudioClip MysticBombDissolved;
        [SerializeField] private AudioClip BlackholeDissolved;
        [SerializeField] private AudioClip ColorBoostDissolved;
        [SerializeField] private AudioClip ColorBoostSplash;

        [SerializeField] private AudioClip LuckyGemAppeared;
        [SerializeField] private AudioClip LuckyGemDissolved;

        [SerializeField] private AudioClip[] GemClickSoundsInARow;

        [Header("Engine")]
        [SerializeField]
        private AudioSource _audioSource;

        #endregion Inspector Fields

        /// <summary>
        /// IsAudioEnabled treats a missing injection as sound enabled.
        /// </summary>
        [Inject] private UserSettings _userSettings;

        /// <summary>
        /// Every value needs a case in EnumToTargetAudioClip, otherwise playing it throws
        /// ArgumentOutOfRangeException. The mapping matches by name, and some names differ from the
        /// clip fields, such as LastHurray mapping to LastHurrayOutro.
        /// </summary>
        public enum AvailableSounds
        {
            Click = 0,

            GemClick,
            GemCollide,
            ReadyGo,
            LastHurray,
            FireballSpawn,
            SpecialEventActivated,
            BoostSuperCubeDissolve,
            FiremodeGemDissolve,
            PlasmaDiamondDissolved,
            LaserDiamondDissolved,
            LoveDiamondDissolved,
            DiamondSpawned,
            MysticBombDissolved,
            BlackholeDissolved,
            ColorBoostDissolved,
            ColorBoostSplash,
            LuckyGemAppearance,
            LuckyGemDissolved,

            HighcoreGain,
            WheelChange,
            DiamondWheelChimes,
            DiamondWheelKlack,
            WoodWheelKlack,
            FriendPassed,
        }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Requires Instance to be set. Returns the user's SoundEnabled setting, or true when
        /// settings were not injected.
        /// </summary>
        public static bool IsAudioEnabled()
        {
            if (Instance._userSettings != null)
            {
                return Instance._userSettings.SoundEnabled;
            }

            return true;
        }

        /// <summary>
        /// With no instance or no AudioSource, this logs an error instead of throwing, so a scene
        /// without the manager stays silent.
        /// </summary>
        public static void Play(AvailableSounds sound)
        {
            if (Instance != null && Instance._audioSource != null)
            {
                Instance.PlayInternal(sound);
            }
            else
            {
                Debug.LogError("Missing AudioManager instance. Have you add an AudioManager instance to your current scene properly?");
            }
        }

        public static void PlayOneShot(AvailableSounds audio)
        {
            if (Instance != null && Instance._audioSource != null)
            {
                Instance.PlayOneShotInternal(audio);
            }
            else
            {
                Debug.LogError("Missing AudioManager instance. Have you add an AudioManager instance to your current scene properly?");
            }
        }

        /// <summary>
        /// An empty array or an index at or past the end logs an error instead of playing. With 5
        /// clips, index 4 plays the last one and index 5 logs.
        /// </summary>
        public static void PlayGemClickInARowOneShot(int gemClickIndex)
        {
            if (Instance != null && Instance.GemClickSoundsInARow.Length > 0 && gemClickIndex < Instance.GemClickSoundsInARow.Length)
            {
                AudioClip clip = Instance.GemClickSoundsInARow[gemClickIndex];
                Instance.PlayOneShotInternal(clip);
            }
            else
            {
                Debug.LogError("Missing AudioManager instance or audioclip not found. Have you add an AudioManager instance to your current scene properly?");
            }
        }

        /// <summary>
        /// Returns the highest valid index, not the count: 5 clips give 4, an empty array gives -1
        /// and no instance gives 0.
        /// </summary>
        public static int GemClickSoundsInARowLength()
        {
            return Instance != null ? Instance.GemClickSoundsInARow.Length - 1 : 0;
        }

        /// <summary>
        /// The sound check comes first. Then Stop and the clip swap cut off any clip started by an
        /// earlier Play, but not one-shots already playing.
        /// </summary>
        private void PlayInternal(AvailableSounds sound)
        {
            if (!_userSettings.SoundEnabled)
            {
                return;
            }

            _audioSource.Stop();
            _audioSource.clip = Instance.EnumToTargetAudioClip(sound);
            _audioSource.Play();
        }

        private void PlayOneShotInternal(AvailableSounds sound)
        {
            PlayOneShotInternal(Instance.EnumToTargetAudioClip(sound));
        }

        private void PlayOneShotInternal(AudioClip audioClip)
        {
            if (!_userSettings.SoundEnabled)
            {
                return;
            }

            // PlayOneShot leaves the source's clip unchanged, so several one-shots can overlap and
            // a clip started by Play keeps playing.
            _audioSource.PlayOneShot(audioClip);
        }

        /// <summary>
        /// Maps each enum value to its serialized clip. A field left unassigned in the inspector
        /// comes back null, and any value without a case throws.
        /// </summary>
        private AudioClip EnumToTargetAudioClip(AvailableSounds audioType)
        {
            switch (audioType)
            {
                case AvailableSounds.Click:
                    return Click;

                case AvailableSounds.GemClick:
                    return GemClick;

                case AvailableSounds.GemCollide:
                    return GemCollide;

                case AvailableSounds.ReadyGo:
                    return ReadyGo;

                case AvailableSounds.LastHurray:
                    return LastHurrayOutro;

                case AvailableSounds.FireballSpawn:
                    return FireballSpawned;

                case AvailableSounds.SpecialEventActivated:
                    return SpecialEventActivated;

                case AvailableSounds.BoostSuperCubeDissolve:
                    return SuperCubeBoostDissolve;

                case AvailableSounds.FiremodeGemDissolve:
                    return FireModeGemDissolved;

                case AvailableSounds.PlasmaDiamondDissolved:
                    return PlasmaDiamondDissolved;

                case AvailableSounds.LaserDiamondDissolved:
                    return LaserDiamondDissolved;

                case AvailableSounds.LoveDiamondDissolved:
                    return LoveDiamondDissolved;

                case AvailableSounds.DiamondSpawned:
                    return DiamondSpawned;

                case AvailableSounds.BlackholeDissolved:
                    return BlackholeDissolved;

                case AvailableSounds.MysticBombDissolved:
                    return MysticBombDissolved;

                case AvailableSounds.ColorBoostDissolved:
                    return ColorBoostDissolved;

                case AvailableSounds.ColorBoostSplash:
                    return ColorBoostSplash;

                case AvailableSounds.LuckyGemAppearance:
                    return LuckyGemAppeared;

                case AvailableSounds.LuckyGemDissolved:
                    return LuckyGemDissolved;

                case AvailableSounds.HighcoreGain:
                    return HighcoreGain;

                case AvailableSounds.WheelChange:
                    return WheelChange;

                case AvailableSounds.DiamondWheelChimes:
                    return DiamondWheelChimes;

                case AvailableSounds.DiamondWheelKlack:
                    return DiamondWheelKlack;

                case AvailableSounds.WoodWheelKlack:
                    return WoodWheelKlack;

                case AvailableSounds.FriendPassed:
                    return FriendPassed;

                default:
                    throw new ArgumentOutOfRangeException("audioType", audioType, null);
            }
        }
    }
}
