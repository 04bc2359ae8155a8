/*
 * Loads the OSC config on first access of OscConfigData from a text file in an OSC folder under
 * the save path, creating the folder and a default file when missing. The file holds a fixed
 * banner followed by indented JSON; loading drops exactly the banner's length of characters and
 * parses the rest with JsonUtility. After a successful load the file is rewritten from the parsed
 * data. ResetConfigFile overwrites the file with defaults but leaves the data already in memory
 * untouched. Every I/O failure is logged and swallowed, so a failed load leaves OscConfigData
 * null.
 */
using System;
using System.IO;
using UnityEngine;

namespace VH
{
    public class VhOscConfigHandler
    {
        private static VhOscConfigData oscConfigData_;
        public static VhOscConfigData OscConfigData
        {
            get
            {
                // A null result is not cached, so after a failed load each later access reads the
                // file again.
                if (oscConfigData_ == null) { LoadConfigFile(); }
                return oscConfigData_;
            }
        }



        /// <summary>
        /// Written at the start of every config file. Reading skips exactly oscCat.Length
        /// characters, so any change to this text between writing and reading shifts where the JSON
        /// is taken from.
        /// </summary>
        private const string oscCat =
            @"      oh-                  ╱|、
              hi there~   (˚ˎ 。7  
this is where u            |、˜〵
    edit osc values ig     じしˍ,)ノ
~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
";

        private static void LoadConfigFile()
        {
            string configPath = GetOscConfigPath();

            if (!FileSystem.Exists(configPath))
            {
                CreateNewConfigFile(configPath);
            }

            // The file is rewritten right after reading, so fields missing from the user's file
            // are written out with their defaults. If the JSON failed to load, the data is still
            // null and the user's file is left as it is.
            LoadJsonData(configPath);
            if (oscConfigData_ != null) { RecreateConfigFile(configPath); }
        }

        private static string GetOscConfigPath()
        {
            // SavePath.Path is joined by plain concatenation, so it is expected to end with a path
            // separator.
            string oscDirPath = SavePath.Path + @"OSC/";
            // A failed directory creation is only logged and the path is still returned; the
            // following file calls then fail and log on their own.
            if (!Directory.Exists(oscDirPath)) { CreateOscDirectory(oscDirPath); }

            return oscDirPath + "osc_config.txt";
        }

        private static void CreateOscDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception e)
            {
                DebugUtilities.Log("Failed to create OSC directory: " + e.Message);
            }
        }

        private static void CreateConfigFile(string path, VhOscConfigData data)
        {
            try
            {
                string json = JsonUtility.ToJson(data, true);
                string fileText = oscCat + json;
                FileSystem.WriteAllText(path, fileText);
            }
            catch (Exception e)
            {
                DebugUtilities.Log("Failed to create OSC config file: " + e.Message);
            }
        }

        private static void RecreateConfigFile(string path)
        {
            CreateConfigFile(path, oscConfigData_);
        }

        private static void CreateNewConfigFile(string path)
        {
            CreateConfigFile(path, new VhOscConfigData());
        }

        /// <summary>
        /// Only the file is replaced; oscConfigData_ is not null after a load, so the getter never
        /// rereads the file and the old values stay in use.
        /// </summary>
        public static void ResetConfigFile()
        {
            string configPath = GetOscConfigPath();
            CreateNewConfigFile(configPath);
        }

        private static void LoadJsonData(string path)
        {
            try
            {
                string fileText = FileSystem.ReadAllText(path);
                // Only the length is compared, not the banner text. A shorter file cannot hold any
                // JSON, so loading stops here and the data stays null.
                if (fileText.Length < oscCat.Length)
                {
                    DebugUtilities.Log("Failed to load OSC config file: Cat is missing!");
                    return;
                }

                int skipAmount = oscCat.Length;
                string json = fileText.Substring(skipAmount);
                oscConfigData_ = JsonUtility.FromJson<VhOscConfigData>(json);
                DebugUtilities.Log("VH OSC Config File Loaded");
            }
            catch (Exception e)
            {
                DebugUtilities.Log("Failed to load OSC config file: " + e.Message);
            }
        }

    }
}
