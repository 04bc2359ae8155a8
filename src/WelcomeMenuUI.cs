/*
 * Holds the welcome menu's intro text behind static accessors. Initialize finds the menu, inactive
 * or not, then initializes IssueResolver, so it must run before the setters or
 * IssueResolver.OnStart, which dereference Instance.
 */
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine;
using static VH.DebugUtilities;

namespace VH
{
    public class WelcomeMenuUI : MonoBehaviour
    {
        public static WelcomeMenuUI Instance { get; private set; }
        
        [SerializeField] Text introductionText;

        public static void Initialize()
        {
            Instance = FindObjectOfType<WelcomeMenuUI>(true);
            IssueResolver.Initialize();
        }

        public static void SetIntroTextActive(bool value) => Instance.introductionText.gameObject.SetActive(value);

        public static void SetIntroText(string text) => Instance.introductionText.text = text;

        public static void SetIntroTextColor(Color color) => Instance.introductionText.color = color;
    }
}
