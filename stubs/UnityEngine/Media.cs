// Stand-in for the Unity engine's renderer, textures, cameras, audio, animation, particles and
// asset bundles. Nothing is drawn or heard: each keeps the state a run can read, and a camera's
// picture is the device camera's (Engine.cameraPicture).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;

        /// <summary>
        /// format and mipChain are ignored: every texture keeps one float Color per pixel, all zero
        /// to start.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) { Resize(width, height); }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        /// <summary>Coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y)
        {
            return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }

        /// <summary>Reads from RenderTexture.active, or from the screen when none is active.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int w = rt == null ? Screen.width : rt.width;
            Color[] src = rt == null ? Engine.Picture(Screen.width, Screen.height, Color.black) : rt.pixels ?? Engine.Picture(rt.width, rt.height, Color.black);
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    pixels[(destY + y) * width + destX + x] = src[((int)source.y + y) * w + (int)source.x + x];
                }
            }
        }

        /// <summary>
        /// Empty here, as GetPixel and the encoders read the pixel array itself; Unity's Apply
        /// uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Unity's rows run bottom up, a PNG's top down.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[(height - 1 - i / width) * width + i % width];
                float[] channels = { c.r, c.g, c.b, c.a };
                for (int k = 0; k < 4; k++)
                {
                    rgba[i * 4 + k] = (byte)Math.Round(Math.Clamp(channels[k], 0, 1) * 255);
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Resize(image.Width, image.Height);
            byte[] d = image.Data;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[(height - 1 - i / width) * width + i % width] = new Color(d[i * 4] / 255f, d[i * 4 + 1] / 255f, d[i * 4 + 2] / 255f, d[i * 4 + 3] / 255f);
            }
            // Reports true whenever it returns, whereas Unity's LoadImage returns false for data
            // it cannot decode.
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        internal Color[] pixels;
        public int depth;
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, name = texture.name }; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            depth = other.depth;
            cullingMask = other.cullingMask;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public void Render()
        {
            if (targetTexture != null)
            {
                targetTexture.pixels = Engine.Picture(targetTexture.width, targetTexture.height, backgroundColor);
            }
        }

        /// <summary>Perspective projection into pixels; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float w = targetTexture == null ? Screen.width : targetTexture.width;
            float h = targetTexture == null ? Screen.height : targetTexture.height;
            Transform t = transform;
            Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            return new Vector3((p.x / (p.z * tan * w / h) + 1) * w / 2, (p.y / (p.z * tan) + 1) * h / 2, p.z);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the name and length are kept, with no sample buffer; 44100 samples at 44100 Hz
            // give a length of 1 s.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time, volume = 1, spatialBlend, dopplerLevel = 1, minDistance = 1;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }

        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        void Update()
        {
            if (isPlaying && (time += Time.deltaTime) >= clip.length)
            {
                Stop();
            }
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        RuntimeAnimatorController controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                animationClips = value.animationClips;
            }
        }

        public AnimationClip this[string name]
        {
            get { return overrides.TryGetValue(name, out AnimationClip clip) ? clip : animationClips.FirstOrDefault(c => c.name == name); }
            set { overrides[name] = value; }
        }
    }

    /// <summary>A state plays the controller's clip of the same name, from the first clip on, and
    /// its animation events call the object's methods as the state's time passes them.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        float stateTime;

        public string state { get; private set; }

        /// <summary>
        /// Parameters are only stored: unlike Unity, no state transition reads them.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }

        public void Play(string stateName)
        {
            state = stateName;
            stateTime = 0;
        }

        /// <summary>
        /// transitionDuration is ignored and the state switches at once, where Unity blends the two
        /// states over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }

        void Update()
        {
            if (runtimeAnimatorController == null)
            {
                return;
            }
            state = state ?? runtimeAnimatorController.animationClips.FirstOrDefault()?.name;
            AnimatorOverrideController over = runtimeAnimatorController as AnimatorOverrideController;
            AnimationClip clip = over != null ? over[state] : runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == state);
            float from = stateTime;
            stateTime += Time.deltaTime;
            // stateTime never wraps at the clip's length, so each event fires at most once per
            // Play, where Unity fires it again on each loop of a looping clip.
            foreach (AnimationEvent e in clip == null ? new AnimationEvent[0] : clip.events.Where(e => e.time > from && e.time <= stateTime))
            {
                gameObject.SendMessage(e.functionName, e.intParameter);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1;
        public float time { get; private set; }
        public bool isPlaying { get; private set; }

        public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        public void Clear() { time = 0; }
    }

    /// <summary>A bundle is a zip archive whose entry names are the asset paths.</summary>
    public class AssetBundle : Object
    {
        ZipArchive archive;

        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { name = path, archive = ZipFile.OpenRead(path) } : null;
        }

        public bool Contains(string name) { return archive.GetEntry(name) != null; }

        public T LoadAsset<T>(string name) where T : Object
        {
            ZipArchiveEntry entry = archive.GetEntry(name);
            if (entry == null)
            {
                return null;
            }
            byte[] data;
            using (Stream s = entry.Open())
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                data = m.ToArray();
            }
            if (typeof(T) == typeof(AudioClip))
            {
                // A PCM wave file: channels at 22, rate at 24, bits at 34, data after the 44-byte header.
                int channels = BitConverter.ToInt16(data, 22), bits = BitConverter.ToInt16(data, 34);
                return AudioClip.Create(name, (data.Length - 44) / (channels * bits / 8), channels, BitConverter.ToInt32(data, 24), false) as T;
            }
            Texture2D texture = new Texture2D(2, 2) { name = name };
            texture.LoadImage(data);
            return (typeof(T) == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : (Object)texture) as T;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is ignored, so assets already loaded stay usable, whereas
            // Unity destroys them when it is true.
            archive.Dispose();
            destroyed = true;
        }
    }
}
