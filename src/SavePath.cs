/*
 * Builds and caches the save folder path on first read: the Documents folder with backslashes
 * turned into forward slashes, plus "/My Games/Virtual Handheld/". For example D:\Docs yields
 * D:/Docs/My Games/Virtual Handheld/, trailing slash included.
 */
using System;

namespace VH
{
    /// <summary>
    /// A constant data storage for obtaining a save path folder location.
    /// </summary>
    public static class SavePath
    {
        private static string path_;
        public static string Path 
        { 
            get
            {
                if (path_ == null) GenerateSavePath();
                return path_;
            }
        }

        private static string root;

        public static void GenerateSavePath()
        {
            if (root == null)
                GenerateRootPath();

            path_ = root + "/Virtual Handheld/";
        }

        private static void GenerateRootPath()
        {
            root = $"{Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace("\\", "/")}/My Games";
        }
    }
}
