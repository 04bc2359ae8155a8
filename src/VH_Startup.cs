using UnityEngine;

namespace VH
{
    /// <summary>
    /// Listing some of the managers that initialize on awake here (for consistency sake) or perform other tasks
    /// </summary>
    public class VH_Startup : MonoBehaviour
    {
        private void Awake()
        {
            // The || short-circuits, so the overlay lookup, which needs OpenVR.Overlay, runs only
            // after OpenVR is found.
            if (!CheckForOpenVR() || CheckForExistingInstance())
            {
                StartUpFinished();
                return;
            }

            //init instances on awake
            VRDashboardHelper.Initialize();
            VH_System.Initialize();
            // Subscribes to OnWindowMinimized. It must run before the auto-minimize countdown that
            // Start begins.
            VH_UniWinCHelper.Initialize();
            SettingsUIController.Initialize();
            SettingsUICoroutines.Initialize();
            TitleBarButtons.Initialize();

            InitializeVrRuntime();
        }

        /// <summary>
        /// HandheldSettings must be initialized before VH_System.Startup, which reads its settings.
        /// </summary>
        private void Start()
        {
            //init instances on start
            HandheldSettings.Initialize();
            IssueResolver.OnStart();
            VhOscManager.InitializeOnStart();
            VH_System.Startup();

            StartUpFinished();
        }

        #region private methods
        bool CheckForOpenVR()
        {
            return VH_Startup_SteamVR.CheckForOpenVR();
        }

        bool CheckForExistingInstance()
        {
            return VH_Startup_SteamVR.CheckForExistingOverlay();
        }

        void InitializeVrRuntime()
        {
            VH_Startup_SteamVR.InitializeRuntime();
        }

        //remove script when done
        void StartUpFinished()
        {
            // Removes only this component. The GameObject and its other components stay.
            Destroy(this);
        }
        #endregion
    }
}
