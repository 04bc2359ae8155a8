/*
 * Keeps one shared set of user colours for the input visualizers and raises OnColorsChanged after
 * each change, whether the whole set is replaced or only the face-button mode.
 */
using System;
using UnityEngine;
using ZanyCat.InputVisualizer.Visuals;

namespace ZanyCat.InputVisualizer
{
    public class CustomColorData
    {
        public Color ButtonUpColor = new Color(0.1f, 0.1f, 0.1f);
        public Color ButtonDownColor = Color.white;
        public Color ButtonUpTextColor = Color.white;
        public Color ButtonDownTextColor = Color.black;
        public Color JoystickColor = Color.white;
        public FaceButtonColorMode FaceButtonColorMode = FaceButtonColorMode.OnGlyphs;
    }

    /// <summary>
    /// Holds the user's colours for the input visualizers and tells them when they change.
    /// </summary>
    public static class InputVisualColorHandler
    {
        public static CustomColorData Colors { get; private set; } = new CustomColorData();
        public static event Action OnColorsChanged;

        public static void SetCustomColors(CustomColorData colors)
        {
            // The caller's object itself becomes the shared set, so later edits to it change the
            // colours without raising the event.
            Colors = colors;
            OnColorsChanged?.Invoke();
        }

        public static void SetFaceButtonColorMode(FaceButtonColorMode mode)
        {
            // Edits the current set in place rather than replacing it.
            Colors.FaceButtonColorMode = mode;
            OnColorsChanged?.Invoke();
        }
    }
}
