using System.IO;
using UnityEngine;

namespace VH
{
    // Utility class to convert a texture2D to an Icon class
    public class WinSystemIconHelper
    {
        public static System.Drawing.Icon ConvertTextureToIcon(Texture2D iconTexture)
        {
            // The texture is encoded to PNG so that System.Drawing can decode it into a Bitmap,
            // and the handle becomes the tray icon; the Bitmap is not needed after that.
            using var ms = new MemoryStream(iconTexture.EncodeToPNG());
            ms.Seek(0, SeekOrigin.Begin);
            using var bitmap = new System.Drawing.Bitmap(ms);
            return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
        }
    }
}
