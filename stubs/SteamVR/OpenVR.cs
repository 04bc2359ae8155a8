// Stand-in for the VR runtime (SteamVR/OpenVR): a simulated runtime, not a driver. Its devices (with
// their poses), overlays, settings and requests are kept in VRRuntime, where a test or the start drives
// and reads them.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Valve.VR
{
    public enum ETrackedDeviceClass { Invalid, HMD, Controller, GenericTracker, TrackingReference }
    public enum ETrackedControllerRole { Invalid, LeftHand, RightHand }
    public enum ETrackedDeviceProperty { Prop_ControllerType_String }
    public enum ETrackedPropertyError { TrackedProp_Success, TrackedProp_BufferTooSmall, TrackedProp_UnknownProperty, TrackedProp_InvalidDevice }
    public enum EVROverlayError { None, UnknownOverlay }
    public enum EVRSettingsError { None, UnsetSettingHasNoDefault }

    public static class OpenVR
    {
        public const uint k_unMaxTrackedDeviceCount = 64;
        public const uint k_unTrackedDeviceIndexInvalid = 0xFFFFFFFF;
        public static CVRSystem System { get; internal set; }
        public static CVROverlay Overlay { get; internal set; }
        public static CVRSettings Settings { get; internal set; }
        public static CVRInput Input { get; internal set; }
    }

    public class CVRSystem
    {
        internal static VRRuntime.Device At(uint index) => index < OpenVR.k_unMaxTrackedDeviceCount ? VRRuntime.devices[index] : null;

        public ETrackedDeviceClass GetTrackedDeviceClass(uint index) => At(index)?.cls ?? ETrackedDeviceClass.Invalid;

        public ETrackedControllerRole GetControllerRoleForTrackedDeviceIndex(uint index) => At(index)?.role ?? ETrackedControllerRole.Invalid;

        public uint GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole role)
        {
            for (uint i = 0; i < OpenVR.k_unMaxTrackedDeviceCount; i++)
                if (At(i) is VRRuntime.Device d && d.connected && d.role == role) return i;
            return OpenVR.k_unTrackedDeviceIndexInvalid;
        }

        // Returns the size the value needs with its terminator; the text is written only when it fits unBufferSize.
        public uint GetStringTrackedDeviceProperty(uint index, ETrackedDeviceProperty prop, StringBuilder value, uint unBufferSize, ref ETrackedPropertyError error)
        {
            var d = At(index);
            string s = d?.controllerType;
            error = d == null ? ETrackedPropertyError.TrackedProp_InvalidDevice
                : s == null ? ETrackedPropertyError.TrackedProp_UnknownProperty
                : s.Length + 1 > unBufferSize ? ETrackedPropertyError.TrackedProp_BufferTooSmall
                : ETrackedPropertyError.TrackedProp_Success;
            if (s == null) return 0;
            if (error == ETrackedPropertyError.TrackedProp_Success) value.Clear().Append(s);
            return (uint)s.Length + 1;
        }
    }

    public class CVROverlay
    {
        public EVROverlayError FindOverlay(string key, ref ulong handle)
        {
            if (!VRRuntime.overlays.TryGetValue(key, out ulong h)) return EVROverlayError.UnknownOverlay;
            handle = h;
            return EVROverlayError.None;
        }

        /// <summary>
        /// Only records the key for tests to read. No dashboard is drawn, unlike SteamVR, which
        /// opens it in the headset.
        /// </summary>
        public void ShowDashboard(string overlayToShow) => VRRuntime.DashboardOverlay = overlayToShow;
    }

    public class CVRSettings
    {
        /// <summary>
        /// Only these four keys have values, and any other key reads as not set, where SteamVR has
        /// defaults for far more settings. Each Start makes a new CVRSettings, so values set before
        /// it are lost.
        /// </summary>
        readonly Dictionary<string, object> values = new Dictionary<string, object>
        {
            ["steamvr/supersampleScale"] = 1f,
            ["steamvr/supersampleManualOverride"] = false,
            ["steamvr/globalActionSetPriority"] = false,
            ["dashboard/autoShowGameTheater"] = true,
        };

        T Get<T>(string section, string key, ref EVRSettingsError error)
        {
            bool found = values.TryGetValue(section + "/" + key, out object v);
            error = found ? EVRSettingsError.None : EVRSettingsError.UnsetSettingHasNoDefault;
            return found ? (T)Convert.ChangeType(v, typeof(T)) : default;
        }

        void Set(string section, string key, object value, ref EVRSettingsError error)
        {
            values[section + "/" + key] = value;
            error = EVRSettingsError.None;
        }

        public bool GetBool(string section, string key, ref EVRSettingsError error) => Get<bool>(section, key, ref error);
        public float GetFloat(string section, string key, ref EVRSettingsError error) => Get<float>(section, key, ref error);
        public void SetBool(string section, string key, bool value, ref EVRSettingsError error) => Set(section, key, value, ref error);
        public void SetFloat(string section, string key, float value, ref EVRSettingsError error) => Set(section, key, value, ref error);
    }

    public class CVRInput
    {
        readonly Dictionary<string, ulong> sources = new Dictionary<string, ulong>();

        public void GetInputSourceHandle(string path, ref ulong handle)
        {
            // Handles are counted from 1 in each CVRInput, in order of first request. The first
            // path gets 1, the second 2, and a path asked again gets the same number. The real
            // call also returns an error code, which this one does not.
            if (!sources.TryGetValue(path, out handle)) sources[path] = handle = (ulong)sources.Count + 1;
        }

        /// <summary>
        /// Only appends the request to BindingUIRequests; no binding window opens.
        /// </summary>
        public void OpenBindingUI(string appKey, ulong actionSetHandle, ulong deviceHandle, bool showOnDesktop) =>
            VRRuntime.BindingUIRequests.Add((appKey, actionSetHandle, deviceHandle, showOnDesktop));
    }

    // Stand-in only: the control surface of the simulated runtime for tests and the start.
    public static class VRRuntime
    {
        internal class Device
        {
            public ETrackedDeviceClass cls;
            public ETrackedControllerRole role;
            public string controllerType;
            public bool connected = true;
            public Vector3 position;
            public Quaternion rotation = Quaternion.identity;
        }

        internal static readonly Device[] devices = new Device[OpenVR.k_unMaxTrackedDeviceCount];
        internal static readonly Dictionary<string, ulong> overlays = new Dictionary<string, ulong>();
        internal static readonly Queue<(int index, bool connected)> events = new Queue<(int, bool)>();
        internal static bool initialized;
        static ulong nextOverlay;

        // Key of the overlay the dashboard shows: "" for another page, null while it is closed.
        public static string DashboardOverlay { get; set; }
        public static bool DashboardOpen => DashboardOverlay != null;
        public static readonly List<(string appKey, ulong actionSetHandle, ulong inputSourceHandle, bool showOnDesktop)> BindingUIRequests =
            new List<(string, ulong, ulong, bool)>();

        // Starts the runtime with SteamVR's default settings. With present false OpenVR.System and the
        // other interfaces stay null, as with no runtime installed.
        public static void Start(bool present = true)
        {
            OpenVR.System = present ? new CVRSystem() : null;
            OpenVR.Overlay = present ? new CVROverlay() : null;
            OpenVR.Settings = present ? new CVRSettings() : null;
            OpenVR.Input = present ? new CVRInput() : null;
        }

        // The app hears of it (SteamVR_Events.DeviceConnected) on the next frame after SteamVR.Initialize.
        // It starts where a standing user holds it: the head at 1.7 m, the hands apart in front of it.
        public static uint ConnectDevice(ETrackedDeviceClass cls, ETrackedControllerRole role = ETrackedControllerRole.Invalid, string controllerType = null)
        {
            int i = Array.IndexOf(devices, null);
            var position = cls == ETrackedDeviceClass.HMD ? new Vector3(0, 1.7f, 0)
                : role == ETrackedControllerRole.LeftHand ? new Vector3(-0.25f, 1.1f, 0.3f)
                : role == ETrackedControllerRole.RightHand ? new Vector3(0.25f, 1.1f, 0.3f) : Vector3.zero;
            devices[i] = new Device { cls = cls, role = role, controllerType = controllerType, position = position };
            if (initialized) events.Enqueue((i, true));
            return (uint)i;
        }

        // The slot keeps its class, role and type, as the app reads them on the disconnect event.
        public static void DisconnectDevice(uint index)
        {
            devices[index].connected = false;
            if (initialized) events.Enqueue(((int)index, false));
        }

        // Moves a device, as its user would.
        public static void SetPose(uint index, Vector3 position, Quaternion rotation) => (devices[index].position, devices[index].rotation) = (position, rotation);

        public static ulong RegisterOverlay(string key) => overlays[key] = ++nextOverlay;

        public static void UnregisterOverlay(string key) => overlays.Remove(key);

        internal static void Initialize()
        {
            initialized = true;
            events.Clear();
            for (int i = 0; i < devices.Length; i++)
                if (devices[i] != null && devices[i].connected) events.Enqueue((i, true));
        }

        internal static void Pump()
        {
            while (events.Count > 0)
            {
                var (index, connected) = events.Dequeue();
                SteamVR_Events.DeviceConnected.Invoke(index, connected);
            }
        }
    }
}
