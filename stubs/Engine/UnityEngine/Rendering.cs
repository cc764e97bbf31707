// Stand-ins for Unity's assets and renderers: textures, sprites, audio clips and materials are
// blank placeholders with a name. MeshRenderer.material is a copy per renderer, as in Unity.
// AudioSource.PlayOneShot prints the clip's name when the source is enabled.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public Texture(string name) { this.name = name; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool copied;
        public Material material
        {
            get
            {
                if (!copied && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); copied = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; copied = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void PlayOneShot(AudioClip clip)
        {
            if (isActiveAndEnabled && clip != null) Console.WriteLine("sound " + clip.name);
        }
    }
}
