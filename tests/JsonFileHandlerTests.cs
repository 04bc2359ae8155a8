/*
 * Round-trips VH_OSC_Settings through JsonFileHandler without starting the scene: a flipped
 * chatboxEnabled survives save and load, and non-JSON text loads as null.
 */
using System.IO;
using Xunit;

namespace VH.Tests
{
	public class JsonFileHandlerTests
	{
		[Fact]
		public void SavedOscSettingsLoadBackAndInvalidTextGivesDefault()
		{
			Isolated.Run(() =>
			{
				var saved = new VH_OSC_Settings();
				saved.chatboxEnabled = !saved.chatboxEnabled;
				JsonFileHandler.SaveDataFile(saved);
				Assert.True(File.Exists(SavePath.Path + "OSC/OscSettings.ouo"));
				var loaded = JsonFileHandler.LoadDataFile<VH_OSC_Settings>();
				Assert.Equal(saved.chatboxEnabled, loaded.chatboxEnabled);

				File.WriteAllText(SavePath.Path + "OSC/OscSettings.ouo", "{ not json");
				Assert.Null(JsonFileHandler.LoadDataFile<VH_OSC_Settings>());
			});
		}
	}
}
