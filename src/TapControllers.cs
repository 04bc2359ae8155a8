/*
 * Counts taps between two controllers with a trigger sphere and toggles the handheld once the
 * configured number of taps arrives within a timeout. On entry the sphere grows, so the
 * controllers must separate further before an exit registers. Depending on ToggleOnTapExit, the
 * toggle fires on the last entry or on the exit that follows it. A realtime coroutine started by
 * the first tap plays a timeout sound and resets the count if the sequence does not finish in
 * time.
 */
using System.Collections;
using UnityEngine;

namespace VH
{
    public class TapControllers : MonoBehaviour 
    {
        private static TapControllers instance_;
        public static TapControllers Instance => CreateInstance();

        [SerializeField] private HandheldSettings handheldSettings;
        [SerializeField] private Transform otherSphere;
        //Sizes of the hit sphere for when the tap gesture has happened/
        //Triggers the controller UnLock/Lock state
        private float enterSphereSize = 0.085f;
        /// <summary>
        /// This value is a fraction of the entry size rather than an absolute size; EnterExitMode
        /// applies it.
        /// </summary>
        private float exitSphereSize = 0.15f;

        private Coroutine waitCoroutine;
        private float firstTouchTime;
        private byte tapCount;
        private bool exitMode;

        public static TapControllers CreateInstance()
        {
            if (instance_ != null)
            {
                return instance_;
            }

            var found = FindAnyObjectByType<TapControllers>(FindObjectsInactive.Include);
            if (found)
            {
                instance_ = found;
                return found;
            }

            return instance_;
        }

        private void OnTriggerEnter(Collider collider)
        {
            // Taps count only when at least two controllers are present. Once the tap count
            // reaches NumOfTaps, further entries are ignored until a toggle or a reset.
            if (DeviceManager.NumOfControllers < 2)
            {
                return;
            }

            if (tapCount >= handheldSettings.NumOfTaps)
            {
                return;
            }

            // The tap sound is placed halfway between the other collider and this sphere.
            Vector3 contactPoint = (collider.transform.position + transform.position) / 2;
            RegisterTap(contactPoint);

            EnterExitMode();
        }

        private IEnumerator WaitForTimeout()
        {
            float waitTime = handheldSettings.TapTimeout;

            // The wait uses real time, so a changed time scale does not stretch the timeout.
            yield return new WaitForSecondsRealtime(waitTime);

            TapTimeout(false);
        }

        private void TapTimeout(bool silent)
        {
            tapCount = 0;
            exitMode = false;
            transform.localScale = new Vector3(enterSphereSize, enterSphereSize, enterSphereSize);

            if (silent)
            {
                return;
            }

            DebugUtilities.Log("Tap timeout!");
            SoundManager.Instance.PlaySoundEffect(SoundEffect.TapTimeout);
        }

        private bool CheckForTimeout()
        {
            float timeSinceFirstTouch = Time.realtimeSinceStartup - firstTouchTime;

            if (timeSinceFirstTouch > handheldSettings.TapTimeout)
            {
                TapTimeout(true);
                return true;
            }

            return false;
        }

        private void EnterExitMode()
        {
            exitMode = true;
            // With the defaults, 0.085 + 0.085 × 0.15 = 0.09775, so the sphere grows by 15% while
            // the controllers stay in contact.
            float currentSphereSize = enterSphereSize + (enterSphereSize * exitSphereSize);
            transform.localScale = new Vector3(currentSphereSize, currentSphereSize, currentSphereSize);
        }

        private void OnTriggerExit()
        {
            if (!exitMode)
            {
                return;
            }
            exitMode = false;

            transform.localScale = new Vector3(enterSphereSize, enterSphereSize, enterSphereSize);

            if (handheldSettings.ToggleOnTapExit && tapCount == handheldSettings.NumOfTaps)
            {
                // When the tap window has already passed, this resets the count and exit state
                // without a sound before the toggle runs.
                CheckForTimeout();
                ToggleHandheldLockInputs();
            }
        }

        private void RegisterTap(Vector3 contactPoint)
        {
            // The timeout check runs first, so a sequence whose first tap is too old starts again
            // from zero.
            CheckForTimeout();
            
            tapCount++;
            DebugUtilities.Log($"Controllers tapped {tapCount} time(s)!");

            // In this mode the toggle fires on the final entry and returns before the tap sound.
            // With NumOfTaps set to 1, it also returns before the timeout coroutine starts.
            if (!handheldSettings.ToggleOnTapExit && tapCount == handheldSettings.NumOfTaps)
            {
                ToggleHandheldLockInputs();
                return;
            }

            SoundManager.Instance.PlayTapSound(contactPoint);

            if (tapCount == 1)
            {
                firstTouchTime = Time.realtimeSinceStartup;
                waitCoroutine = StartCoroutine(WaitForTimeout());
            }
        }

        private void ToggleHandheldLockInputs()
        {
            if (waitCoroutine != null)
            {
                // Stopping the pending timeout keeps it from playing the timeout sound and
                // resetting after a successful toggle.
                StopCoroutine(waitCoroutine);
            }

            HandheldManager.Instance.ToggleHandheld();
            tapCount = 0;
        }

        public void SetEnterSphereSize(float size)
        {
            enterSphereSize = size;
            Vector3 newSize = new Vector3(size, size, size);
            transform.localScale = newSize;
            otherSphere.localScale = newSize;
        }

        public void SetExitSphereSize(float size)
        {
            // The new fraction takes effect on the next entry, when EnterExitMode recomputes the
            // sphere size.
            exitSphereSize = size;
        }
    }
}
