// Stand-in for the Unity engine (UnityEngine.XR.Interaction.Toolkit.Inputs, UnityEngine.Rendering):
// XRTransformStabilizer follows targetTransform each frame, damping small moves: a move of less
// than positionStabilization metres (angleStabilization degrees) goes only that fraction of the way.
using System;

namespace UnityEngine.Rendering
{
    enum Placeholder { }
}

namespace UnityEngine.XR.Interaction.Toolkit.Inputs
{
    public class XRTransformStabilizer : MonoBehaviour
    {
        public Transform targetTransform;
        public float angleStabilization = 20, positionStabilization = 0.25f;

        void Update()
        {
            if (!targetTransform) return;
            Vector3 p = transform.position, d = targetTransform.position - p;
            transform.position = p + d * Step(d.magnitude, positionStabilization);
            Quaternion r = transform.rotation, t = targetTransform.rotation;
            float dot = Math.Min(1, Math.Abs(r.x * t.x + r.y * t.y + r.z * t.z + r.w * t.w));
            transform.rotation = Quaternion.Lerp(r, t, Step((float)(2 * Math.Acos(dot) * 180 / Math.PI), angleStabilization));
        }

        static float Step(float change, float limit) => limit > 0 ? Mathf.Clamp01(change / limit) : 1;
    }
}
