/*
 * Serializable container of tracking options; it only holds values and has no behavior of its own.
 */
using UnityEngine;

namespace VH
{
    [System.Serializable]
    public class TrackingSettingsData
    {
        public TrackingPreset preset;
        public TransformUpdateMode updateTransformMode;

        public bool lookAtMe;

        /// <summary>
        /// Position offsets per axis, zero by default.
        /// </summary>
        public float xPosOffset;
        public float yPosOffset;
        public float zPosOffset;

        public TrackerMode trackerMode;

        /// <summary>
        /// These initializers give the defaults for a new instance, such as stabilization on.
        /// </summary>
        public bool stabilizeTrackers = true;

        public float angleStabilization = 20f;
        public float positionStabilization = 0.25f;

        public float handheldScale = 0.5f;
        public float handheldAngle = 90f;

        public int trackerIndex = 3;

        public float hmdDistance = 0.5f;
    }
}
