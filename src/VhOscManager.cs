/*
 * Static front for OSC. At start it loads the config and saved settings, then turns OSC on or off
 * by spawning or destroying a single manager object whose children are the sender, chatbox and
 * avatar-parameter objects. Most state is static and is changed through the public setters, which
 * also write settings back through TrySave. The instance holds only the shutdown coroutine and the
 * two flags that lock the GUI. Enabling creates the sender and initializes its client, then
 * creates the chatbox and parameter objects when allowed. Disabling locks the GUI, hides and
 * destroys the chatbox, and destroys the sender and the manager after the chatbox cooldown.
 * InitializeOnStart must run before any setter, since the setters dereference oscSettings_.
 */
using System.Collections;
using UnityEngine;

namespace VH
{
    public class VhOscManager : MonoBehaviour
    {
        /// <summary>
        /// After Destroy, Unity's overloaded null check reports this as null, so SpawnInstance
        /// creates a new manager on the next enable.
        /// </summary>
        private static VhOscManager instance_;

        /// <summary>
        /// Starts true so TrySave writes nothing while LoadOscSettings replays saved values through
        /// the setters.
        /// </summary>
        private static bool isLoading = true;
        private static bool _oscActive = false;
        /// <summary>
        /// Shown in the menu by UpdateOscStatusText; moves from Active or an error status through
        /// Shutdown to Disabled.
        /// </summary>
        private static VhOscStatus oscStatus = VhOscStatus.Disabled;
        private static VhOscConfigData oscConfig_;
        public static VhOscConfigData OscConfig { get { return oscConfig_; } }
        private static VhOscCoreSender oscCoreSender_;
        public static VhOscCoreSender OscCoreSender { get { return oscCoreSender_; } }

        private static VhOscMenuUI oscMenuUI_;
        public static VhOscMenuUI OscMenuUI
        {
            get
            {
                if (oscMenuUI_ == null) { oscMenuUI_ = FindAnyObjectByType<VhOscMenuUI>(FindObjectsInactive.Include); }
                return oscMenuUI_;
            }
        }

        private static VH_OSC_Settings oscSettings_;
        public static VH_OSC_Settings OscSettings { get { return oscSettings_; } }

        /// <summary>
        /// Set for the whole delayed shutdown; UpdateGuiInteraction locks the controls while it or
        /// isDisablingChatbox is true.
        /// </summary>
        private bool isOscShutdown;

        private static bool chatboxEnabled = false;

        public static bool OscActive { get { return _oscActive; } }
        public static bool ChatboxEnabled { get { return chatboxEnabled; } }
        /// <summary>
        /// Static, but the object is a child of the manager, so it is destroyed along with the
        /// manager and then compares equal to null.
        /// </summary>
        private static VhOscChatbox oscChatbox;

        private bool isDisablingChatbox;

        private static VhOscAviParams aviParams;

        public static void InitializeOnAwake()
        {
            return;
        }

        public static void InitializeOnStart()
        {
            // Config has to be loaded first, because enabling OSC inside LoadOscSettings reads
            // oscConfig_ for the IP and port.
            LoadOscConfig();
            LoadOscSettings();
            UpdateOscStatusText();
            VhOscAviParams.Initialize();
        }

        private static void LoadOscConfig()
        {
            oscConfig_ = VhOscConfigHandler.OscConfigData;
        }

        public static void LoadOscSettings()
        {
            DebugUtilities.Log("Loading OSC settings...");
            isLoading = true;

            oscSettings_ =
                (VH_OSC_Settings)SettingsWrangler.GetSettings<VH_OSC_Settings>();
            // This first access fills oscMenuUI_, which UpdateOscStatusText and
            // UpdateGuiInteraction read directly without the lookup.
            OscMenuUI.LoadOscSettingsUI(oscSettings_);
            // On the first load chatboxEnabled is still false when EnableOsc runs, so the chatbox
            // is created by the SetVrcChatboxEnabled call two lines later instead.
            SetOscEnabled(oscSettings_.oscEnabled);
            SetChatboxMsgTemplate(oscSettings_.messageTemplate);
            SetVrcChatboxEnabled(oscSettings_.chatboxEnabled);

            isLoading = false;
            DebugUtilities.Log("OSC settings loaded!");
        }

