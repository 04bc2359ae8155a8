/*
 * Applies the handheld scale and tilt to two overlays and their shared container transform. It
 * does so when TrackingSettings raises its scale or angle event, or when other code calls the
 * public setters directly. A lazily resolved static Instance gives other scripts access without a
 * serialized reference.
 */
using UnityEngine;

namespace VH
{
    public class HandheldOverlaysHandler : MonoBehaviour
    {
        private static HandheldOverlaysHandler _instance;

        public static HandheldOverlaysHandler Instance
        {
            get
            {
                // The lookup includes inactive objects, so the handler is found even while its
                // GameObject is disabled. The first result is then cached.
                if (_instance == null)
                {
                    _instance = FindAnyObjectByType<HandheldOverlaysHandler>(FindObjectsInactive.Include);
                }

                return _instance;
            }
        }
        
        [SerializeField] private Transform _overlaysContainer;
        [SerializeField] private Unity_Overlay _mainOverlay, _topOverlay;
        
        private void Awake()
        {
            // TrackingController subscribes to the same scale event, so one scale change resizes
            // the overlays here and recomputes the hand offsets there.
            TrackingSettings.OnSetHandheldScale += OnSetHandheldScale;
            TrackingSettings.OnSetHandheldAngle += OnSetHandheldAngle;
        }

        private void OnDestroy()
        {
            TrackingSettings.OnSetHandheldScale -= OnSetHandheldScale;
            TrackingSettings.OnSetHandheldAngle -= OnSetHandheldAngle;
        }

        private void OnSetHandheldScale(float value)
        {
            SetHandheldOverlayScale(value);
        }
        
        private void OnSetHandheldAngle(float value)
        {
            SetHandheldOverlayAngle(value);
        }

        public void SetHandheldOverlayScale(float value)
        {
            _mainOverlay.SetScale(value);
            _topOverlay.SetScale(value);
            // The scale is uniform: a value of 1.5 makes the container (1.5, 1.5, 1.5), on top of
            // each overlay's own SetScale.
            _overlaysContainer.localScale = new Vector3(value, value, value);
        }

        public void SetHandheldOverlayAngle(float value)
        {
            // Only the X axis is rotated, so the value tilts the container forward or back and
            // never turns it sideways.
            _overlaysContainer.localRotation = Quaternion.Euler(value, 0, 0);
        }
    }
}
