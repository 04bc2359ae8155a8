/*
 * Drives a skin editor in which six color groups, each with red, green, blue and alpha sliders,
 * color the border panels, joysticks and trackpads, button states and console text.
 * ChangeSkinColor turns the slider values into colors and pushes them to the InputVisualizer and
 * to InputVisualColorHandler. It also refreshes the numeric labels and writes an auto-save on
 * every change. Profiles, the auto-save and presets are JSON ColorData files, and loading one
 * writes its values back into the sliders and face-mode toggles through ParseJson. GetComponents
 * must fill the slider and label arrays before any of this runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZanyCat.InputVisualizer;
using ZanyCat.InputVisualizer.Visuals;

namespace VH
{
    public class SkinsController : MonoBehaviour
    {
        [SerializeField] private HandheldSettings handheldSettings;
        [SerializeField] private Image topBorderPanelImg, mainBorderPanelImg;
        [SerializeField] private Image leftJoystickImg = null, rightJoystickImg = null, leftTrackpadImg = null, rightTrackpadImg = null;
        [SerializeField] InputVisualizer buttonVis;
        [SerializeField] private Toggle onGlyphsToggle, behindGlyphsToggle, offToggle;
        [SerializeField] private Text saveSuccessfulText, profileNumText;
        [SerializeField] private Text[] consoleTextDisplays;
        /// <summary>
        /// Each entry is one color group, and its index decides how ChangeSkinColor uses the color:
        /// 0 border panels, 1 button up, 2 button down, 3 joysticks and trackpads, 4 button-up
        /// text, 5 button-down text.
        /// </summary>
        [SerializeField] private GameObject[] colorGameObjs = new GameObject[6];
        private Slider[] redSliders = new Slider[6], greenSliders = new Slider[6], blueSliders = new Slider[6], alphaSliders = new Slider[6];
        private Text[] redNumTexts = new Text[6], greenNumTexts = new Text[6], blueNumTexts = new Text[6], alphaNumTexts = new Text[6];
        /// <summary>
        /// Profile numbers are a byte, so they run from 0 to 255, the same range CheckForLegacy
        /// scans.
        /// </summary>
        private byte profileNum;
        private FaceButtonColorMode faceButtonColorMode = FaceButtonColorMode.OnGlyphs;
        /// <summary>
        /// Stays true until GetComponents has filled the arrays. Both Awake and ParseJson check it,
        /// so whichever runs first fills the arrays and the other skips the step.
        /// </summary>
        private bool isNotReady = true;
        
        public void Awake()
        {
            if (isNotReady)
            {
                GetComponents();
            }
            
            // Applying the colors at startup also rewrites the auto-save with the current slider
            // values.
            ChangeSkinColor();
        }
        
        private void GetComponents()
        {
            for (int i = 0; i < colorGameObjs.Length; i++)
            {
                Slider[] sliders = new Slider[4];
                // Channels are assigned in the order GetComponentsInChildren returns sliders,
                // which follows the child hierarchy. The first four sliders under a group must
                // therefore be red, green, blue and alpha in that order, and fewer than four
                // throws an index error.
                sliders = colorGameObjs[i].GetComponentsInChildren<Slider>(true);
                redSliders[i] = sliders[0];
                greenSliders[i] = sliders[1];
                blueSliders[i] = sliders[2];
                alphaSliders[i] = sliders[3];

                Text[] texts = new Text[4];
                // Labels follow the same rule: the first four Text children become the red, green,
                // blue and alpha readouts.
                texts = colorGameObjs[i].GetComponentsInChildren<Text>(true);
                redNumTexts[i] = texts[0];
                greenNumTexts[i] = texts[1];
                blueNumTexts[i] = texts[2];
                alphaNumTexts[i] = texts[3];
            }
            
            isNotReady = false;
        }

        public void ChangeSkinColor()
        {
            // Slider values are divided by 100 to reach Unity's 0 to 1 channel range, so a red
            // slider at 50 becomes 0.5.
            Color panelColor = new Color(redSliders[0].value / 100, greenSliders[0].value / 100, blueSliders[0].value / 100, alphaSliders[0].value / 100);
            topBorderPanelImg.color = panelColor;
            mainBorderPanelImg.color = panelColor;;

            Color buttonUpColor = new Color(redSliders[1].value / 100, greenSliders[1].value / 100, blueSliders[1].value / 100, alphaSliders[1].value / 100);
            Color buttonDownColor = new Color(redSliders[2].value / 100, greenSliders[2].value / 100, blueSliders[2].value / 100, alphaSliders[2].value / 100);
            Color joyColor = new Color(redSliders[3].value / 100, greenSliders[3].value / 100, blueSliders[3].value / 100, alphaSliders[3].value / 100);
            leftJoystickImg.color = joyColor;
            rightJoystickImg.color = joyColor;
            leftTrackpadImg.color = joyColor;
            rightTrackpadImg.color = joyColor;

            Color buttonUpTextColor = new Color(redSliders[4].value / 100, greenSliders[4].value / 100, blueSliders[4].value / 100, alphaSliders[4].value / 100);
            Color buttonDownTextColor = new Color(redSliders[5].value / 100, greenSliders[5].value / 100, blueSliders[5].value / 100, alphaSliders[5].value / 100);
            
            // The visualizer receives all four colors before UpdateAllButtons redraws, so the
            // redrawn buttons already use the new values.
            buttonVis.SetButtonColors(buttonUpColor, buttonDownColor, buttonUpTextColor, buttonDownTextColor);
            buttonVis.UpdateAllButtons();

            // The same colors, plus the current face-button mode, also go to
            // InputVisualColorHandler, so both receivers get every change.
            CustomColorData colorData = new CustomColorData()
            {
                ButtonUpColor = buttonUpColor,
                ButtonDownColor = buttonDownColor,
                ButtonUpTextColor = buttonUpTextColor,
                ButtonDownTextColor = buttonDownTextColor,
                JoystickColor = joyColor,
                FaceButtonColorMode = faceButtonColorMode
            };
            InputVisualColorHandler.SetCustomColors(colorData);

            for (int i = 0; i < colorGameObjs.Length; i++)
            {
                // The N0 format shows no decimals, so a slider at 49.6 reads as 50.
                redNumTexts[i].text = redSliders[i].value.ToString("N0");
                greenNumTexts[i].text = greenSliders[i].value.ToString("N0");
                blueNumTexts[i].text = blueSliders[i].value.ToString("N0");
                alphaNumTexts[i].text = alphaSliders[i].value.ToString("N0");
            }

            // Console text takes the button-up text color from group 4.
            UpdateConsoleTextColor(buttonUpTextColor);

            // Every color change rewrites the auto-save file.
            AutoSave();
        }

        private void UpdateConsoleTextColor(Color upTextColor)
        {
            foreach(Text text in consoleTextDisplays)
            {
                text.color = upTextColor;
            }
        }
        
        public void SelectedProfilePlus()
        {
            SetColorProfileId((byte)(profileNum + 1));
        }
        
        public void SelectedProfileMinus()
        {
            // The byte cast wraps in C#'s default unchecked context: minus from 0 gives 255, and
            // plus from 255 in SelectedProfilePlus gives 0.
            SetColorProfileId((byte)(profileNum - 1));
        }

        private void SetColorProfileId(byte id)
        {
            profileNum = id;
            profileNumText.text = profileNum.ToString();
            // Changing the profile only selects it; nothing is loaded or saved until
            // LoadSkinColors or SaveSkinColors runs.
            VhOscAviParams.SetInt(VhOscAviParam.Color_Profile, profileNum);
        }

        public void AutoSave()
        {
            SaveSkinColors(true);
        }

        public void AutoLoad()
        {
            string savePath = handheldSettings.GetSavePath();
            
            // All color files live under the Colors subfolder of the path that HandheldSettings
            // supplies.
            string colorsSaveDirectory = savePath + "/Colors/";
            
            try
            {
                //Create Colors Directory if it doesn't exist
                if (!System.IO.Directory.Exists(colorsSaveDirectory))
                {
                    DebugUtilities.Log("Colors directory does not exist. Creating it and checking legacy directory...");
                    System.IO.Directory.CreateDirectory(colorsSaveDirectory);
                    // A missing Colors folder is treated as a first run, and legacy profiles are
                    // copied in after the folder is created. Only numbered profiles are migrated,
                    // so on that run the auto-save check below still reports File Not Found.
                    CheckForLegacy();
                }

                //Point to save file
                string jsonPath = colorsSaveDirectory + "/ColorsAutoSave.owo";

                //Check for save file
                if (!FileSystem.Exists(jsonPath))
                {
                    DebugUtilities.Log("Cannot load colors auto-save as it does not exist.");
                    saveSuccessfulText.text = "File Not Found!";
                    saveSuccessfulText.color = Color.red;
                    return;
                }

                //Load and parse data
                ColorData cd = JsonUtility.FromJson<ColorData>(FileSystem.ReadAllText(jsonPath));

                // ParseJson only writes values into the sliders and toggles and does not itself
                // call ChangeSkinColor.
                ParseJson(cd);

                saveSuccessfulText.text = "Auto-Load Success!";
                saveSuccessfulText.color = Color.green;
            }
            catch (Exception ex)
            {
                // Any exception in this block, from I/O or from parsing, leaves a red status and a
                // log entry instead of propagating.
                saveSuccessfulText.text = "Auto-Load Failed!";
                saveSuccessfulText.color = Color.red;
                DebugUtilities.Log("Colors auto-load failed: " + ex.Message);
            }
        }

        public void LoadColorPreset(string presetName)
        {
            // Presets are read from the ColorPresets folder under StreamingAssets, named
            // presetName plus the .owo extension. Any failure to read or parse the file is
            // reported through the catch block.
            string presetJsonPath = Application.dataPath + "/StreamingAssets/ColorPresets/" + presetName + ".owo";


            //Load and parse preset
            try
            {
                //Load and parse data
                ColorData cd = JsonUtility.FromJson<ColorData>(FileSystem.ReadAllText(presetJsonPath));

                ParseJson(cd);

                saveSuccessfulText.text = "Preset Loaded!";
                saveSuccessfulText.color = Color.green;
            }
            catch (Exception ex)
            {
                saveSuccessfulText.text = "Preset Load Failed!";
                saveSuccessfulText.color = Color.red;
                DebugUtilities.Log("Color preset load failed: " + ex.Message);
            }
        }
        
        public void SaveSkinColors(bool autoSave)
        {
            //Instantiates a color data file that will be converted to a json file
            //Then saves all the slider values to be converted into a json.
            ColorData cd = new ColorData()
            {
                redValues = new float[colorGameObjs.Length],
                greenValues = new float[colorGameObjs.Length],
                blueValues = new float[colorGameObjs.Length],
                alphaValues = new float[colorGameObjs.Length],
                faceColorMode = (int)faceButtonColorMode,
            };

            // Array sizes follow colorGameObjs.Length, so the file holds one entry per color
            // group, in the same index order ChangeSkinColor uses.
            for (int i = 0; i < colorGameObjs.Length; i++)
            {
                cd.redValues[i] = redSliders[i].value;
                cd.greenValues[i] = greenSliders[i].value;
                cd.blueValues[i] = blueSliders[i].value;
                cd.alphaValues[i] = alphaSliders[i].value;
            }

            //Saves the color data to this json string
            string json = JsonUtility.ToJson(cd, true);

            string colorsSaveDirectory = handheldSettings.GetSavePath() + "/Colors/";

            //Create Colors Directory if it doesn't exist
            try
            {
                if (!System.IO.Directory.Exists(colorsSaveDirectory))
                {
                    DebugUtilities.Log("Colors directory does not exist. Creating it...");
                    System.IO.Directory.CreateDirectory(colorsSaveDirectory);
                }

                //Save auto save file
                if (autoSave)
                {
                    // Auto-saves always overwrite the single ColorsAutoSave file, whichever
                    // profile is selected.
                    FileSystem.WriteAllText(colorsSaveDirectory + "/ColorsAutoSave.owo", json);
                    
                    // don't display this since it saves every time the color changes
                    saveSuccessfulText.text = "";
                    return;
                }

                //Write all text to the color data file
                FileSystem.WriteAllText(colorsSaveDirectory + $"/ColorProfile{profileNum}.owo", json);

                // The manual save writes a per-profile file, such as ColorProfile3.owo for profile
                // 3, and reports success only after that write returns.
                saveSuccessfulText.text = "Save Successful!";
                saveSuccessfulText.color = Color.green;
                DebugUtilities.Log($"Color profile {profileNum} saved successfully!");
            }
            catch (Exception ex)
            {
                saveSuccessfulText.text = "Save Failed!";
                saveSuccessfulText.color = Color.red;
                DebugUtilities.Log("Colors save failed: " + ex.Message);
            }
        }

        public void LoadSkinColors()
        {
            string savePath = handheldSettings.GetSavePath();
            
            string colorsSaveDirectory = savePath + "/Colors/";

            //Create Colors Directory if it doesn't exist
            if (!System.IO.Directory.Exists(colorsSaveDirectory))
            {
                DebugUtilities.Log("Colors directory does not exist. Creating it and checking legacy directory...");
                System.IO.Directory.CreateDirectory(colorsSaveDirectory);
                CheckForLegacy();
                // This status does not last: the profile lookup below overwrites it with either a
                // load result or Profile Not Found.
                saveSuccessfulText.text = "Folder Created!";
                saveSuccessfulText.color = Color.green;
            }

            //Point to color data file of this profileNum
            colorsSaveDirectory += $"/ColorProfile{profileNum}.owo";

            //Load data and update slider values and parse json
            try
            {
                // colorsSaveDirectory now holds the full path of the selected profile's file, not
                // a folder.
                if (!FileSystem.Exists(colorsSaveDirectory))
                {
                    DebugUtilities.Log($"Cannot load color profile {profileNum} as it does not exist.");
                    saveSuccessfulText.text = "Profile Not Found!";
                    saveSuccessfulText.color = Color.red;
                    return;
                }

                ColorData cd = JsonUtility.FromJson<ColorData>(FileSystem.ReadAllText(colorsSaveDirectory));

                ParseJson(cd);

                saveSuccessfulText.text = "Load Successful!";
                saveSuccessfulText.color = Color.green;

            }
            catch (Exception ex)
            {
                saveSuccessfulText.text = "Load Failed!";
                saveSuccessfulText.color = Color.red;
                DebugUtilities.Log("Colors load failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies each legacy ColorDataFile{i}.owo from Application.dataPath into the Colors folder
        /// as ColorProfile{i}.owo for every profile number from 0 to 255, keeping the number. The
        /// legacy files are only read and stay in place.
        /// </summary>
        private void CheckForLegacy()
        {
            string colorsSaveDirectory = handheldSettings.GetSavePath() + "/Colors/";
            
            int colorsFound = 0;
            //Check if legacy files exist, move them if they do
            for (int i = 0; i < 256; i++)
            {
                if (FileSystem.Exists($"{Application.dataPath}/ColorDataFile{i}.owo"))
                {
                    //Load json
                    string json = FileSystem.ReadAllText($"{Application.dataPath}/ColorDataFile{i}.owo");
                    //Create new file
                    FileSystem.WriteAllText($"{colorsSaveDirectory}/ColorProfile{i}.owo", json);
                    colorsFound++;
                }
            }
            
            DebugUtilities.Log($"{colorsFound} Color profiles were found and migrated");
        }

        private void ParseJson(ColorData data)
        {
            if (isNotReady)
            {
                GetComponents();
            }

            // The loop follows the length of the saved red array, so a file with fewer groups
            // leaves the remaining sliders unchanged. The green, blue and alpha arrays must be at
            // least that long.
            for (int i = 0; i < data.redValues.Length; i++)
            {
                redSliders[i].value = data.redValues[i];
                greenSliders[i].value = data.greenValues[i];
                blueSliders[i].value = data.blueValues[i];
                alphaSliders[i].value = data.alphaValues[i];
            }
            // A known faceColorMode turns exactly one toggle on; an unknown value turns all three
            // off. The faceButtonColorMode field itself is not set here.
            onGlyphsToggle.isOn = data.faceColorMode == (int)FaceButtonColorMode.OnGlyphs;
            behindGlyphsToggle.isOn = data.faceColorMode == (int)FaceButtonColorMode.BehindGlyphs;
            offToggle.isOn = data.faceColorMode == (int)FaceButtonColorMode.Off;
        }

        public void SetFaceColorMode(int mode)
        {
            // The int is cast straight to FaceButtonColorMode for the field and the color handler,
            // while the visualizer gets the raw value.
            faceButtonColorMode = (FaceButtonColorMode)mode;
            buttonVis.SetFaceButtonColorMode(mode);
            
            InputVisualColorHandler.SetFaceButtonColorMode(faceButtonColorMode);
            // The new mode is written to the auto-save immediately.
            AutoSave();
        }
    }
}
