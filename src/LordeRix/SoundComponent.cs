/*
 * Lets a GameObject play its configured sound id as a 2D sound. The call does nothing until the
 * global director is ready and an AudioService is registered, and the instance id returned is
 * discarded.
 */
using UnityEngine;

namespace LordeRix {
    public class SoundComponent : MonoBehaviour {
        public string m_soundID = string.Empty;

        public void Play2DSound() {
            AudioService audioService = null;
            if(GlobalDirector.IsGlobalDirectorReady()) {
                audioService = GlobalDirector.Service<AudioService>();
            }
            if(audioService != null) {
                audioService.Play2DSound(m_soundID);
            }
        }
    }
}
