// Stand-in for Unity's built-in components (UnityEngine, UnityEngine.Tilemaps, UnityEngine.AI): the orthographic camera,
// 2D physics, tilemaps and agents do their work; renderers, animators and sound keep their state for the host to print.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        public static Camera main => Engine.Components<Camera>().FirstOrDefault(c => c.gameObject.CompareTag("MainCamera"));
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var unitsPerPixel = 2f * orthographicSize / Screen.height;
            var centre = transform.position;
            return new Vector3(centre.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                centre.y + (position.y - Screen.height / 2f) * unitsPerPixel, centre.z + position.z);
        }
    }

    public class Sprite : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Color pixel;

        /// <summary>
        /// Width and height are ignored, SetPixel keeps only the last colour whatever x and y are,
        /// and Apply does nothing. A Unity texture stores every pixel.
        /// </summary>
        public Texture2D(int width, int height) { }

        public void SetPixel(int x, int y, Color color) => pixel = color;
        public void Apply() { }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = new(1f, 1f, 1f);
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> _names = new();

        public float speed = 1f;
        public readonly Dictionary<string, object> parameters = new();

        /// <summary>
        /// Hashes with string.GetHashCode, which .NET randomises per process, so ids change between
        /// runs, unlike Unity's fixed hash. Each name is kept so that parameters print by name.
        /// </summary>
        public static int StringToHash(string name)
        {
            _names[name.GetHashCode()] = name;
            return name.GetHashCode();
        }

        public void SetBool(int id, bool value) => parameters[_names[id]] = value;

        /// <summary>Counts the triggers set, since no state machine here consumes them.</summary>
        public void SetTrigger(int id) => parameters[_names[id]] = (parameters.GetValueOrDefault(_names[id]) as int? ?? 0) + 1;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioClip lastPlayed;
        public int playCount;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true from here on; in Unity it turns false when the clip ends or is
            // stopped.
            isPlaying = true;
            Played(clip);
        }

        public void PlayOneShot(AudioClip clip) => Played(clip);

        private void Played(AudioClip clip)
        {
            lastPlayed = clip;
            playCount++;
        }
    }

    public class ParticleSystem : Component
    {
        public int playCount;

        /// <summary>
        /// Only counts calls; nothing is emitted, unlike a Unity particle system.
        /// </summary>
        public void Play() => playCount++;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal Vector2 centre => (Vector2)transform.position + offset;

        internal abstract Vector2 ClosestPoint(Vector2 point);
        internal abstract bool Overlaps(Vector2 min, Vector2 max);
        internal abstract bool Overlaps(Collider2D other);
        internal bool Contains(Vector2 point) => Vector2.Distance(ClosestPoint(point), point) < 1e-4f;

        internal static Vector2 Clamp(Vector2 point, Vector2 min, Vector2 max) =>
            new(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));

        internal static bool Overlap(Vector2 min, Vector2 max, Vector2 otherMin, Vector2 otherMax) =>
            min.x < otherMax.x && otherMin.x < max.x && min.y < otherMax.y && otherMin.y < max.y;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1f, 1f);

        private Vector2 min => centre - size / 2f;
        private Vector2 max => centre + size / 2f;

        internal override Vector2 ClosestPoint(Vector2 point) => Clamp(point, min, max);
        internal override bool Overlaps(Vector2 min, Vector2 max) => Overlap(this.min, this.max, min, max);
        internal override bool Overlaps(Collider2D other) => other.Overlaps(min, max);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 ClosestPoint(Vector2 point)
        {
            var delta = point - centre;
            return delta.magnitude <= radius ? point : centre + delta.normalized * radius;
        }

        internal override bool Overlaps(Vector2 min, Vector2 max) => Vector2.Distance(Clamp(centre, min, max), centre) < radius;
        internal override bool Overlaps(Collider2D other) => Vector2.Distance(other.ClosestPoint(centre), centre) < radius;
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        [NonSerialized] private Vector3? _last;

        /// <summary>Puts each body that its move left inside a static collider back at its last free place.</summary>
        internal static void Step()
        {
            var colliders = Engine.Components<Collider2D>().Where(c => c.GetComponent<Rigidbody2D>() == null).ToList();
            foreach (var body in Engine.Components<Rigidbody2D>().Where(b => !b.isKinematic))
            {
                var own = body.GetComponent<Collider2D>();
                if (!own) continue;
                if (!colliders.Any(own.Overlaps)) body._last = body.transform.position;
                else if (body._last is { } last) body.transform.position = last;
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        private const float Step = 0.05f;

        private static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Engine.Components<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, 1000f, -1);

        /// <summary>Walks the ray in small steps; the first collider on those layers that holds a step's point is hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var steps = direction.sqrMagnitude == 0f ? 0 : (int)(Mathf.Min(distance, 1000f) / Step);
            var colliders = Colliders(layerMask).ToList();
            for (var i = 0; i <= steps; i++)
            {
                var point = origin + direction.normalized * (i * Step);
                var collider = colliders.FirstOrDefault(c => c.Contains(point));
                if (collider) return new RaycastHit2D { collider = collider, point = point };
            }
            return default;
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            var min = new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y));
            var max = new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
            return Colliders(-1).Where(c => c.Overlaps(min, max)).ToArray();
        }

        /// <summary>
        /// Ignores direction: it returns the colliders within radius of the origin, where Unity
        /// sweeps the circle along the direction.
        /// </summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction) =>
            Colliders(-1).Select(c => new RaycastHit2D { collider = c, point = c.ClosestPoint(origin) })
                .Where(h => Vector2.Distance(h.point, origin) <= radius).ToArray();
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    /// <summary>A tilemap whose cells are one unit wide, the cell (0, 0) at the world origin; cells are flat (z 0).</summary>
    public class Tilemap : Component
    {
        public readonly SortedDictionary<(int, int), TileBase> tiles = new();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile) tiles[(position.x, position.y)] = tile;
            else tiles.Remove((position.x, position.y));
        }

        public TileBase GetTile(Vector3Int position) => tiles.GetValueOrDefault((position.x, position.y));
        public Vector3Int WorldToCell(Vector3 position) => new(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), 0);
        public Vector3 CellToWorld(Vector3Int position) => new(position.x, position.y, 0f);
        public Vector3 GetCellCenterWorld(Vector3Int position) => new(position.x + 0.5f, position.y + 0.5f, 0f);
    }

    public class TilemapCollider2D : Collider2D
    {
        private IEnumerable<Vector2> cells => GetComponent<Tilemap>().tiles.Keys.Select(k => new Vector2(k.Item1, k.Item2));

        internal override Vector2 ClosestPoint(Vector2 point) =>
            cells.Select(c => Clamp(point, c, c + new Vector2(1f, 1f))).OrderBy(p => Vector2.Distance(p, point)).FirstOrDefault(point + new Vector2(1e6f, 0f));

        internal override bool Overlaps(Vector2 min, Vector2 max) => cells.Any(c => Overlap(c, c + new Vector2(1f, 1f), min, max));
        internal override bool Overlaps(Collider2D other) => cells.Any(c => other.Overlaps(c, c + new Vector2(1f, 1f)));
    }
}

namespace UnityEngine.AI
{
    public class NavMeshData : Object { }

    /// <summary>Walks straight to its destination at its speed: there is no mesh to path over here.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        [NonSerialized] private Vector2? _destination;

        public Vector3 velocity { get; private set; }
        public Vector3 desiredVelocity => velocity;

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            return true;
        }

        internal static void Step()
        {
            if (Time.deltaTime <= 0f) return;
            foreach (var agent in Engine.Components<NavMeshAgent>())
            {
                var from = (Vector2)agent.transform.position;
                var to = agent.isStopped || agent._destination == null ? from
                    : Vector2.MoveTowards(from, agent._destination.Value, agent.speed * Time.deltaTime);
                agent.velocity = (to - from) / Time.deltaTime;
                agent.transform.position = new Vector3(to.x, to.y, agent.transform.position.z);
            }
        }
    }
}
