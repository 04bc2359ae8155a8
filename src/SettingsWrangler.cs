using System.Collections.Generic;
using UnityEngine;

namespace VH
{
    /// <summary>
    /// This holds one loaded instance per settings type. The list is static, so it is shared across
    /// the app and outlives this component.
    /// </summary>
    public class SettingsWrangler : MonoBehaviour
    {
        /// <summary>
        /// A catalogue of all the setting types added to save files. When first launching or creating a settings file in VH, the types in here will be added and saved automatically. You can call this class to access any of the settings that are in here by their types using the <see cref="GetSettings{T}"/> method. 
        /// </summary>
        private static readonly List<SettingsBaseInterface> AllSettings = new List<SettingsBaseInterface>();

        private void Awake()
        {
            // Loading in Awake means the list is filled before any Start method asks for settings.
            AddAllSettings();
        }

        private void Start()
        {
            //Keeps a settings file created everytime the program launches, guaranteeing a quick update to the save when new settings are added that aren't saved!
            GetSettings<VH_OSC_Settings>().WriteSettings();
        }

        private void AddAllSettings()
        {
            LoadSettingsFile<VH_OSC_Settings>();
            DebugUtilities.Log("Added all settings to list!");
        }

        private void LoadSettingsFile<T>() where T : SettingsBaseInterface, new()
        {
            T newSettingsFile = JsonFileHandler.LoadDataFile<T>();
            // A failed load is replaced with a fresh instance holding default values, so the list
            // never holds null for a type that was loaded.
            if (newSettingsFile == default)
            {
                DebugUtilities.Log($"Could not load settings file of type '{typeof(T)}'; Creating new...");
                newSettingsFile = new T();
            }
            // Nothing checks for duplicates. Loading the same type twice adds a second entry, and
            // lookups will only ever return the first one.
            AllSettings.Add(newSettingsFile);
        }

        public static void TrySave<T>()
        {
            // This throws if T was never loaded, because GetSettings returns null for it.
            GetSettings<T>().WriteSettings();
        }

        public static SettingsBaseInterface GetSettings<T>()
        {
            var type = typeof(T);
            for (int i = 0; i < AllSettings.Count; i++)
            {
                // Matching uses the exact runtime type, so asking for a base class or interface
                // finds nothing.
                if (type == AllSettings[i].GetType()) return AllSettings[i];
            }
            DebugUtilities.Log($"Could not find settings for type '{type}'");
            // Returns null when the type is not in the list, and callers must handle that.
            return null;
        }
    }
}