        private static void SpawnInstance()
        {
            if (instance_ != null) { return; }
            // Returns early if a manager already exists, so at most one is spawned.
            instance_ = Midwife.BirthObject<VhOscManager>("VH OSC Manager");
        }

        private void EnableOsc()
        {
            CreateOscCoreSender();
            InitOscCoreClient();

            // The chatbox needs the sender and an active client, so it comes after the client is
            // initialized; AviParamsObjExistance likewise checks CanSetAviParams, which needs the
            // sender.
            if (chatboxEnabled) { OscChatboxEnabled(); }
            AviParamsObjExistance();
        }

        private void CreateOscCoreSender()
        {
            oscCoreSender_ = Midwife.BirthObject<VhOscCoreSender>("VH OscCore Sender", transform);
        }

        private void InitOscCoreClient()
        {
            // IP address and port
            if (oscConfig_ == null)
            {
                DebugUtilities.Log("Failed to initialize OSC client: OSC config is null!");
                oscStatus = VhOscStatus.InvalidConfig;
                UpdateOscStatusText();
                return;
            }
            VhOscStatus returnStatus = oscCoreSender_.InitializeClient(oscConfig_.SendIpAddress, oscConfig_.SendPort);
            // Only an Active result counts as on; every error status leaves OSC inactive while the
            // sender object still exists.
            _oscActive = returnStatus == VhOscStatus.Active;
            oscStatus = returnStatus;
            UpdateOscStatusText();
        }

        private void DisableOsc()
        {
            DebugUtilities.Log("Disabling OSC...");
            isOscShutdown = true;
            UpdateGuiInteraction();
            // The loop is stopped before the chatbox is hidden, so no new message goes out during
            // the cooldown.
            StopChatboxMsgLoop();
            DestroyOscChatbox();
            StartDestroyOscSender();
            // Cleared at once so CanSetAviParams fails and the next call destroys the parameters
            // object, even though the sender lives on until the delay ends.
            _oscActive = false;
            AviParamsObjExistance();
        }

        private const float destroyWaitTime = VhOscChatbox.MsgCooldownTime;
        private Coroutine delayDestroyOscSenderCo;
        /// <summary>
        /// The delay, the chatbox's cooldown, leaves time for the chatbox to hide using the sender
        /// before the sender is destroyed. Restarting the coroutine means only the last request counts.
        /// </summary>
        private void StartDestroyOscSender()
        {
            if (delayDestroyOscSenderCo != null)
            {
                StopCoroutine(delayDestroyOscSenderCo);
            }
            delayDestroyOscSenderCo = StartCoroutine(DelayDestroyOscSender());
            oscStatus = VhOscStatus.Shutdown;
            UpdateOscStatusText();
        }

        private IEnumerator DelayDestroyOscSender()
        {
            // Realtime waiting ignores Time.timeScale, so the delay holds even when game time is
            // slowed or paused.
            yield return new WaitForSecondsRealtime(destroyWaitTime);
            DestroyOscSenderNow();
        }

        private void DestroyOscSenderNow()
        {
            if (oscCoreSender_ != null) { Destroy(oscCoreSender_.gameObject); }
            _oscActive = false;
            oscStatus = VhOscStatus.Disabled;
            UpdateOscStatusText();
            isOscShutdown = false;
            // The GUI is unlocked only once the sender is gone and the status reads Disabled.
            UpdateGuiInteraction();
            // Destroying the manager also destroys its child objects, including the chatbox and
            // parameters object if they still exist.
            DestroyInstance();
        }

        private static void DestroyInstance()
        {
            if (instance_ == null) { return; }
            Destroy(instance_.gameObject);
        }

