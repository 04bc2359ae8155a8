// Stand-in for the VR runtime's Unity plug-in (SteamVR/OpenVR): start-up, device events and the
// action system with the generated action sets. Action states are set per input source by a test or
// the start (SetState / SetAxis / SetActiveBinding) and read per frame, with down and up edges
// between frames (Time.frameCount).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Valve.VR
{
    public class SteamVR
    {
        // Activates the default action set and, from the next frame on, raises DeviceConnected for
        // every connected device and then for each connect and disconnect.
        public static void Initialize()
        {
            if (OpenVR.System == null) return;
            VRRuntime.Initialize();
            SteamVR_Actions._default.Activate(SteamVR_Input_Sources.Any);
            new GameObject("[SteamVR]").AddComponent<SteamVR_Behaviour>();
        }
    }

    public class SteamVR_Behaviour : MonoBehaviour
    {
        void Update() => VRRuntime.Pump();
    }

    public static class SteamVR_Events
    {
        public class Event<T0, T1> : UnityEvent<T0, T1> { }
        public static readonly Event<int, bool> DeviceConnected = new Event<int, bool>();
    }

    public enum SteamVR_Input_Sources { Any, LeftHand, RightHand }

    public abstract class SteamVR_Action
    {
        internal const int Sources = 3;
        internal SteamVR_ActionSet set;
        readonly bool[] unbound = new bool[Sources];

        public bool activeBinding => GetActiveBinding(SteamVR_Input_Sources.Any);

        // Bound unless a caller unbinds it; no binding is active while its set is inactive or the dashboard is open.
        public bool GetActiveBinding(SteamVR_Input_Sources source) => set.IsActive() && !VRRuntime.DashboardOpen && !unbound[(int)source];

        public void SetActiveBinding(SteamVR_Input_Sources source, bool bound) => unbound[(int)source] = !bound;
    }

    public abstract class SteamVR_Action_In<T> : SteamVR_Action
    {
        readonly T[] pending = new T[Sources], now = new T[Sources], last = new T[Sources];
        int frame = -1;

        // What a source reads during one frame, taken at the first read of that frame.
        protected T Now(SteamVR_Input_Sources source) { Sync(); return now[(int)source]; }
        protected T Last(SteamVR_Input_Sources source) { Sync(); return last[(int)source]; }

        void Sync()
        {
            if (frame == Time.frameCount) return;
            frame = Time.frameCount;
            Array.Copy(now, last, Sources);
            for (int i = 0; i < Sources; i++) now[i] = GetActiveBinding((SteamVR_Input_Sources)i) ? pending[i] : default;
        }

        // A hand's value also becomes the Any value, as the source changed last.
        protected void Set(SteamVR_Input_Sources source, T value) => pending[(int)source] = pending[0] = value;
    }

    public class SteamVR_Action_Boolean : SteamVR_Action_In<bool>
    {
        public bool GetState(SteamVR_Input_Sources source) => Now(source);
        public bool GetStateDown(SteamVR_Input_Sources source) => Now(source) && !Last(source);
        public bool GetStateUp(SteamVR_Input_Sources source) => !Now(source) && Last(source);
        public void SetState(SteamVR_Input_Sources source, bool pressed) => Set(source, pressed);
    }

    public class SteamVR_Action_Single : SteamVR_Action_In<float>
    {
        public float GetAxis(SteamVR_Input_Sources source) => Now(source);
        public void SetAxis(SteamVR_Input_Sources source, float value) => Set(source, value);
    }

    public class SteamVR_Action_Vector2 : SteamVR_Action_In<Vector2>
    {
        public Vector2 GetAxis(SteamVR_Input_Sources source) => Now(source);
        public void SetAxis(SteamVR_Input_Sources source, Vector2 value) => Set(source, value);
    }

    public abstract class SteamVR_ActionSet
    {
        static ulong nextHandle;
        public readonly ulong handle = ++nextHandle;
        int priority = -1;

        // Runs after the generated set's field initializers, so its actions exist here.
        protected SteamVR_ActionSet()
        {
            foreach (var f in GetType().GetFields())
                if (f.GetValue(this) is SteamVR_Action a) a.set = this;
        }

        public bool IsActive(SteamVR_Input_Sources source = SteamVR_Input_Sources.Any) => priority >= 0;

        public void Activate(SteamVR_Input_Sources source = SteamVR_Input_Sources.Any, int priority = 0, bool disableAllOtherActionSets = false) => this.priority = priority;

        public void Deactivate(SteamVR_Input_Sources source = SteamVR_Input_Sources.Any) => priority = -1;

        public int ReadRawSetPriority(SteamVR_Input_Sources source) => Math.Max(priority, 0);
    }

    public class SteamVR_Input_ActionSet_default : SteamVR_ActionSet
    {
        public readonly SteamVR_Action_Boolean primary_button = new SteamVR_Action_Boolean(), secondary_button = new SteamVR_Action_Boolean(),
            trigger_button = new SteamVR_Action_Boolean(), grip_button = new SteamVR_Action_Boolean(), menu_button = new SteamVR_Action_Boolean(),
            joystick_button = new SteamVR_Action_Boolean(), joystick_up = new SteamVR_Action_Boolean(), joystick_down = new SteamVR_Action_Boolean(),
            joystick_left = new SteamVR_Action_Boolean(), joystick_right = new SteamVR_Action_Boolean(),
            trackpad_button = new SteamVR_Action_Boolean(), trackpad_up = new SteamVR_Action_Boolean(), trackpad_down = new SteamVR_Action_Boolean(),
            trackpad_left = new SteamVR_Action_Boolean(), trackpad_right = new SteamVR_Action_Boolean(), trackpad_center = new SteamVR_Action_Boolean();
        public readonly SteamVR_Action_Single trigger_analog = new SteamVR_Action_Single(), grip_analog = new SteamVR_Action_Single(),
            trackpad_force = new SteamVR_Action_Single();
        public readonly SteamVR_Action_Vector2 joystick = new SteamVR_Action_Vector2(), trackpad = new SteamVR_Action_Vector2();
    }

    public class SteamVR_Input_ActionSet_actions : SteamVR_ActionSet
    {
        public readonly SteamVR_Action_Boolean toggle_handheld = new SteamVR_Action_Boolean(), handheld_settings = new SteamVR_Action_Boolean();
    }

    public static class SteamVR_Actions
    {
        public static readonly SteamVR_Input_ActionSet_default _default = new SteamVR_Input_ActionSet_default();
        public static readonly SteamVR_Input_ActionSet_actions actions = new SteamVR_Input_ActionSet_actions();
        public static SteamVR_Action_Single default_trigger_analog => _default.trigger_analog;
    }
}
