/*
 * Holds hex color strings and wraps any value in a Unity rich-text color tag, e.g. Colorize(5,
 * Red) gives "<color=#FF0000>5</color>".
 */
namespace VH
{
	public class TextColors
	{
		public const string Red		= "#FF0000";
		public const string Green	= "#00FF00";
		public const string Blue	= "#0000FF";
		public const string Yellow	= "#FFFF00";
		public const string Magenta = "#FF00FF";
		public const string Cyan	= "#00FFFF";

		public const string White	= "#FFFFFF";
		public const string Grey	= "#808080";
		public const string Black	= "#000000";

		public const string Lavender	= "#B2A4D4";

		public const string LogoBlue	= "#61d3e3";
		public const string LogoOrange	= "#ffa200";


		public static string Colorize(object obj, string hexColor)
		{
			// A null obj yields empty text between the tags.
			return $"<color={hexColor}>{obj}</color>";
		}
	}
}