        private void OscChatboxEnabled()
        {
            // If the client failed to initialize, enabling the chatbox does nothing until OSC is
            // enabled again.
            if (!_oscActive) { return; }

            if (oscChatbox == null) { CreateOscChatbox(); }

            UpdateChatboxVisability();
        }

        private void CreateOscChatbox()
        {
            if (oscChatbox != null) { return; }
            oscChatbox = Midwife.BirthObject<VhOscChatbox>("VH OSC Chatbox", transform);
            oscChatbox.InitializeChatbox();
        }

        private void OscChatboxDisabled()
        {
            DestroyOscChatbox();
        }

        private void DestroyOscChatbox()
        {
            if (oscChatbox == null) { return; }

            // The lock stays on until the chatbox calls OscChatboxDestroyed back.
            isDisablingChatbox = true;
            UpdateGuiInteraction();
            oscChatbox.HideThenDestroy();
        }

        /// <summary>
        /// Static because it is called from outside without a manager reference. If the manager is
        /// already gone there is nothing to unlock.
        /// </summary>
        public static void OscChatboxDestroyed()
        {
            if (instance_ == null) { return; }

            instance_.isDisablingChatbox = false;
            instance_.UpdateGuiInteraction();
        }

        private void UpdateChatboxVisability()
        {
            if (oscChatbox == null) { return; }
            // All three must hold: for example OSC active and chatbox enabled but the handheld off
            // gives false, and the chatbox is hidden.
            bool active = _oscActive &&
                          chatboxEnabled &&
                          HandheldManager.HandheldEnabled;

            DebugUtilities.Log($"Updating chatbox visability to: {active}");
            oscChatbox.SetChatboxVisability(active);
        }

        public static void SetChatboxMsgTemplate(VhOscChatMsgTpl template)
        {
            // The setting is stored and saved even when no chatbox exists; only forwarding it to
            // the chatbox is skipped.
            oscSettings_.messageTemplate = template;
            TrySave();

            if (oscChatbox == null) { return; }
            oscChatbox.SetChatboxMsgTemplate(template);
        }

        public static void SetUpdMsgWhen(VhOscUpdMsgWhen when)
        {
            // Same store, save, then forward order as SetChatboxMsgTemplate.
            oscSettings_.updMsgWhen = when;
            TrySave();

            if (oscChatbox == null) { return; }
            oscChatbox.SetUpdMsgWhen(when);
        }

        public static void SetGetTitleFrom(VhOscGetTitleFrom getFrom)
        {
            oscSettings_.getTitleFrom = getFrom;
            TrySave();

            if (oscChatbox == null) { return; }
            oscChatbox.SetGetTitleFrom(getFrom);
        }

        public static void ManuallyUpdateChatboxMsg()
        {
            // With no chatbox, for example while OSC is off, a manual update does nothing.
            if (oscChatbox == null) { return; }
            oscChatbox.UpdateChatboxMsg();
        }

        private void StopChatboxMsgLoop()
        {
            if (oscChatbox == null) { return; }
            oscChatbox.StopChatboxMsgLoop();
        }

        public static bool ValidateChatboxLoopTime(float loopTime, bool sendLogs)
        {
            // float.IsNormal is false for NaN, infinities, zero and subnormal values, so all of
            // these fail here.
            if (!float.IsNormal(loopTime))
            {
                if (sendLogs) { DebugUtilities.Log("VH OSC Error: Chatbox Loop Time must be a normal number!"); }
                return false;
            }

            // Negative values and anything up to 1.2 fail: 1.2 is rejected, 1.25 passes.
            if (loopTime <= 1.2f)
            {
                if (sendLogs) { DebugUtilities.Log($"VH OSC Error: Chatbox Loop Time can't be less than or equal to '{1.2f}'"); }
                return false;
            }

            return true;
        }

