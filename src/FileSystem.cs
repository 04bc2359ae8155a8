/*
 * Wraps System.IO.File reads, writes and existence checks so that any exception is passed as its
 * message to VH_Shutdown.QuitWithMessage with QuitMessage.FileAccessError instead of reaching the
 * caller.
 */
using System;
using System.IO;
using UnityEngine;


namespace VH
{
	public class FileSystem
	{
		// WRAPPED SYSTEM.IO.FILE METHODS //

		public static string ReadAllText(string path)
		{
			try
			{
				return File.ReadAllText(path);
			}
			catch (Exception e)
			{
				QuitWithErrorMessage(e.Message);

				// Reached only if the quit call returns, so the caller gets null.
				return null;
			}
		}

		public static void WriteAllText(string path, string contents)
		{
			try
			{
				File.WriteAllText(path, contents);
			}
			catch (Exception e)
			{
				QuitWithErrorMessage(e.Message);
			}
		}

		public static bool Exists(string path)
		{
			try
			{
				return File.Exists(path);
			}
			catch (Exception e)
			{
				QuitWithErrorMessage(e.Message);

				return false;
			}
		}


		// CALLED WHENEVER SYSTEM.IO.FILE ELEMENTS FAIL //
		private static void QuitWithErrorMessage(object error)
		{
			VH_Shutdown.QuitWithMessage(QuitMessage.FileAccessError, error);
		}
	}
}
