// Stand-in for the Unity engine's built-in components without rendering: sprites, masks,
// particles, audio, animator, camera, and 2D physics (box and circle triggers, particle hits).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An image asset; the host's placeholders have no pixels, only a name and a size.</summary>
    public class Sprite : Object
    {
        public Vector2 size = new Vector2(1, 1);
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class SpriteMask : Renderer
    {
        public Rect maskSize;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
    }

    public class Camera : Behaviour
    {
        static Camera s_Main;
        /// <summary>The one camera: screen and world coordinates are the same; it stands at z = -10.</summary>
        public static Camera main => s_Main ? s_Main : (s_Main = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>());
        internal static void Reset() => s_Main = null;
        /// <summary>
        /// Screen x and y pass through unchanged, and z is always -10 whatever p.z holds; Unity
        /// maps the point through the camera's projection and reads p.z as the distance in front of
        /// the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x, p.y, -10);
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }

        /// <summary>Reads a PCM WAV file's length from its header.</summary>
        internal static AudioClip FromWav(string name, string file)
        {
            using var r = new BinaryReader(File.OpenRead(file));
            r.ReadBytes(12);
            int byteRate = 0;
            while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
            {
                var id = new string(r.ReadChars(4));
                int size = r.ReadInt32();
                if (id == "fmt ") { r.ReadBytes(8); byteRate = r.ReadInt32(); r.ReadBytes(size - 12); }
                else if (id == "data") return new AudioClip(name, byteRate == 0 ? 0 : size / (float)byteRate);
                else r.ReadBytes(size);
            }
            return new AudioClip(name, 0);
        }
    }

    /// <summary>Plays nothing: a played clip is printed by name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] float endsAt;
        public bool isPlaying => playing && (loop || Time.time < endsAt);
        public void Play()
        {
            playing = true;
            endsAt = Time.time + (clip?.length ?? 0);
            Debug.output("sound: " + (clip != null ? clip.name : name) + (loop ? " (loop)" : ""));
        }
        public void PlayDelayed(float delay) { playing = true; endsAt = Time.time + delay + (clip?.length ?? 0); Debug.output($"sound: {clip?.name ?? name} (in {delay:0.##} s)"); }
        public void Stop() => playing = false;
    }

    public abstract class Collider2D : Behaviour
    {
        /// <summary>
        /// Colliders start as triggers here, whereas in Unity isTrigger defaults to false.
        /// </summary>
        public bool isTrigger = true;
        public Vector2 offset;
        internal Vector2 center => transform.TransformPoint(offset);
        internal abstract Vector2 halfExtents { get; }
        internal abstract bool Contains(Vector2 p);
        public bool OverlapPoint(Vector2 point) => Contains(point);
        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D a && other is CircleCollider2D b)
                return Vector2.Distance(a.center, b.center) <= a.worldRadius + b.worldRadius;
            if (other is CircleCollider2D) return other.Overlaps(this);
            Vector2 d = center - other.center, e = halfExtents + other.halfExtents;
            if (this is CircleCollider2D c)
            {
                Vector2 oc = other.center, oh = other.halfExtents, cc = center;
                var nearest = new Vector2(Mathf.Clamp(cc.x, oc.x - oh.x, oc.x + oh.x), Mathf.Clamp(cc.y, oc.y - oh.y, oc.y + oh.y));
                return Vector2.Distance(nearest, cc) <= c.worldRadius;
            }
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 halfExtents { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
        internal override bool Contains(Vector2 p) { Vector2 c = center, h = halfExtents; return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float worldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 halfExtents => new Vector2(worldRadius, worldRadius);
        internal override bool Contains(Vector2 p) => Vector2.Distance(p, center) <= worldRadius;
    }

    /// <summary>Trigger messages between overlapping enabled colliders of active objects, each physics step.</summary>
    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static void Reset() { touching.Clear(); Camera.Reset(); }

        internal static List<Collider2D> Colliders =>
            Engine.live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

        /// <summary>The topmost collider at a point: the one nearest the camera, else the last drawn.</summary>
        public static Collider2D OverlapPoint(Vector2 p) =>
            Colliders.Where(c => c.Contains(p)).Select((c, i) => (c, i)).OrderBy(x => x.c.transform.position.z).ThenByDescending(x => x.i).Select(x => x.c).FirstOrDefault();

        static void Send(Component target, string message, object arg) => Engine.Broadcast(target.gameObject, message, arg);

        internal static void Step()
        {
            var all = Colliders;
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // A pair counts when either collider is a trigger, with no Rigidbody2D needed,
                    // and pairs where neither is a trigger never send collision messages; Unity
                    // sends trigger messages only when at least one of the two has a Rigidbody2D.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (a) Send(a, "OnTriggerExit2D", b);
                if (b) Send(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in now)
            {
                var message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                if (a.enabled && b.enabled) { Send(a, message, b); Send(b, message, a); }
            }
            touching = now;
            // A playing particle system counts as hitting each enabled collider that contains its
            // own transform position, on every step; Unity sends OnParticleCollision only for
            // particles of a system whose collision module sends collision messages.
            var particles = Engine.live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ParticleSystem>()).Where(p => p.isPlaying).ToList();
            foreach (var p in particles)
                foreach (var c in all.Where(c => c && c.enabled && c.Contains(p.transform.position)))
                    Send(c, "OnParticleCollision", p.gameObject);
        }
    }
}
