/*
 * Re-enables the title bar's restore button one second after each minimize, counted in real time
 * so the time scale has no effect. Initialize finds the component and subscribes to the minimize
 * event.
 */
using System.Collections;
using UnityEngine;

namespace VH
{
    public class SettingsUICoroutines : MonoBehaviour
    {
        public static SettingsUICoroutines Instance { get; private set; }

        public static void Initialize()
        {
            Instance = FindAnyObjectByType<SettingsUICoroutines>();
            Instance.InitInstance();
        }

        void InitInstance()
        {
            VH_System.OnWindowMinimized += OnWindowMinimized;
        }

        private Coroutine restoreButtonCoroutine;

        void OnWindowMinimized(bool minimized)
        {
            if (minimized) StartRestoreButtonCoroutine();
        }

        void StartRestoreButtonCoroutine()
        {
            // Stopping the previous countdown makes a second minimize restart the full second
            // instead of being cut short.
            if (restoreButtonCoroutine != null)
                StopCoroutine(restoreButtonCoroutine);
            restoreButtonCoroutine = StartCoroutine(RestoreButtonCooldown());
        }

        IEnumerator RestoreButtonCooldown()
        {
            yield return new WaitForSecondsRealtime(1f);
            TitleBarButtons.SetRestoreButtonInteractable(true);
        }
    }
}
