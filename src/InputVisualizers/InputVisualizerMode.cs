using UnityEngine;

namespace VH.InputVisualizers
{
    /// <summary>
    /// None is zero, so a default value shows no input.
    /// </summary>
    public enum InputVisualizerMode
    {
        None = 0,
        Virtual,
        PhysicalGamepad,
    }
}
