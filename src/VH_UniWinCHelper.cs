/*
 * Keeps the UniWindowController and drag-move canvas objects active only while the window is not
 * minimized, by listening to VH_System.OnWindowMinimized. It also resizes the window through the
 * cached UniWindowController. Initialize must run before SetWindowSize, which reads the static
 * component it caches.
 */
using Kirurobo;
using UnityEngine;

namespace VH
{
    /// <summary>
    /// This class simply disables UniWindowController if the window is minimized to prevent click-throughs.
    /// </summary>
    public class VH_UniWinCHelper : MonoBehaviour
    {
        [SerializeField] GameObject uniWindowController;
        [SerializeField] GameObject dragMoveCanvas;

        public static VH_UniWinCHelper Instance { get; private set; }
        static UniWindowController uniWinC;

        //init from vh_startup
        public static void Initialize()
        {
            Instance = FindAnyObjectByType<VH_UniWinCHelper>();
            Instance.InitInstance();
            VH_System.OnWindowMinimized += OnMinimized;
        }

        void InitInstance()
        {
            uniWinC = uniWindowController.GetComponent<UniWindowController>();
            SetUniWinCActive(true);
        }

        static void OnMinimized(bool minimized)
        {
            Instance.SetUniWinCActive(!minimized);
        }

        void SetUniWinCActive(bool value)
        {
            uniWindowController.SetActive(value);
            dragMoveCanvas.SetActive(value);
        }

        //set window size and correct location
        public static void SetWindowSize(Vector2 newSize)
        {
            float lastHeight = uniWinC.windowSize.y;
            uniWinC.windowSize = newSize;
            //fix window position
            float heightDif = lastHeight - newSize.y;
            uniWinC.windowPosition += new Vector2(0, heightDif);
        }
    }
}
