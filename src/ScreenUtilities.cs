using UnityEngine;

public class ScreenUtilities
{
    /// <summary>
    /// Gets the aspect ratio of the screen/monitor the window is currently on.
    /// </summary>
    public static float ScreenAspectRatio
    {
        get
        {
            // The float cast avoids integer division: 1920 by 1080 gives about 1.78, not 1.
            return (float)Screen.currentResolution.width / Screen.currentResolution.height;
        }
    }
}
