using UnityEngine;

namespace VH
{
    //Simple component that manages the rendering of a camera
    public class CameraController : MonoBehaviour
    {
        [SerializeField]
        private Camera cameraToControl;

        private void Awake()
        {
            // Disabled so Unity does not render it automatically; Update renders it by hand once
            // per frame instead.
            cameraToControl.enabled = false;
        }

        // Update is called once per frame
        private void Update()
        {
            cameraToControl.Render();
        }
    }
}
