/*
 * Serializable OSC settings record; WriteSettings hands this whole object to JsonFileHandler to
 * save. Booleans start false and the two enum fields at their zero value, while the message
 * template starts at Default.
 */
using System;

namespace VH
{
    [Serializable]
    public class VH_OSC_Settings : SettingsBaseInterface
    {
        /// <summary>
        /// Current template message setting for the chat messages.
        /// </summary>
        public VhOscChatMsgTpl messageTemplate = VhOscChatMsgTpl.Default;
        public bool oscEnabled;
        public bool chatboxEnabled;
        public bool showAdvanced;

        public VhOscGetTitleFrom getTitleFrom;        
        public VhOscUpdMsgWhen updMsgWhen;

        public bool aviParamEnabled;

        public override void LoadSettings()
        {

        }

        public override void WriteSettings()
        {
            JsonFileHandler.SaveDataFile(this);
        }
    }

}
