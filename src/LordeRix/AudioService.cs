/*
 * Plays named sounds from loaded audio banks, using per-channel pools of audio sources, and tracks
 * each playing instance under an integer id. LoadAudioBank fills m_audioClipFiles with
 * AudioClipData keyed by sound id. PlaySound takes a source from the clip's channel pool and
 * registers a pooled PlayingAudioData in both the per-channel list and the id dictionary;
 * StopSound undoes all three. ServiceUpdate has to run every frame, because it advances volume
 * tweens and releases instances whose source has stopped playing. A source's volume is built from
 * the channel, clip base and global volumes, and the mute mode sets the channel volumes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordeRix {
    public class AudioService : Service {

        /// <summary>
        /// LOOPING is chosen from the bank's Looping flag and turns on the source's loop. It also
        /// keeps an instance from being stopped to free a source when its channel pool is empty.
        /// </summary>
        public enum AudioPlayMode {
            ONCE,
            LOOPING
        }

        public enum FadeState {
            IDLE,
            ENTER,
            EXIT
        }

        /// <summary>
        /// Set only by SetMuteMode. SetSoundVolume reads it to ignore volume changes on muted
        /// channels.
        /// </summary>
        public AudioMuteMode MuteMode { get; private set; }
        /// <summary>
        /// PlaySound adds a uniform random offset within plus or minus this value to a pitch of 1,
        /// so SMALL_VARIANCE gives a pitch between 0.94054 and 1.05946.
        /// </summary>
        private const float k_smallPitchVariance = 0.05946f;
        /// <summary>
        /// LARGE_VARIANCE gives a pitch between 0.87755 and 1.12245.
        /// </summary>
        private const float k_largePitchVariance = 0.12245f;
        /// <summary>
        /// Element 0 is passed to Random.Range as the minimum and element 1 as the maximum.
        /// </summary>
        private readonly float[] k_smallVariances = { -k_smallPitchVariance, k_smallPitchVariance };
        private readonly float[] k_largePitchVariances = { -k_largePitchVariance, k_largePitchVariance };
        private const string k_audioSourcesContainer = "AudioSources";
        /// <summary>
        /// Loaded once in the constructor with the ".prefab" extension and handed to each channel.
        /// </summary>
        private const string k_audioSourcesPrefab = "AudioSourcePrefab";
        private const float k_repeatPlayLimiter = 0.0f;
        /// <summary>
        /// Capacity given to the pool of PlayingAudioData records.
        /// </summary>
        private const int k_playingAudioPoolCapacity = 50;
        /// <summary>
        /// Returned by the play methods when the sound id is unknown, was already played this
        /// frame, is at its instance limit, or has no source available. m_identifierGenerator
        /// starts at this value and is pre-incremented, so the first id issued is int.MinValue + 1.
        /// </summary>
        public const int k_invalidAudioId = int.MinValue;

        /// <summary>
        /// Multiplied into every source volume. SetGlobalVolume does not clamp it.
        /// </summary>
        private float m_globalVolume = 1.0f;

        /// <summary>
        /// Indexed by (int)AudioChannels with length TOTAL; each entry holds that channel's source
        /// pool and its volume.
        /// </summary>
        private AudioChannelData[] m_audioChannels = null;
        /// <summary>
        /// Keyed by the sound id from bank metadata. An entry can be shared by several banks, each
        /// of which adds a bank reference.
        /// </summary>
        private Dictionary<string, AudioClipData> m_audioClipFiles = null;
        private GameObject m_audioSourcePrefab = null;
        private Pool<PlayingAudioData> m_playingAudioPool = null;
        /// <summary>
        /// Id-to-instance lookup used by every per-instance method. StopSound removes an instance
        /// from it and from m_playingAudioList together.
        /// </summary>
        private Dictionary<int, PlayingAudioData> m_playingAudioDictionary = null;
        /// <summary>
        /// One list per channel, in play order. PlaySound relies on this order when it has to stop
        /// a sound to free a source.
        /// </summary>
        private List<PlayingAudioData>[] m_playingAudioList = null;
        private int m_identifierGenerator = int.MinValue;

        /// <summary>
        /// Pooled record for one playing instance: its id, its clip data, the source it occupies,
        /// and an optional volume tween with a completion callback.
        /// </summary>
        private class PlayingAudioData : PooledItem {
            public int Identifier = int.MinValue;
            public AudioClipData AudioClipData = null;
            public PooledAudioSource PooledAudioSource = null;
            /// <summary>
            /// Set by CrossFade after it has already decremented the clip's playing count, so
            /// StopSound does not decrement it a second time.
            /// </summary>
            public bool InstanceCountReleased = false;

            /// <summary>
            /// Needed to read the current global volume inside TransitionVolume and Update.
            /// </summary>
            public AudioService ActiveService = null;
            private FloatTween m_volumeTransition = null;
            private System.Action<int> m_volumeCallback;

            /// <summary>
            /// Clears the tween, id and references so a reused record carries nothing over from the
            /// previous sound.
            /// </summary>
            public override void OnPooledItemReset() {
                ClearTransitions();
                Identifier = AudioService.k_invalidAudioId;
                InstanceCountReleased = false;
                AudioClipData = null;
                PooledAudioSource = null;
            }

            public void ClearTransitions() {
                m_volumeTransition = null;
            }

            /// <summary>
            /// The tween starts from the source's current volume, with the base and global scaling
            /// taken out, and runs from now to now + in_duration.
            /// </summary>
            public void TransitionVolume(float in_duration, float in_targetVolume, System.Action<int> callback = null) {
                // Example: with global volume 1, base volume 0.5 and a source volume of 0.4,
                // startVolume is 0.8. A zero scale gives a start of 0 rather than dividing by
                // zero.
                float scale = ActiveService.GetGlobalVolume() * AudioClipData.m_baseVolume;
                float startVolume = scale > 0.0f ? PooledAudioSource.GetVolume() / scale : 0.0f;
                m_volumeTransition = new FloatTween(Time.time, Time.time + in_duration, startVolume, in_targetVolume);
                m_volumeCallback = callback;
            }

            /// <summary>
            /// Called by ServiceUpdate only while the source is still playing.
            /// </summary>
            public void Update() {
                if(m_volumeTransition != null) {
                    // Advances the tween by the game time channel's delta, then reapplies the
                    // scaling. A tween value of 0.6 with base 0.5 and global 1 sets the source to
                    // 0.3. Channel volume is not part of this product.
                    PooledAudioSource.SetVolume(ActiveService.GetGlobalVolume() * AudioClipData.m_baseVolume * m_volumeTransition.UpdateWithDeltaX(Time.getDeltaTime(TimeChannel.GAME)));
                    if(m_volumeTransition.IsFinished()) {
                        // The callback is copied and the fields are cleared before it runs. This
                        // lets the callback start a new transition, or stop and recycle this
                        // record, without that work being cleared afterwards.
                        var tempCallback = m_volumeCallback;
                        m_volumeTransition = null;
                        m_volumeCallback = null;
                        if(tempCallback != null) {
                            tempCallback(Identifier);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the AudioSources object under the global director with one child object per
        /// channel, creates a channel pool from the prefab for each, then sets up the clip
        /// dictionary and the instance tracking.
        /// </summary>
        public AudioService() {
            // Create the audio sources root
            GameObject audioSourcesRoot = new GameObject(k_audioSourcesContainer);
            audioSourcesRoot.transform.SetParent(GlobalDirector.GetGlobalDirectorTransform());
            audioSourcesRoot.transform.localPosition = Vector3.zero;

            // Load the audio source prefab
            m_audioSourcePrefab = AssetBundleService.LoadResource<GameObject>(k_audioSourcesPrefab, ".prefab");

            // Initialize all the audio channels
            m_audioChannels = new AudioChannelData[(int)AudioChannels.TOTAL];
            // Kept parallel to m_audioChannels so both are indexed by the same channel number.
            m_playingAudioList = new List<PlayingAudioData>[m_audioChannels.Length];
            for(int i = 0; i < m_audioChannels.Length; ++i) {
                AudioChannels channel = (AudioChannels)i;
                GameObject channelRoot = new GameObject(channel.ToString());
                channelRoot.transform.SetParent(audioSourcesRoot.transform);
                channelRoot.transform.localPosition = Vector3.zero;
                m_audioChannels[i] = new AudioChannelData(channel, channelRoot.transform, m_audioSourcePrefab);
                m_playingAudioList[i] = new List<PlayingAudioData>();
            }

            // Clean the prefab
            m_audioSourcePrefab = null;

            // Create a dictionary for all the audio clips
            m_audioClipFiles = new Dictionary<string, AudioClipData>();

            // Create pools of playing audio to minimize intantiations and Garbage collection
            m_playingAudioPool = new Pool<PlayingAudioData>("AudioInstancesPool", k_playingAudioPoolCapacity, true, null);
            m_playingAudioDictionary = new Dictionary<int, PlayingAudioData>();

            // Must come after the channels exist, because it sets each channel's volume and
            // records the mode.
            SetMuteMode(AudioMuteMode.UNMUTED);
        }

        public sealed override void OnUnregister() {
            // Ids are collected first, because StopSound removes entries from the very lists being
            // walked.
            List<int> playingAudioIds = new List<int>();
            for(int i = 0; i < m_playingAudioList.Length; ++i) {
                for(int j = 0; j < m_playingAudioList[i].Count; ++j) {
                    playingAudioIds.Add(m_playingAudioList[i][j].Identifier);
                }
            }

            for(int i = 0; i < playingAudioIds.Count; ++i) {
                StopSound(playingAudioIds[i]);
            }

            for(int i = 0; i < m_audioChannels.Length; ++i) {
                m_audioChannels[i].ResetAudioChannel();
                m_playingAudioList[i].Clear();
            }

            // With all instances stopped, the channels, lists, record pool and dictionary are
            // reset to empty.
            m_playingAudioPool.PoolReset();
            m_playingAudioDictionary.Clear();

            // Every loaded clip is unloaded whatever banks reference it, then the clip table is
            // emptied.
            foreach(var value in m_audioClipFiles) {
                AudioClipData audioData = value.Value;
                for(int i = 0; i < audioData.m_audioClip.Length; ++i) {
                    if(audioData.m_audioClip[i] != null) {
                        Resources.UnloadAsset(audioData.m_audioClip[i]);
                    }
                }
            }
            m_audioClipFiles.Clear();
        }

        /// <summary>
        /// Plays a 2D sound and returns an ID to identify the sound
        /// </summary>
        public int Play2DSound(string in_soundId, int in_timeSamples = 0) {
            // A 2D sound is placed at the origin with spatial blend 0, so its position has no
            // audible effect.
            return PlaySound(in_soundId, false, Vector3.zero, in_timeSamples);
        }

        /// <summary>
        /// Plays a 3D sound on the specified position and returns an ID to identify the sound
        /// </summary>
        public int Play3DSound(string in_soundId, Vector3 in_position, int in_timeSamples = 0) {
            return PlaySound(in_soundId, true, in_position, in_timeSamples);
        }

        /// <summary>
        /// Walks the clip's channel list from the end, so ids come back newest first. An unknown
        /// sound id gives an empty array.
        /// </summary>
        public int[] GetAudioInstanceIds(string in_soundId) {
            AudioClipData audioData = DictionaryUtils.TryGetValue(m_audioClipFiles, in_soundId);
            if(audioData == null) {
                return new int[0];
            }

            int audioChannelIndex = (int)audioData.m_channel;
            var instanceList = m_playingAudioList[audioChannelIndex];

            List<int> returnList = new List<int>();
            for(int i = instanceList.Count - 1; i >= 0; --i) {
                if(instanceList[i].AudioClipData == audioData) {
                    returnList.Add(instanceList[i].Identifier);
                }
            }
            return returnList.ToArray();
        }

        public AudioClipData GetAudioClipData(string in_soundID) {
            return DictionaryUtils.TryGetValue(m_audioClipFiles, in_soundID);
        }

        /// <summary>
        /// Checks run in this order: known id, not played this frame, below the instance limit,
        /// then a source is obtained. Only after all pass is the clip started and an id issued.
        /// </summary>
        private int PlaySound(string in_soundId, bool in_is3D, Vector3 in_position, int in_timeSamples) {
            AudioClipData audioData = DictionaryUtils.TryGetValue(m_audioClipFiles, in_soundId);
            if(audioData == null) {
                return k_invalidAudioId;
            }

            // Don't play the sound if a certain gap hasnt passed since the last time
            if(Time.unscaledTime <= audioData.m_lastPlayedTime) {
                return k_invalidAudioId;
            }

            // Don't play the sound if max number of instances is played
            if(audioData.m_currentPlayingInstances >= audioData.m_maxPlayingInstances) {
                return k_invalidAudioId;
            }

            int audioChannelIndex = (int)audioData.m_channel;
            AudioChannelData audioChannel = m_audioChannels[audioChannelIndex];

            // Try to get an audio source for the sound
            PooledAudioSource audioSource = audioChannel.m_audioPool.GetItem() as PooledAudioSource;
            if(audioSource == null) {
                // Try to deplete a non looping sound
                PlayingAudioData audioToDeplete = null;
                // The list is in play order, so the first non-looping entry is the oldest one-shot
                // sound on the channel. Stopping it returns its source to the pool for the retry
                // below.
                for(int i = 0; i < m_playingAudioList[audioChannelIndex].Count; ++i) {
                    if(m_playingAudioList[audioChannelIndex][i].AudioClipData.m_playMode != AudioService.AudioPlayMode.LOOPING) {
                        audioToDeplete = m_playingAudioList[audioChannelIndex][i];
                        break;
                    }
                }

                if(audioToDeplete != null) {
                    StopSound(audioToDeplete.Identifier);
                    audioSource = audioChannel.m_audioPool.GetItem() as PooledAudioSource;
                }

                // If every instance on the channel loops, or the retry still fails, the request is
                // rejected.
                if(audioSource == null) {
                    return k_invalidAudioId;
                }
            }


            // NONE, or any other pitch mode, keeps the pitch at exactly 1.
            float pitch = 1.0f;
            if(audioData.m_pitchMode == AudioClipData.PitchMode.LARGE_VARIANCE) {
                pitch += UnityEngine.Random.Range(k_largePitchVariances[0], k_largePitchVariances[1]);
            } else if(audioData.m_pitchMode == AudioClipData.PitchMode.SMALL_VARIANCE) {
                pitch += UnityEngine.Random.Range(k_smallVariances[0], k_smallVariances[1]);
            }
            

            // Assign audio configuration to the source
            audioSource.Play(audioData.GetRandomClip(), in_is3D, in_position, audioChannel.m_channelVolume * audioData.m_baseVolume * m_globalVolume, audioData.m_playMode == AudioPlayMode.LOOPING, pitch, in_timeSamples);

            // Configure the sound for the specified configuration
            audioData.m_lastPlayedTime = Time.unscaledTime;
            audioData.m_currentPlayingInstances++;

            // Keep track of the current playing sound
            PlayingAudioData playingInstance = m_playingAudioPool.GetItem() as PlayingAudioData;
            // Pre-incrementing yields a fresh id for each play. The id is added to the dictionary
            // below, and StopSound removes it from there.
            playingInstance.Identifier = ++m_identifierGenerator;
            playingInstance.AudioClipData = audioData;
            playingInstance.PooledAudioSource = audioSource;
            playingInstance.ActiveService = this;
            m_playingAudioList[audioChannelIndex].Add(playingInstance);
            m_playingAudioDictionary.Add(playingInstance.Identifier, playingInstance);

            return playingInstance.Identifier;
        }

        public void StopSound(int in_soundInstanceId) {
            StopSound(in_soundInstanceId, true);
        }

        /// <summary>
        /// in_reduceInstanceCount is false only for the CrossFade completion callback, whose
        /// instance count was already released.
        /// </summary>
        private void StopSound(int in_soundInstanceId, bool in_reduceInstanceCount) {
            PlayingAudioData audioData = DictionaryUtils.TryGetValue(m_playingAudioDictionary, in_soundInstanceId);

            if(audioData != null) {
                int audioChannelIndex = (int)audioData.AudioClipData.m_channel;
                AudioChannelData audioChannel = m_audioChannels[audioChannelIndex];

                // Return the playing instance to its pool
                audioChannel.m_audioPool.ReturnToPool(audioData.PooledAudioSource);

                // Reset the proper data
                if(in_reduceInstanceCount && !audioData.InstanceCountReleased) {
                    audioData.AudioClipData.m_currentPlayingInstances--;
                }

                // Remove the playing sound from the playing list
                m_playingAudioList[audioChannelIndex].Remove(audioData);
                m_playingAudioDictionary.Remove(audioData.Identifier);
                // The record goes back to its pool last, because its fields are read by the
                // removals above.
                m_playingAudioPool.ReturnToPool(audioData);
            }
        }

        public void UpdateSoundPosition(int in_soundInstanceId, Vector3 in_position) {
            PlayingAudioData audioData = DictionaryUtils.TryGetValue(m_playingAudioDictionary, in_soundInstanceId);

            if(audioData != null) {
                audioData.PooledAudioSource.SetPosition(in_position);
            }
        }

        /// <summary>
        /// Returns the source's actual volume, which includes the base and global scaling. An
        /// unknown id gives 0.
        /// </summary>
        public float GetSoundVolume(int in_soundInstanceId) {
            float volume = 0;
            PlayingAudioData audioData = DictionaryUtils.TryGetValue(m_playingAudioDictionary, in_soundInstanceId);

            if(audioData != null) {
                volume = audioData.PooledAudioSource.GetVolume();
            }

            return volume;
        }

        public void SetSoundVolume(int in_soundInstanceId, float in_volume) {
            PlayingAudioData audioData = DictionaryUtils.TryGetValue(m_playingAudioDictionary, in_soundInstanceId);

            if(audioData != null) {
                // While the mute mode covers this channel, or all channels through TOTAL, the call
                // is ignored so a muted source stays silent.
                var muteList = ExtendedAudioChannels.GetAudioChannelsToMute(MuteMode);
                if(muteList.Contains(AudioChannels.TOTAL) || muteList.Contains(audioData.AudioClipData.m_channel)) {
                    return;
                }
                // Example: in_volume 1, base 0.5 and global 0.8 set the source to 0.4. Channel
                // volume is not applied here.
                audioData.PooledAudioSource.SetVolume(in_volume * audioData.AudioClipData.m_baseVolume * m_globalVolume);
            }
        }

        public bool IsSoundPlaying(int in_audioInstanceId) {
            PlayingAudioData audioData = DictionaryUtils.TryGetValue(m_playingAudioDictionary, in_audioInstanceId);

            // False both for an unknown id and for a tracked instance whose source has stopped.
            return audioData != null && audioData.PooledAudioSource.IsPlaying();
        }

        public int GetSoundTimeSample(int in_audioInstanceId) {
            PlayingAudioData audioData = DictionaryUtils.TryGetValue(m_playingAudioDictionary, in_audioInstanceId);

            int timeSample = 0;
            if(audioData != null) {
                timeSample = audioData.PooledAudioSource.GetTimeSample();
            }

            return timeSample;
        }

        public void StopChannel(AudioChannels in_channel) {
            // The ids are copied first, because StopSound removes items from the list being read.
            int[] ids = new int[m_playingAudioList[(int)in_channel].Count];
            for(int i = 0; i < m_playingAudioList[(int)in_channel].Count; ++i) {
                ids[i] = m_playingAudioList[(int)in_channel][i].Identifier;
            }
            for(int i = 0; i < ids.Length; ++i) {
                StopSound(ids[i]);
            }
        }

        /// <summary>
        /// Once per frame, it updates the tweens of playing instances. Instances whose source is no
        /// longer playing, such as a one-shot that reached its end, are collected and stopped after
        /// the loops so the lists are not changed mid-walk.
        /// </summary>
        public sealed override void ServiceUpdate() {
            List<int> removeList = new List<int>();
            for(int i = 0; i < m_playingAudioList.Length; ++i) {
                for(int j = 0; j < m_playingAudioList[i].Count; ++j) {
                    PlayingAudioData currentAudioData = m_playingAudioList[i][j];
                    if(!currentAudioData.PooledAudioSource.IsPlaying()) {
                        removeList.Add(currentAudioData.Identifier);
                    } else {
                        currentAudioData.Update();
                    }
                }
            }

            for(int i = 0; i < removeList.Count; ++i) {
                StopSound(removeList[i]);
            }
        }

        /// <summary>
        /// This method is to mute all the audio, used in debugging and when is out of focus
        /// </summary>
        public void SetMuteMode(AudioMuteMode in_muteMode) {
            // An empty mute list unmutes everything, and one containing TOTAL mutes everything.
            // Otherwise each channel is muted or unmuted by whether it is listed.
            var muteList = ExtendedAudioChannels.GetAudioChannelsToMute(in_muteMode);
            // A null list changes nothing, and MuteMode keeps its previous value.
            if(muteList != null) {
                if(muteList.Count == 0) {
                    UnmuteAll();
                } else if(muteList.Contains((AudioChannels.TOTAL))) {
                    MuteAll();
                } else {
                    for(int i = 0; i < (int)AudioChannels.TOTAL; ++i) {
                        AudioChannels channel = (AudioChannels)i;
                        if(muteList.Contains(channel)) {
                            MuteChannel(channel);
                        } else {
                            UnmuteChannel(channel);
                        }
                    }
                }
                MuteMode = in_muteMode;
            }
        }

        /// <summary>
        /// This method allows to modify the current volume of a specific channel
        /// </summary>
        public void SetChannelVolume(AudioChannels in_channel, float in_volume) {
            // The value is clamped to 0 to 1, so 1.4 is stored as 1 and -0.2 as 0.
            AudioChannelData channel = m_audioChannels[(int)in_channel];
            channel.m_channelVolume = Mathf.Clamp(in_volume, 0.0f, 1.0f);

            // Modify all the sounds currently playing on the channel
            for(int i = 0; i < m_playingAudioList[(int)in_channel].Count; ++i) {
                // Each playing source on the channel is set to channel volume times global volume.
                // Example: channel 0.5 and global 0.8 give 0.4.
                m_playingAudioList[(int)in_channel][i].PooledAudioSource.SetVolume(channel.m_channelVolume * m_globalVolume);
            }
        }

        public float GetChannelVolume(AudioChannels in_channel) {
            AudioChannelData channel = m_audioChannels[(int)in_channel];
            return channel.m_channelVolume;
        }

        public float GetGlobalVolume() {
            return m_globalVolume;
        }

        public void SetGlobalVolume(float volume) {
            // Stored without clamping, then reapplied to every playing source as its channel
            // volume times this value.
            m_globalVolume = volume;
            for(int i = 0; i < m_audioChannels.Length; ++i) {
                AudioChannelData channel = m_audioChannels[(int)i];
                // Modify all the sounds currently playing on the channel
                for(int j = 0; j < m_playingAudioList[i].Count; ++j) {
                    m_playingAudioList[i][j].PooledAudioSource.SetVolume(channel.m_channelVolume * m_globalVolume);
                }
            }
        }

        public void MuteChannel(AudioChannels in_channel) {
            SetChannelVolume(in_channel, 0.0f);
        }

        /// <summary>
        /// The given channel is left as it is; it is not unmuted.
        /// </summary>
        public void MuteAllChannelsExcept(AudioChannels in_channel) {
            for(int i = 0; i < (int)AudioChannels.TOTAL; ++i) {
                if(i != (int)in_channel) {
                    SetChannelVolume((AudioChannels)i, 0.0f);
                }
            }
        }

        public void UnmuteChannel(AudioChannels in_channel) {
            // Restores whatever value GetVolume returns for this channel.
            SetChannelVolume(in_channel, in_channel.GetVolume());
        }

        public void UnmuteAllChannelsExcept(AudioChannels in_channel) {
            for(int i = 0; i < (int)AudioChannels.TOTAL; ++i) {
                if(i != (int)in_channel) {
                    SetChannelVolume((AudioChannels)i, ((AudioChannels)i).GetVolume());
                }
            }
        }

        public void MuteAll() {
            for(int i = 0; i < (int)AudioChannels.TOTAL; ++i) {
                SetChannelVolume((AudioChannels)i, 0.0f);
            }
        }

        public void UnmuteAll() {
            for(int i = 0; i < (int)AudioChannels.TOTAL; ++i) {
                AudioChannels channel = (AudioChannels)i;
                SetChannelVolume(channel, channel.GetVolume());
            }
        }

        public void LoadAudioBank(string in_bankFilepath) {
            // Reads the bank's metadata and merges its sounds into the clip table.
            AudioBankResource bankResource = new AudioBankResource(in_bankFilepath);

            CreateAudioData(bankResource);
        }

        /// <summary>
        /// For each sound id, an existing entry may gain a reference to this bank. Otherwise the
        /// sound's clips are loaded and a new entry is added.
        /// </summary>
        private void CreateAudioData(AudioBankResource in_resource) {
            AudioBankResource.AudioMetaData[] audioMetaDataArray = in_resource.GetAudioData();

            for(int i = 0; i < audioMetaDataArray.Length; ++i) {
                AudioBankResource.AudioMetaData audioMetaData = audioMetaDataArray[i];
                List<string> audioClipPaths = new List<string>(audioMetaData.ResourcePaths);

                // Search to see if theres an available audio data with that name already loaded
                AudioClipData audioData = DictionaryUtils.TryGetValue(m_audioClipFiles, audioMetaData.Id);
                if(audioData != null) {
                    // Check if its the same audio data that is being loaded reference in the audio data
                    bool isSameData = true;
                    // Passes when every path already stored appears among the new paths. Extra new
                    // paths do not make it fail.
                    for(int j = 0; j < audioData.m_audioClipPaths.Length && isSameData; ++j) {
                        isSameData &= audioClipPaths.Contains(audioData.m_audioClipPaths[j]);
                    }

                    bool sameChannel = audioData.m_channel == audioMetaData.Channel;

                    // If the paths or the channel differ, the existing entry is kept unchanged and
                    // this bank gets no reference to it.
                    if(isSameData && sameChannel) {
                        // Add a new reference to the bank
                        audioData.AddBankReference(in_resource.GetAudioBankIdentifier());
                    }
                } else {
                    // Load the audio clip
                    List<AudioClip> audioClips = new List<AudioClip>();
                    for(int j = 0; j < audioClipPaths.Count; ++j) {
                        // Each path is loaded with the ".wav" extension. Clips that fail to load
                        // are skipped, so m_audioClip can be shorter than m_audioClipPaths.
                        AudioClip clip = AssetBundleService.LoadResource<AudioClip>(audioClipPaths[j], ".wav");
                        if(clip != null) {
                            audioClips.Add(clip);
                        }
                    }

                    // No audio data loaded, create a new one
                    audioData = new AudioClipData(
                        audioClipPaths.ToArray(), audioClips.ToArray(), in_resource.GetAudioBankIdentifier(), audioMetaData.MaxNumberInstances,
                        audioMetaData.Channel, audioMetaData.Looping ? AudioPlayMode.LOOPING : AudioPlayMode.ONCE, audioMetaData.PitchMode, audioMetaData.Volume);

                    m_audioClipFiles.Add(audioMetaDataArray[i].Id, audioData);
                }
            }
        }

        /// <summary>
        /// Entries referenced by this bank are either dropped, stopping and unloading their clips,
        /// or just lose this bank's reference when other banks still hold one.
        /// </summary>
        public void UnloadAudioBank(string in_bankName) {
            List<string> removeAudioData = new List<string>();
            foreach(var keyValue in m_audioClipFiles) {
                AudioClipData currentAudioData = keyValue.Value;
                if(currentAudioData.HasBankReference(in_bankName)) {
                    // Remove the audio data
                    if(currentAudioData.GetNumberReferences() <= 1) {
                        // Stop all the sounds that are playing of that clip
                        for(int i = m_playingAudioList[(int)currentAudioData.m_channel].Count - 1; i >= 0; --i) {
                            PlayingAudioData playingAudio = m_playingAudioList[(int)currentAudioData.m_channel][i];
                            if(playingAudio.AudioClipData == currentAudioData) {
                                StopSound(playingAudio.Identifier);
                            }
                        }

                        for(int i = 0; i < currentAudioData.m_audioClip.Length; ++i) {
                            if(currentAudioData.m_audioClip[i] != null) {
                                Resources.UnloadAsset(currentAudioData.m_audioClip[i]);
                            }
                        }

                        // Keys are queued and removed after the foreach, because a Dictionary
                        // cannot be modified while it is being enumerated.
                        removeAudioData.Add(keyValue.Key);
                    } else {
                        currentAudioData.RemoveReference(in_bankName);
                    }
                }
            }

            for(int i = 0; i < removeAudioData.Count; ++i) {
                m_audioClipFiles.Remove(removeAudioData[i]);
            }
        }

        /// <summary>
        /// Fades the first instance to 0 and then stops it, while fading the second from 0 up to
        /// in_targetVolume. -1 means the target is the channel's volume.
        /// </summary>
        public void CrossFade(int in_audioInstanceIdToStop, int in_audioInstanceIdToStart, float in_duration = 1.0f, float in_targetVolume = -1.0f) {
            PlayingAudioData stopData = DictionaryUtils.TryGetValue(m_playingAudioDictionary, in_audioInstanceIdToStop);

            if(stopData != null) {
                // The fading-out instance stops counting toward the clip's limit right away, so
                // another instance of the same sound can start while it fades.
                stopData.AudioClipData.m_currentPlayingInstances--;
                stopData.InstanceCountReleased = true;

                SetSoundVolumeTransition(in_audioInstanceIdToStop, in_duration, 0.0f, (in_instanceId) => {
                    StopSound(in_instanceId, false);
                });
            }

            // Zeroes the incoming sound first so the tween starts from silence. SetSoundVolume
            // skips this while the channel is muted.
            SetSoundVolume(in_audioInstanceIdToStart, 0.0f);
            SetSoundVolumeTransition(in_audioInstanceIdToStart, in_duration, in_targetVolume);
        }

        /// <summary>
        /// Unknown ids are ignored. The tween runs in PlayingAudioData.Update and calls callback
        /// with the instance id when it ends.
        /// </summary>
        private void SetSoundVolumeTransition(int in_audioInstanceId, float in_duration = 1.0f, float in_targetVolume = -1.0f, System.Action<int> callback = null) {
            PlayingAudioData audioData = DictionaryUtils.TryGetValue(m_playingAudioDictionary, in_audioInstanceId);

            if(audioData == null) {
                return;
            }

            // -1 is the default that picks the channel volume. Example: with a channel volume of
            // 0.7, the tween ends at 0.7, and the source ends at 0.7 times base times global.
            if(in_targetVolume == -1.0f) {
                AudioChannelData audioChannel = m_audioChannels[(int)audioData.AudioClipData.m_channel];
                in_targetVolume = audioChannel.m_channelVolume;
            }

            audioData.TransitionVolume(in_duration, in_targetVolume, callback);
        }
    }
}
