using OscCore;

namespace VH
{
    /// <summary>
    /// The chat app's chatbox input: a UTF-8 text and "send now" (,sT); an empty text hides it.
    /// </summary>
    public static class OscChatbox
    {
        public static void SendChatbox(this OscClient client, string address, string text)
        {
            client.Begin(address, ",sT");
            client.Writer.Write(text);
            client.SendWriter();
        }

        public static void HideChatbox(this OscClient client, string address) => client.SendChatbox(address, "");
    }
}
