/*
 * Editor-creatable Unity asset holding an app name, version string and icon texture.
 */
using UnityEngine;

namespace VH
{
    [CreateAssetMenu(fileName = "VH_System_Data", menuName = "Scriptable Objects/VH_System_Data")]
    public class VH_AppInfo : ScriptableObject
    {
        public string appName;
        public string appVersion;
        public Texture2D appIcon;
    }
}
