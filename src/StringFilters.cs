/*
 * Helpers that rewrite a string in place through ref or out parameters, combined to turn free text
 * into ASCII-only, length-limited, slash-wrapped addresses.
 */
using System.Text.RegularExpressions;

namespace VH
{
	public class StringFilters
	{
		public static void ReplaceNonAscii(ref string text, string replacement)
		{
			if (string.IsNullOrEmpty(text))
				return;

			// Each run of non-ASCII characters becomes one replacement, so "héé!" with "_" gives
			// "h_!".
			text = Regex.Replace(text, @"[^\u0000-\u007F]+", replacement);
		}

		public static void Truncate(ref string text, int maxLength)
		{
			// Null passes through; maxLength must not be negative, since Substring would then
			// throw.
			if (text != null && text.Length > maxLength)
				text = text.Substring(0, maxLength);
		}

		public static void AsciiThenTruncate(ref string text, int maxLength, string replacement = "_")
		{
			ReplaceNonAscii(ref text, replacement);
			Truncate(ref text, maxLength);
		}

		/// <summary>
		/// text must not be null here.
		/// </summary>
		public static void SlashUp(ref string text, bool startSlash = true, bool endSlash = true)
		{
			if ((startSlash && (!text.StartsWith("/"))))
				text = "/" + text;

			if ((endSlash && (!text.EndsWith("/"))))
				text = text + "/";
		}

		public static void MakeValidParamAddress(ref string text, int maxLength)
		{
			// Slashes are added after truncation, so the result can exceed maxLength by two:
			// maxLength 5 turns "abcdefg" into "/abcde/".
			AsciiThenTruncate(ref text, maxLength);
			SlashUp(ref text);
		}

		public static void MakeValidChbxAddress(ref string text, int maxLength)
		{
			AsciiThenTruncate(ref text, maxLength);
			SlashUp(ref text, true, false);
		}

		public static void AddNewLine(ref string text, string newLine)
		{
			text += "\n" + newLine;
		}

		public static void LinesFromArray(out string text, string[] array)
		{
			// The array needs at least one element; index 0 is read without a check.
			text = array[0];

			int index = 1;

			// If the list has more than 1 lines, concatenate with a new line
			while (index < array.Length)
			{
				AddNewLine(ref text, array[index]);

				index++;
			}
		}
	}
}
