using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace VH
{
	/// <summary>
	/// Each type saved without an explicit path needs an entry in both dictionaries below.
	/// </summary>
	public class JsonFileHandler : MonoBehaviour
	{
		// File directories per a data type
		private static readonly Dictionary<Type, string> FileDirectories = new()
		{
			{ typeof(VH_OSC_Settings),		"OSC/"		},
			{ typeof(TrackingSettingsData),	"Tracking/"	},
		};

		// File names per a data type
		private static readonly Dictionary<Type, string> FileNames = new()
		{
			{ typeof(VH_OSC_Settings),		"OscSettings.ouo"						},
			{ typeof(TrackingSettingsData), "TrackingSettingsAutoSave.o-o"	},
		};

		// For loading

		public static T LoadDataFile<T>()
		{
			Type dataType = typeof(T);
			

			// GET FILE DIRECTORY

			if (!FileDirectories.TryGetValue(dataType, out string directory))
			{
				DebugUtilities.Log($"Could not get file directory for data type '{dataType}'");

				return default(T);
			}


			// CHECK FOR FILE DIRECTORY

			if (!CheckForDirectory(SavePath.Path + directory))
			{
				DebugUtilities.Log($"Directory '{directory}' does not exist!");

				return default(T);
			}


			// GET FILE NAME

			if (!FileNames.TryGetValue(dataType, out string fileName))
			{
				DebugUtilities.Log($"Could not get file name for data type '{dataType}'");

				return default(T);
			}


			// TRY LOAD FILE TEXT

			string fileText = TryLoadFile(SavePath.Path + directory + fileName);

			// Whitespace-only content is treated the same as a missing file.
			if (string.IsNullOrWhiteSpace(fileText))
			{
				DebugUtilities.Log("Data file does not exist or is invalid");

				return default(T);
			}


			// TRY GET DATA FROM JSON TEXT

			var data = TryGetDataFromJson<T>(fileText);

			DebugUtilities.Log($"Loaded data type {typeof(T)}");

			return data;
		}

		/// <summary>
		/// Takes a full path and skips the type lookups; returns default when the file is missing,
		/// empty or not valid JSON.
		/// </summary>
		public static T LoadDataFile<T>(string path)
		{
			string fileText = TryLoadFile(path);

			if (string.IsNullOrWhiteSpace(fileText))
			{
				DebugUtilities.Log("Data file does not exist or is invalid");

				return default(T);
			}

			var data = TryGetDataFromJson<T>(fileText);

			DebugUtilities.Log($"Loaded data type {typeof(T)}");

			return data;
		}


		// Try getting data from JSON text
		private static T TryGetDataFromJson<T>(string jsonText)
		{
			try
			{
				return JsonUtility.FromJson<T>(jsonText);
			}
			catch (Exception e)
			{
				DebugUtilities.Log($"Could not get data from JSON: {e.Message}");

				return default(T);
			}
		}

		// Try to load a file (will return null if it doesn't exist)
		private static string TryLoadFile(string path)
		{
			try
			{
				if (!FileSystem.Exists(path))
				{
					DebugUtilities.Log("The file at '" + path + "' does not exist!");

					return null;
				}

				return FileSystem.ReadAllText(path);
			}
			catch (Exception e)
			{
				DebugUtilities.Log($"Could not load file at '{path}': {e.Message}");

				return null;
			}
		}

		// Checks if a directory exists
		private static bool CheckForDirectory(string path)
		{
			try
			{
				if (!Directory.Exists(path))
				{
					return false;
				}

				return true;
			}
			catch (Exception e)
			{
				DebugUtilities.Log($"Directory check failed: {e.Message}");

				return false;
			}
		}


		// For saving to file


		public static void SaveDataFile(object data)
		{
			Type dataType = data.GetType();


			// GET FILE DIRECTORY

			if (!FileDirectories.TryGetValue(dataType, out string directory))
			{
				DebugUtilities.Log($"Could not get file directory for data type '{dataType}'");

				return;
			}


			string dataPath = SavePath.Path + directory;

			// CHECK FOR FILE DIRECTORY

			if (!CheckForDirectory(dataPath))
			{
				if (!TryCreateDirectory(dataPath))
				{
					DebugUtilities.Log($"Could not find or create directory '{dataPath}'");

					return;
				}
			}


			// GET FILE NAME

			if (!FileNames.TryGetValue(dataType, out string fileName))
			{
				DebugUtilities.Log($"Could not get file name for data type '{dataType}'");

				return;
			}


			// TRY WRITE FILE

			TryWriteDataToFile(dataPath + fileName, data);
		}

		/// <summary>
		/// The file path is directory + name joined as plain strings, so directory must end with a
		/// separator.
		/// </summary>
		public static bool SaveDataFile(object data, string name, string directory)
		{
			Type dataType = data.GetType();


			// CHECK FOR FILE DIRECTORY

			if (!CheckForDirectory(directory))
			{
				if (!TryCreateDirectory(directory))
				{
					DebugUtilities.Log($"Could not find or create directory '{directory}'");

					return false;
				}
			}


			// TRY WRITE FILE

			return TryWriteDataToFile(directory + name, data);
		}


		// Tries to create a new directory
		private static bool TryCreateDirectory(string path)
		{
			try
			{
				Directory.CreateDirectory(path);

				return true;
			}
			catch (Exception e)
			{
				DebugUtilities.Log($"Failed to create directory '{path}': {e.Message}");

				return false;
			}
		}

		// Tries to write object data to a specified file path
		private static bool TryWriteDataToFile(string path, object data)
		{
			try
			{
				// True gives indented JSON, which is easier to read and edit by hand.
				var jsonText = JsonUtility.ToJson(data, true);
				
				FileSystem.WriteAllText(path, jsonText);

				return true;
			}
			catch (Exception e)
			{
				DebugUtilities.Log($"Could not write data to file path '{path}': {e.Message}");

				return false;
			}
		}
	}
}
