/*
 * Shows or hides the chatbox and avatar indicator objects through static methods that find the
 * scene instance lazily. Initialize hides both indicators. A missing instance is logged and
 * ignored, and so is an icon with no matching object.
 */
using UnityEngine;

namespace VH
{
    public class OverlayIndicators : MonoBehaviour
    {
        private static OverlayIndicators instance_;

        [SerializeField] GameObject chatboxIndicator;
        [SerializeField] GameObject avatarIndicator;

        static public OverlayIndicators Instance {
            get
            {
                // Includes inactive objects, so indicators can be set while the overlay is
                // disabled. A null result is not cached, so the search repeats on each call until
                // an instance is found.
                if (instance_ == null) instance_ = FindAnyObjectByType<OverlayIndicators>(FindObjectsInactive.Include);
                return instance_;
            }
        }

        static public void Initialize()
        {
            SetIndicatorActive(IndicatorIcon.OscChatbox, false);
            SetIndicatorActive(IndicatorIcon.OscAvatarParams, false);
        }

        static public void SetIndicatorActive(IndicatorIcon icon, bool value)
        {
            OverlayIndicators instance = Instance;
            if (instance == null)
            {
                Debug.Log("Error: Overlay Indicators wasn't able to find an instance of itself");
                return;
            }

            GameObject obj = icon switch
            {
                IndicatorIcon.OscChatbox => instance.chatboxIndicator,
                IndicatorIcon.OscAvatarParams => instance.avatarIndicator,
                _ => null,
            };

            if (obj == null) return;
            obj.SetActive(value);
        }
    }
}