        public static bool ValidateAvatarsLoopTime(float loopTime, bool sendLogs)
        {
            if (!float.IsNormal(loopTime))
            {
                if (sendLogs) { DebugUtilities.Log("VH OSC Error: Avatars Loop Time must be a normal number!"); }
                return false;
            }

            // Zero was already rejected by the IsNormal check, so this only catches negative
            // values such as -0.5.
            if (loopTime <= 0f)
            {
                if (sendLogs) { DebugUtilities.Log("VH OSC Error: Avatars Loop Time can't be less than or equal to 0"); }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Static so setters can call it without an instance. Without a manager there is no parent
        /// for the object, so nothing is done.
        /// </summary>
        private static void AviParamsObjExistance()
        {
            if (instance_ == null) { return; }

            if (CanSetAviParams)
            {
                instance_.CreateAviParamsObj();
                return;
            }
            instance_.DestroyAviParamsObj();
        }

        private void CreateAviParamsObj()
        {
            // Only one parameters object is created.
            if (aviParams != null) { return; }
            aviParams = Midwife.BirthObject<VhOscAviParams>("VH OSC Avi Params", transform);
        }

        private void DestroyAviParamsObj()
        {
            if (aviParams == null) { return; }
            // Destroy takes effect at the end of the frame; until then aviParams still compares
            // non-null.
            Destroy(aviParams.gameObject);
        }

        public static bool CanSetAviParams
        { get { return _oscActive && oscSettings_.aviParamEnabled && oscCoreSender_ != null; } }

        private static void UpdateOscStatusText()
        {
            // With no config, only the status line is shown and it reads InvalidConfig whatever
            // oscStatus holds.
            if (oscConfig_ == null)
            {
                oscMenuUI_.SetDebugInfoText(VhOscStatus.InvalidConfig);
                return;
            }

            // Validity here only colors the loop time lines, so logging is switched off.
            bool chatboxLoopTimeValid = ValidateChatboxLoopTime(oscConfig_.ChatboxLoopTime, false);
            bool avatarsLoopTimeValid = ValidateAvatarsLoopTime(oscConfig_.AvatarsLoopTime, false);

            oscMenuUI_.SetDebugInfoText(oscStatus, oscConfig_, chatboxLoopTimeValid, avatarsLoopTimeValid);
        }

        private void UpdateGuiInteraction()
        {
            bool interactable = !isOscShutdown &&
                                !isDisablingChatbox;

            oscMenuUI_.SetGuiInteractable(interactable);
        }

        public static void SetOscEnabled(bool enable)
        {
            // The manager is only spawned on enable; disabling with no manager does nothing beyond
            // saving the setting.
            if (enable) { SpawnInstance(); instance_.EnableOsc(); }
            else if (instance_ != null) { instance_.DisableOsc(); }

            // The requested state is saved whatever the outcome, so a client that failed to start
            // still leaves oscEnabled true.
            oscSettings_.oscEnabled = enable;
            TrySave();
            VhOscAviParams.UpdateOverlayIndicator();
        }

        public static void SetVrcChatboxEnabled(bool enable)
        {
            // Kept even when no manager exists, so the next EnableOsc creates the chatbox.
            chatboxEnabled = enable;
            oscSettings_.chatboxEnabled = enable;
            TrySave();

            if (instance_ == null) { return; }
            if (enable) { instance_.OscChatboxEnabled(); }
            else { instance_.OscChatboxDisabled(); }
        }

        public static void SetAviParamsEnabled(bool enable)
        {
            oscSettings_.aviParamEnabled = enable;
            TrySave();
            VhOscAviParams.UpdateOverlayIndicator();
            // Creates or destroys the parameters object at once to match the new setting.
            AviParamsObjExistance();
        }

        public static void HandheldToggled(bool isOn)
        {
            // The parameter is set before the manager check; only the chatbox visibility update
            // needs the manager.
            VhOscAviParams.SetBool(VhOscAviParam.Handheld_On, isOn);
            if (instance_ == null) { return; }
            instance_.UpdateChatboxVisability();
        }

        public static void TrySave()
        {
            // Skipped while loading and before settings are fetched, so replayed or early changes
            // are not written back.
            if (isLoading || oscSettings_ == null) { return; }

            SettingsWrangler.TrySave<VH_OSC_Settings>();
        }
    }
}
