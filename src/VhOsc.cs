using OscCore;
using System.Collections.Concurrent;
using UnityEngine;

namespace VH
{
    /// <summary>
    /// Status of the OSC link; only Disabled has a fixed value, the rest follow in declared order.
    /// </summary>
    public enum VhOscStatus
    {
        Disabled = 0,
        Active,
        Error,
        IpAddressError,
        PortError,
        Shutdown,
        InvalidConfig,
    }

    public enum VhOscUpdMsgWhen
    {
        ManuallyApplied = 0,
        ChatboxShown,
        LoopTime,
    }

    public enum VhOscChatMsgTpl
    {
        None = 0,
        Default,
        WindowTitle,
    }

    public enum VhOscGetTitleFrom
    {
        /// <summary>
        /// None is set to -1 so Auto keeps the zero default.
        /// </summary>
        None = -1,
        Auto = 0,
        MainScreen,
        TopScreen,
        ForegroundWindow,
    }

    public enum VhOscAviParamType
    {
        None = 0,
        Bool,
        Int,
        Float,
    }
}
