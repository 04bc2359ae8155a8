/*
 * Wraps an OscCore OscClient to send chatbox text and avatar parameter values. InitializeClient
 * has to succeed before any send: it checks the IP and port, builds the client and returns a
 * status for the caller. The client lives in a static field, so it is shared by every sender and
 * each new initialization replaces it. The chatbox and parameter base addresses are read once from
 * the OSC config, passed through StringFilters with a 32-character limit and cached in statics.
 * Each send catches and logs exceptions instead of throwing them.
 */
using System;
using OscCore;
using UnityEngine;

namespace VH
{
    public class VhOscCoreSender : MonoBehaviour
    {
        /// <summary>
        /// Limit handed to both address filters.
        /// </summary>
        private const int baseAddressMaxLength = 32;
        private static OscClient oscClient;



        public VhOscStatus InitializeClient(string ipAddress, int port)
        {
            // An IP or port rejected here leaves any earlier client in place.
            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                DebugUtilities.Log("Failed to initialize OSC Client: IP address is null, empty, or contains only white-space");
                return VhOscStatus.IpAddressError;
            }

            // Only negative ports are rejected here; any other range check is left to the
            // OscClient constructor, whose exception is caught below and reported as Error.
            if (port < 0)
            {
                DebugUtilities.Log("Failed to initialize OSC Client: port can't be negative");
                return VhOscStatus.PortError;
            }

            try
            {
                oscClient = new OscClient(ipAddress, port);
                DebugUtilities.Log($"Initialized OSC client with IP address '{ipAddress}' and port '{port}'");
            }
            catch (Exception e)
            {
                DebugUtilities.Log("Failed to initialize OSC Client: " + e.Message);
                return VhOscStatus.Error;
            }

            return VhOscStatus.Active;
        }

        private static string chatboxAddress_;
        public static string ChatboxAddress
        {
            get
            {
                // A null address, which happens when the config failed to load, is not cached, so
                // the config is asked again on the next access.
                if (chatboxAddress_ == null) { chatboxAddress_ = GetChbxAddress(); }
                return chatboxAddress_;
            }
        }

        private static string GetChbxAddress()
        {
            VhOscConfigData config = VhOscConfigHandler.OscConfigData;
            if (config == null) { return null; }

            string chbxAddress_ = config.ChatboxAddress;
            // The filter edits the string in place through ref, with the length limit above.
            StringFilters.MakeValidChbxAddress(ref chbxAddress_, baseAddressMaxLength);
            return chbxAddress_;
        }

        public void SendChatboxMsg(string message)
        {
            // Only null is rejected; an empty message is still sent.
            if (message == null)
            {
                DebugUtilities.Log("Failed to send OSC chatbox message: Message string is null");
                return;
            }

            try
            {
                oscClient.SendChatbox(ChatboxAddress, message);
            }
            catch (Exception e)
            {
                DebugUtilities.Log("Failed to send OSC chatbox message: " + e.Message);
            }
        }

        /// <summary>
        /// Sends through the same shared client and cached address as SendChatboxMsg; a failure is
        /// logged and the hide is not retried.
        /// </summary>
        public void HideChatbox()
         {
            try
            {
                oscClient.HideChatbox(ChatboxAddress);
                DebugUtilities.Log("OSC chatbox hidden");
            }
            catch (Exception e)
            {
                DebugUtilities.Log("Failed to hide OSC chatbox: " + e.Message);
            }
        }

        private static string parametersAddress_;
        public static string ParametersAddress
        {
            get
            {
                // Cached after the first non-null result, the same way as ChatboxAddress.
                if (parametersAddress_ == null) { parametersAddress_ = GetParamsAddress(); }
                return parametersAddress_;
            }
        }

        private static string GetParamsAddress()
        {
            VhOscConfigData config = VhOscConfigHandler.OscConfigData;
            if (config == null) { return null; }

            string paramsAddress_ = config.ParametersAddress;
            StringFilters.MakeValidParamAddress(ref paramsAddress_, baseAddressMaxLength);
            return paramsAddress_;
        }

        public void SendAvatarParameter(string parameterName, bool value)
        {
            if (parameterName == null)
            {
                DebugUtilities.Log("Failed to send OSC avatar parameter: Parameter string is null");
                return;
            }

            try
            {
                // The full address is the base address plus the name by plain concatenation. If
                // the base is null because no config loaded, C# turns the null into an empty
                // string, so the address is just the parameter name.
                oscClient.Send(ParametersAddress + parameterName, value);
            }
            catch (Exception e)
            {
                DebugUtilities.Log("Failed to send OSC avatar parameter: " + e.Message);
            }
        }
        /// <summary>
        /// Same checks and address building as the bool overload, for integer parameters.
        /// </summary>
        public void SendAvatarParameter(string parameterName, int value)
        {
            if (parameterName == null)
            {
                DebugUtilities.Log("Failed to send OSC avatar parameter: Parameter string is null");
                return;
            }

            try
            {
                oscClient.Send(ParametersAddress + parameterName, value);
            }
            catch (Exception e)
            {
                DebugUtilities.Log("Failed to send OSC avatar parameter: " + e.Message);
            }
        }
    }
}
