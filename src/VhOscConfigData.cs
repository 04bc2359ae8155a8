namespace VH
{
	[System.Serializable]
	public class VhOscConfigData
	{
		public string SendIpAddress = "127.0.0.1";
		public int SendPort = 9000;

		public float ChatboxLoopTime = 1.5f;
		public float AvatarsLoopTime = 3f;

		public string ChatboxAddress = "/chatbox/input";

		public string ParametersAddress = "/avatar/parameters/";

		/// <summary>
		/// An empty name disables that parameter; names are cut to 32 characters after non-ASCII
		/// filtering.
		/// </summary>
		public string VH_Handheld_On = "VH/Handheld_On";

		public string VH_Bindings_Profile = "VH/Bindings_Profile";
		public string VH_Gamepad_Type = "VH/Gamepad_Type";

		public string VH_Screens_Main = "VH/Screens_Main";
		public string VH_Screens_Top = "VH/Screens_Top";

		public string VH_Color_Profile = "VH/Color_Profile";

		public string VH_Tracker_Mode = "VH/Tracker_Mode";
	}
}
