// Stand-in for the Unity engine (UnityEngine): renderers, sprites, materials, text meshes, particle
// systems and the Animator. Nothing is drawn; a renderer only knows its bounds, so that leaving the
// main camera's view can be told (OnBecameInvisible).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public class Material : Object
    {
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public class Renderer : Behaviour
    {
        [NonSerialized] Material mat;
        [NonSerialized] internal bool visible;
        public string sortingLayerName = "Default";
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
        public bool isVisible => visible;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Only sprite renderers that have a sprite take part in visibility here, whereas Unity
        /// also sends OnBecameVisible and OnBecameInvisible for line, trail and mesh renderers.
        /// </summary>
        internal virtual bool Draws => false;

        internal static void CheckVisibility()
        {
            var cam = Camera.main;
            if (cam == null) return;
            var p = cam.transform.position;
            var view = new Bounds(new Vector3(p.x, p.y, 0), new Vector3(cam.orthographicSize * 2 * cam.aspect, cam.orthographicSize * 2, 0));
            foreach (var r in World.AllActive().SelectMany(g => g.components).OfType<Renderer>().Where(r => r.Draws).ToList())
            {
                if (r.destroyed || !r.gameObject.activeInHierarchy) continue;
                bool now = r.enabled && view.Intersects(r.bounds);
                if (now == r.visible) continue;
                r.visible = now;
                World.SendMessage(r.gameObject, now ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        internal override bool Draws => sprite != null;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var s = transform.lossyScale;
                // The box is centred on the position, unrotated, and ignores the pivot that
                // Sprite.Create drops, whereas Unity's bounds follow the sprite's pivot and the
                // object's rotation.
                return new Bounds(transform.position, new Vector3(Math.Abs(sprite.rect.width / sprite.pixelsPerUnit * s.x), Math.Abs(sprite.rect.height / sprite.pixelsPerUnit * s.y), 0));
            }
        }
    }

    public class LineRenderer : Renderer { public int positionCount; }
    public class TrailRenderer : Renderer { }
    public class MeshRenderer : Renderer { }
    public class TextMesh : Component { public string text = ""; }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        [NonSerialized] public bool isPlaying;
        [NonSerialized] internal float rate = 1f;
        public bool enableEmission = true;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Empty here because no particles exist, whereas Unity's Clear removes the system's live
        /// particles.
        /// </summary>
        public void Clear() { }
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public float rateOverTimeMultiplier { get { return system.rate; } set { system.rate = value; } }
        }
    }

    /// <summary>
    /// Keeps triggers and bools. The host may attach to a trigger the animation events its clip
    /// would fire: a method name and a delay, delivered with SendMessage while the animator plays.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] HashSet<string> triggers = new HashSet<string>();
        /// <summary>Stand-in: every trigger set, in order.</summary>
        [NonSerialized] public List<string> triggerLog = new List<string>();
        public List<AnimationEvent> events = new List<AnimationEvent>();
        static List<Tuple<Animator, string, float>> pending = new List<Tuple<Animator, string, float>>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void ResetTrigger(string name) { triggers.Remove(name); }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            triggerLog.Add(name);
            if (!enabled || !gameObject.activeInHierarchy) return;
            foreach (var e in events.Where(e => e.trigger == name))
                pending.Add(Tuple.Create(this, e.functionName, Time.time + e.time));
        }

        /// <summary>Stand-in: the clip behind a trigger calls functionName after time seconds.</summary>
        public void AddEvent(string trigger, string functionName, float time) { events.Add(new AnimationEvent { trigger = trigger, functionName = functionName, time = time }); }

        internal static void Tick()
        {
            foreach (var p in pending.Where(p => Time.time >= p.Item3).ToList())
            {
                pending.Remove(p);
                if (p.Item1 != null && p.Item1.gameObject.activeInHierarchy) World.SendMessage(p.Item1.gameObject, p.Item2, null);
            }
        }
    }

    [Serializable]
    public class AnimationEvent
    {
        public string trigger;
        public string functionName;
        public float time;
    }
}
