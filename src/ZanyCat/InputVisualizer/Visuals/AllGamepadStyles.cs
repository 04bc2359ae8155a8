using System;
using UnityEngine;

namespace ZanyCat.InputVisualizer.Visuals
{
    /// <summary>
    /// Stored as the ColorData.faceColorMode int and passed as an int to
    /// VH.InputVisualizer.SetFaceButtonColorMode, so the numbers must stay; 1 is the default.
    /// </summary>
    public enum FaceButtonColorMode
    {
        Off = 0,
        OnGlyphs = 1,
        BehindGlyphs = 2
    }

    [Serializable]
    public class ButtonStyleData
    {
        public Color Color;
    }

    [Serializable]
    public class FourButtonStyleData
    {
        public ButtonStyleData North, South, East, West;
    }

    [Serializable]
    public class GamepadStyleData
    {
        public FourButtonStyleData FaceButtons;
    }

    /// <summary>
    /// The face button colours of each pad style.
    /// </summary>
    public class AllGamepadStyles : ScriptableObject
    {
        public GamepadStyleData Xbox = FaceColors(new Color(1f, 0.75f, 0f), new Color(0.2f, 0.75f, 0.2f), new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.45f, 0.95f));
        public GamepadStyleData PlayStation = FaceColors(new Color(0.25f, 0.85f, 0.7f), new Color(0.5f, 0.65f, 0.95f), new Color(1f, 0.4f, 0.4f), new Color(0.95f, 0.5f, 0.85f));

        static GamepadStyleData FaceColors(Color north, Color south, Color east, Color west) => new GamepadStyleData
        {
            FaceButtons = new FourButtonStyleData
            {
                North = new ButtonStyleData { Color = north },
                South = new ButtonStyleData { Color = south },
                East = new ButtonStyleData { Color = east },
                West = new ButtonStyleData { Color = west }
            }
        };
    }
}
