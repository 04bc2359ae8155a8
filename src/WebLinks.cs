/*
 * Unity component whose public method hands a URL to the operating system's default handler via
 * Application.OpenURL.
 */
using UnityEngine;

public class WebLinks : MonoBehaviour
{
    /// <summary>
    /// 指定したURLを開きます
    /// </summary>
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
}
