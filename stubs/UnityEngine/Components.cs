// A stand-in for the Unity engine (see the README): rendering, audio, animation and UI parts as
// plain records of what they were told; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum DepthTextureMode { None, Depth, DepthNormals }
    public enum PlayMode { StopSameLayer, StopAll }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// The rect is stored, but WorldToScreenPoint and ScreenPointToRay here ignore it and
        /// always use the full Screen, whereas Unity maps through the camera's rect.
        /// </summary>
        public Rect rect = new Rect(0, 0, 1, 1);
        public DepthTextureMode depthTextureMode;

        float Focal => Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        /// <summary>Perspective projection on Screen: origin bottom left, z the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float z = Math.Abs(v.z) < 1e-5f ? 1e-5f : v.z;
            return new Vector3(Screen.width / 2f + v.x / z * Focal, Screen.height / 2f + v.y / z * Focal, v.z);
        }

        public Ray ScreenPointToRay(Vector3 s) =>
            new Ray(transform.position, transform.rotation * new Vector3((s.x - Screen.width / 2f) / Focal, (s.y - Screen.height / 2f) / Focal, 1));
    }

    public class AudioListener : Behaviour { }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = Color.white;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for an unknown shader name; this stub returns a new Shader for any
        /// name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; floats = new Dictionary<string, float>(source.floats); }
        public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0;
        public void SetFloat(string property, float value) => floats[property] = value;
        public bool SetPass(int pass) => true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public int width = 64, height = 64;
    }
    public class Texture2D : Texture { }
    public class Font : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, isPlaying;
        public float pitch = 1;
        /// <summary>Every clip started, in order.</summary>
        public List<AudioClip> played = new List<AudioClip>();
        public void Play() { isPlaying = true; played.Add(clip); }
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip c) => played.Add(c);
    }

    public class Animation : Behaviour
    {
        public string playing;
        /// <summary>
        /// Always true here; Unity returns false when no clip of that name can be played.
        /// </summary>
        public bool Play(string animation, PlayMode mode) { playing = animation; return true; }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public void SetTrigger(string trigger) => lastTrigger = trigger;
    }

    public class Canvas : Behaviour { }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }

    public static class GL
    {
        public const int LINES = 1;
        /// <summary>The vertices given this frame, with their colours.</summary>
        public static readonly List<(Vector3 vertex, UnityEngine.Color color)> lines = new List<(Vector3, UnityEngine.Color)>();
        static UnityEngine.Color current = UnityEngine.Color.white;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(UnityEngine.Color c) => current = c;
        public static void Vertex3(float x, float y, float z) => lines.Add((new Vector3(x, y, z), current));
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Always true here; Unity returns false for a parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
    public class Text : Graphic
    {
        public string text = "";
    }
    public class Image : Graphic { }
    public class InputField : Behaviour
    {
        public string text = "";
    }
    public class Toggle : Behaviour
    {
        public bool isOn = true;
    }
    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace UnityEngine.Networking { class Namespace { } }
namespace UnityEngine.SceneManagement { class Namespace { } }
namespace UnityStandardAssets.ImageEffects { class Namespace { } }
