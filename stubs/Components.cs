// Stand-in for the Unity engine: the built-in components the game's scripts use (sprites, audio, camera,
// 2D colliders, canvas). Nothing is drawn or heard: a sound prints one line, `[audio] CLIPNAME`.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A blank placeholder sprite with a name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    /// <summary>A silent placeholder clip with a name and a length.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public bool enabled { get; set; } = true;
    }

    public class Canvas : Behaviour
    {
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        private double playingUntil;

        public bool playOnAwake { get; set; } = true;

        /// <summary>True while a clip started by PlayOneShot still has time left.</summary>
        public bool isPlaying => Engine.Now < playingUntil - 1e-6;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }
            Console.WriteLine("[audio] " + clip.name);
            playingUntil = Math.Max(playingUntil, Engine.Now + clip.length);
        }
    }

    /// <summary>An orthographic camera on a 1920x1080 screen.</summary>
    public class Camera : Behaviour
    {
        public const float ScreenWidth = 1920f;
        public const float ScreenHeight = 1080f;

        /// <summary>The active scene's camera.</summary>
        public static Camera main => Engine.Objects.Where(o => o.activeSelf)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public float orthographicSize { get; set; } = 5f;
        public float aspect => ScreenWidth / ScreenHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize / (ScreenHeight / 2f);
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - ScreenWidth / 2f) * unitsPerPixel,
                cam.y + (position.y - ScreenHeight / 2f) * unitsPerPixel,
                cam.z + position.z);
        }

        /// <summary>The Player's hook: where a world point lies on the screen.</summary>
        public Vector2 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = (ScreenHeight / 2f) / orthographicSize;
            Vector3 cam = transform.position;
            return new Vector2(ScreenWidth / 2f + (position.x - cam.x) * pixelsPerUnit,
                ScreenHeight / 2f + (position.y - cam.y) * pixelsPerUnit);
        }
    }

    public class Collider2D : Behaviour
    {
        public virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    /// <summary>A box of size (local units) times the object's localScale, centred on its position.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        public override bool OverlapPoint(Vector2 point)
        {
            if (!gameObject.activeInHierarchy)
            {
                return false;
            }
            Vector3 pos = transform.position;
            Vector3 scale = transform.localScale;
            float halfW = Math.Abs(size.x * scale.x) / 2f;
            float halfH = Math.Abs(size.y * scale.y) / 2f;
            return Math.Abs(point.x - pos.x) <= halfW && Math.Abs(point.y - pos.y) <= halfH;
        }
    }
}
