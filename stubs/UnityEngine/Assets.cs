// Stand-in for the Unity engine (UnityEngine): attributes, textures, materials, renderers, audio, camera,
// colliders. AudioSource is a silent device: it keeps the clip it last played (clip) and its volume;
// isPlaying stays true until Stop or the clip's length (AudioClip.length, settable, default 0) has
// passed; like Unity's, a disabled source plays nothing.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // A blank (transparent) image of the texture's size.
        public byte[] EncodeToPNG()
        {
            using (var b = new System.Drawing.Bitmap(width, height))
            using (var ms = new System.IO.MemoryStream())
            {
                b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }

    public class Material : Object
    {
        public Vector2 mainTextureScale = Vector2.one, mainTextureOffset;
        public Texture mainTexture;
        public Color color = Color.white;
    }

    public sealed class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material { get; set; } = new Material();
    }
    public class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        internal float Radius { get { var s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))) / 2; } }
    }

    public sealed class Camera : Behaviour
    {
        public void Render() { }
    }

    public sealed class AudioClip : Object
    {
        public float length;
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
        float end = -1;
        public bool isPlaying => end >= Time.time;
        public void PlayOneShot(AudioClip c) { if (!isActiveAndEnabled || !c) return; clip = c; end = Time.time + c.length; }
        public void Stop() => end = 0;
    }
}
