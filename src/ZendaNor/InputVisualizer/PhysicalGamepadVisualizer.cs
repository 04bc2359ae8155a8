using System;
using UnityEngine;
using UnityEngine.UI;
using ZanyCat.InputVisualizer;
using ZanyCat.InputVisualizer.Visuals;
using ZendaNor.PhysicalInput;

namespace ZendaNor.InputVisualizer
{
    /// <summary>
    /// Shows the physical pad: the art of its style, and per button an image and a glyph coloured
    /// by press state and the user's colours, face buttons in their style's colours.
    /// </summary>
    public class PhysicalGamepadVisualizer : MonoBehaviour
    {
        // Indexed by GamepadStyle: only the given style's object is shown; styles without art
        // may be left empty.
        [SerializeField] GameObject[] styleVisuals = new GameObject[0];
        // Both indexed by GamepadButton.
        [SerializeField] Image[] buttonImages = new Image[0];
        [SerializeField] Text[] buttonGlyphs = new Text[0];
        [SerializeField] Image[] stickImages = new Image[0];
        [SerializeField] AllGamepadStyles gamepadStyles;

        GamepadStyle style;
        readonly bool[] held = new bool[Enum.GetValues(typeof(GamepadButton)).Length];

        void OnEnable()
        {
            PhysicalGamepad.OnButtonChange += OnButtonChange;
            InputVisualColorHandler.OnColorsChanged += Redraw;
            Redraw();
        }

        void OnDisable()
        {
            PhysicalGamepad.OnButtonChange -= OnButtonChange;
            InputVisualColorHandler.OnColorsChanged -= Redraw;
        }

        public void SetGamepadStyle(GamepadStyle gamepadStyle)
        {
            style = gamepadStyle;
            for (int i = 0; i < styleVisuals.Length; i++)
            {
                if (styleVisuals[i])
                    styleVisuals[i].SetActive(i == (int)style);
            }
            Redraw();
        }

        void OnButtonChange(GamepadButtonData data)
        {
            held[(int)data.Button] = data.IsPressed;
            Redraw();
        }

        void Redraw()
        {
            CustomColorData colors = InputVisualColorHandler.Colors;
            FourButtonStyleData faces = style == GamepadStyle.Xbox ? gamepadStyles.Xbox.FaceButtons
                : style == GamepadStyle.PlayStation ? gamepadStyles.PlayStation.FaceButtons : null;
            for (int i = 0; i < buttonImages.Length; i++)
            {
                bool down = held[i];
                Color image = down ? colors.ButtonDownColor : colors.ButtonUpColor;
                Color glyph = down ? colors.ButtonDownTextColor : colors.ButtonUpTextColor;
                if (faces != null && i <= (int)GamepadButton.North)
                {
                    Color face = ((GamepadButton)i switch
                    {
                        GamepadButton.South => faces.South,
                        GamepadButton.East => faces.East,
                        GamepadButton.West => faces.West,
                        _ => faces.North
                    }).Color;
                    // Behind the glyph the face colour fills the released button and moves to
                    // the glyph while pressed.
                    if (colors.FaceButtonColorMode == FaceButtonColorMode.OnGlyphs || (colors.FaceButtonColorMode == FaceButtonColorMode.BehindGlyphs && down))
                        glyph = face;
                    else if (colors.FaceButtonColorMode == FaceButtonColorMode.BehindGlyphs)
                        image = face;
                }
                buttonImages[i].color = image;
                buttonGlyphs[i].color = glyph;
            }
            foreach (Image stick in stickImages)
            {
                stick.color = colors.JoystickColor;
            }
        }
    }
}
