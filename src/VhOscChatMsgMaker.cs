/*
 * Builds the chatbox text, either a fixed line or one naming a window title, always prefixed with
 * the emoji and falling back to the default when too long.
 */
namespace VH
{
	public class VhOscChatMsgMaker
	{
		private const string defEmoji = "🎮";
		private const string defChatMsg = "Playing on Virtual Handheld";

		public const int vrcChatboxCharLimit = 144;

		public static string DefaultMsgWithEmoji => $"{defEmoji} {defChatMsg}";

		public static string MakeChatboxMsg(VhOscChatMsgTpl template, VhOscGetTitleFrom getTitleFrom)
		{
			var chatMsg = template == VhOscChatMsgTpl.WindowTitle
				? MakeWindowTitleMsg(getTitleFrom)
				: defChatMsg;

			chatMsg = $"{defEmoji} {chatMsg}";

			// Length counts UTF-16 units and the emoji takes two, so the default is 30 long and a
			// title message is 33 plus the title; titles over 111 units fall back to the default.
			if (string.IsNullOrEmpty(chatMsg) || chatMsg.Length > vrcChatboxCharLimit)
				chatMsg = DefaultMsgWithEmoji;

			return chatMsg;
		}

		private static string MakeWindowTitleMsg(VhOscGetTitleFrom getTitleFrom)
		{
			string windowTitle = getTitleFrom switch
			{
				VhOscGetTitleFrom.Auto => WindowTitles.GetAutoWindowTitle(),
				VhOscGetTitleFrom.MainScreen => WindowTitles.GetScreenCaptureTitle(Screens.Main),
				VhOscGetTitleFrom.TopScreen => WindowTitles.GetScreenCaptureTitle(Screens.Top),
				VhOscGetTitleFrom.ForegroundWindow => WindowTitles.GetForegroundWinTitle(),
				_ => ""
			};

			if (!string.IsNullOrWhiteSpace(windowTitle))
				return $"Playing \"{windowTitle}\" on Virtual Handheld";

			return defChatMsg;
		}
	}
}
