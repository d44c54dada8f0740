/*
 * Plays named audio clips as looping background music or as short effects, through one
 * scene-persistent component reached by static calls. Awake stores the component as the shared
 * instance. It then builds the key-to-clip map, two looping music sources and a grid of effect
 * sources, so static play calls made before that do nothing. Music either switches at once or
 * crossfades between the two music sources, which then trade roles so that bgmChannel holds the
 * current track. Effects go to the first idle source in the chosen channel. The enabled flags gate
 * new playback, and clearing them stops whatever is sounding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sound
{
    public class SoundManager : MonoBehaviour
    {
        [SerializeField] private AudioSource baseAudioSource;
        /// <summary>
        /// Key/clip pairs from the inspector; each keyName must be unique, because Initialize adds
        /// them to a dictionary and a repeated key throws.
        /// </summary>
        [SerializeField] private List<SoundData> sounds;
        
        /// <summary>
        /// These two values fix the size of the effect pool: with the defaults, 4 channels of 6
        /// sources make 24 effect sources, plus the two music sources.
        /// </summary>
        [SerializeField] private int maxSFXChannels = 4;
        [SerializeField] private int maxConcurrentAudioPerChannel = 6;
        
        /// <summary>
        /// The source playing the current track, and the spare used to fade a new track in;
        /// PlayAsBGM swaps them after each crossfade.
        /// </summary>
        private AudioSource bgmChannel;
        private AudioSource bgmSubChannel;
        private Dictionary<string, SoundData> soundMap = new Dictionary<string, SoundData>();
        private List<List<AudioSource>> sfxChannels = new List<List<AudioSource>>();
        
        private bool _isBGMEnabled = true;
        private bool _isSFXEnabled = true;
        
        /// <summary>
        /// Set by the most recent Awake; while it is null the static getters report false and the
        /// static play calls do nothing.
        /// </summary>
        private static SoundManager instance;
        
        #region Properties
            
        public static bool isBGMEnabled
        {
            get => instance != null ? instance._isBGMEnabled : false;
            set
            {
                if (value) instance.EnableBGM();
                else instance.DisableBGM();
            }
        }
        
        public static bool isSFXEnabled
        {
            get => instance != null ? instance._isSFXEnabled : false;
            set
            {
                if (value) instance.EnableSFX();
                else instance.DisableSFX();
            }
        }
        
        #endregion
        
        #region Interface
        
        /// <summary>
        /// The fade duration is in seconds; zero or less switches tracks at once.
        /// </summary>
        public static void PlayBGM(string _key, float _fadeDuration = 0f)
        {
            if (instance != null) instance.PlayAsBGM(_key, _fadeDuration);
        }
        
        /// <summary>
        /// The channel is an index into the effect pool; an index outside 0 to maxSFXChannels-1 is
        /// ignored.
        /// </summary>
        public static void PlaySFX(string _key, int _channel = 0)
        {
            if (instance != null) instance.PlayAsSFX(_key, _channel);
        }
        
        #endregion
        
        #region Main Logic
        
        private void Awake()
        {
            SoundManager.instance = this;
            
            Initialize();
            
            // keep alive across scenes, if needed.
            DontDestroyOnLoad(this.gameObject);
        }
        
        private void Initialize()
        {
            foreach (var sound in this.sounds)
                this.soundMap.Add(sound.keyName, sound);
            
            // create bgm audiosrc channels
            this.bgmChannel = this.CreateAudioSource();
            // Both music sources loop because either one can become the main source after a
            // crossfade.
            this.bgmChannel.loop = true;
            this.bgmSubChannel = this.CreateAudioSource();
            this.bgmSubChannel.loop = true;
            
            // create sfx audiosrc channels
            for (int i=0; i<this.maxSFXChannels; i++)
            {
                this.sfxChannels.Add(new List<AudioSource>());
                for (int j=0; j<this.maxConcurrentAudioPerChannel; j++)
                    this.sfxChannels[i].Add(this.CreateAudioSource());
            }
        }
        
        private AudioSource CreateAudioSource()
        {
            if (this.baseAudioSource != null)
            {
                // Clones the template as a child, so each source inherits the template's
                // configured settings.
                return Instantiate(this.baseAudioSource, this.transform);
            }
            else // create new one
            {
                // Without a template, an empty child object gets a default AudioSource.
                GameObject g = new GameObject();
                g.transform.SetParent(this.transform);
                return g.AddComponent<AudioSource>();
            }
        }
        
        /// <summary>
        /// A missing key does nothing. A key with no clip stops the current music, even while music
        /// is disabled. While music is disabled, any other request is dropped, so re-enabling plays
        /// the previous clip, not the requested one.
        /// </summary>
        private void PlayAsBGM(string _key, float _fadeDuration = 0f)
        {
            if (this.soundMap.ContainsKey(_key))  // only when it has associated audioclip
            {
                if (this.soundMap[_key].audio != null)
                {
                    if (this._isBGMEnabled)  // only when bgm is enabled
                    {
                        // Asking for the clip that is already playing leaves it running instead of
                        // restarting it.
                        if (this.bgmChannel.clip != this.soundMap[_key].audio || !this.bgmChannel.isPlaying) // if not the one playing
                        {
                            if (_fadeDuration > 0f)
                            {
                                // The old track fades out while the spare source fades the new one
                                // in over the same duration; an earlier fade still running would
                                // stop the reused spare, so it ends here.
                                this.StopAllCoroutines();
                                this.StartCoroutine(this.FadeOut(this.bgmChannel, _fadeDuration));
                                
                                this.bgmSubChannel.clip = this.soundMap[_key].audio;
                                // FadeIn sets the volume to zero before its first yield, so the
                                // new clip starts silent when Play follows.
                                this.StartCoroutine(this.FadeIn(this.bgmSubChannel, _fadeDuration));
                                this.bgmSubChannel.Play();
                                
                                // After the swap, bgmChannel refers to the incoming track, so
                                // later comparisons, EnableBGM and the next crossfade act on it.
                                AudioSource temp = this.bgmChannel;
                                this.bgmChannel = this.bgmSubChannel;
                                this.bgmSubChannel = temp;
                            }
                            else
                            {
                                this.bgmChannel.Stop();
                                this.bgmChannel.clip = this.soundMap[_key].audio;
                                this.bgmChannel.Play();
                            }
                        }
                    }
                }
                else
                {
                    this.bgmChannel.Stop();
                }
            }
        }
        
        private void PlayAsSFX(string _key, int _channel = 0)
        {
            if (this._isSFXEnabled)
            {
                if (this.soundMap.ContainsKey(_key))
                {
                    if (this.soundMap[_key].audio != null)
                    {
                        if (0 <= _channel && _channel < this.sfxChannels.Count)
                        {
                            // Uses the first source that is not playing; if every source in the
                            // channel is busy, the effect is dropped.
                            foreach (AudioSource source in this.sfxChannels[_channel])
                            {
                                if (!source.isPlaying)
                                {
                                    source.PlayOneShot(this.soundMap[_key].audio);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Stops both music sources, so a crossfade in progress is silenced too; the clips stay
        /// assigned for EnableBGM.
        /// </summary>
        private void DisableBGM()
        {
            this.bgmChannel.Stop();
            this.bgmSubChannel.Stop();
            this._isBGMEnabled = false;
        }
        
        private void EnableBGM()
        {
            // Replays the current music clip, if one was ever assigned.
            if (this.bgmChannel.clip != null)
                this.bgmChannel.Play();
            this._isBGMEnabled = true;
        }
        
        private void DisableSFX()
        {
            foreach (var channel in this.sfxChannels)
                foreach (var source in channel)
                    source.Stop();
            this._isSFXEnabled = false;
        }
        
        /// <summary>
        /// Only reopens the gate; effects stopped by DisableSFX are not resumed.
        /// </summary>
        private void EnableSFX()
        {
            this._isSFXEnabled = true;
        }
        
        IEnumerator FadeIn(AudioSource source, float duration)
        {
            source.volume = 0f;
            while (source.volume < 1f)
            {
                yield return new WaitForEndOfFrame();
                // Each frame the volume grows by elapsed time divided by duration: a 2 second fade
                // at 60 frames per second adds about 0.008 per step and reaches 1 after roughly
                // 120 frames.
                float vol = source.volume + Time.deltaTime / duration;
                source.volume = vol < 1f ? vol : 1f;
            }
        }
        
        IEnumerator FadeOut(AudioSource source, float duration)
        {
            source.volume = 1f;
            while (source.volume > 0f)
            {
                yield return new WaitForEndOfFrame();
                float vol = source.volume - Time.deltaTime / duration;
                source.volume = vol > 0f ? vol : 0f;
            }
            // Once silent, the source is stopped so the outgoing clip does not keep playing at
            // zero volume.
            source.Stop();
        }
        
        #endregion
    }
    
    /// <summary>
    /// A serializable pair edited in the inspector list; the fields are internal so that
    /// SoundManager can read them.
    /// </summary>
    [System.Serializable]
    public class SoundData
    {
        [SerializeField] internal string keyName;
        [SerializeField] internal AudioClip audio;
    }
}
