/*
 * Plays UI sound effects through the AudioSource on its own GameObject and positional
 * controller-tap sounds through a separate source. Volumes and the on/off switch come from
 * HandheldSettings. Other scripts reach it through the lazily found static Instance.
 */
using UnityEngine;

namespace VH
{
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager instance_;
        public static SoundManager Instance => CreateInstance();
        
        [SerializeField] private HandheldSettings handheldSettings;
        [SerializeField] private AudioSource tapControllersSrc;
        [SerializeField] private AudioClip appLoadedClip, controllerTapClip, tapTimeoutClip, handheldEnableClip, handheldDisableClip;

        /// <summary>
        /// The field is static, so every SoundManager shares it, and whichever Awake ran last
        /// decides its value.
        /// </summary>
        private static AudioSource audioSource;
        
        public static SoundManager CreateInstance()
        {
            if (instance_ != null)
            {
                return instance_;
            }

            // Only active objects are searched. If none is found, the method returns null and
            // searches again on the next call.
            var found = FindAnyObjectByType<SoundManager>();
            if (found)
            {
                instance_ = found;
                return found;
            }

            return instance_;
        }
        
        private void Awake()
        {
            audioSource = gameObject.GetComponent<AudioSource>();
        }
        
        public void PlaySoundEffect(SoundEffect sound)
        {
            // Playback is stopped before the enabled check, so with sound effects turned off, a
            // request still cuts a clip that is playing.
            if(audioSource.isPlaying)
            {
                audioSource.Stop();
            }
            
            if(!handheldSettings.SfxEnabled)
            {
                return;
            }
            
            audioSource.volume = handheldSettings.GetSoundVol(sound);

            AudioClip audioSchmip = sound switch
            {
                SoundEffect.AppLoaded => appLoadedClip,
                SoundEffect.ControllerTap => controllerTapClip,
                SoundEffect.TapTimeout => tapTimeoutClip,
                SoundEffect.HandheldEnable => handheldEnableClip,
                SoundEffect.HandheldDisable => handheldDisableClip,
                _ => null,
            };

            // An enum value without a mapped clip yields null, and nothing is played.
            if (audioSchmip != null)
            {
                audioSource.PlayOneShot(audioSchmip);
            }
        }

        public void PlayTapSound(Vector3 soundOrigin)
        {
            if(tapControllersSrc.isPlaying)
            {
                tapControllersSrc.Stop();
            }
            
            if(!handheldSettings.SfxEnabled)
            {
                return;
            }
            
            // Moving the source to the given point makes the tap sound come from where the
            // controllers touched.
            tapControllersSrc.transform.position = soundOrigin;
            tapControllersSrc.volume = handheldSettings.GetSoundVol(SoundEffect.ControllerTap);
            tapControllersSrc.PlayOneShot(controllerTapClip);
        }
        
        public void SetSfxEnabled(bool enabled)
        {
            // This only enables or disables the component; HandheldSettings.SfxEnabled is left
            // unchanged.
            audioSource.enabled = enabled;
        }
    }
}
