// Stand-in for the Unity engine (UnityEngine): objects and their lifecycle, the frame loop, time, input,
// scenes and assets. Only what the game and its example host call; nothing is drawn, played or read from a device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's object model and player loop so the game can run headless. The host
    /// calls Engine.Frame once per frame, and each frame runs these steps in order: Start for newly
    /// live behaviours, Update, due coroutines, the navigation, tween and physics steps, LateUpdate
    /// and OnGUI. Queued destroys and a requested scene load are handled last. Objects made while a
    /// scene builds, or during a frame, are put in the scene and their behaviours are awoken.
    /// Input, Screen, Resources and GUI only keep values that the host sets or reads back.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string _name;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object obj) => Alive(obj);
        private static bool Alive(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>
        /// Casts to GameObject, so passing a component throws here, unlike Unity, which removes
        /// just that component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.destroyQueue.Add((GameObject)obj);
        }

        /// <summary>
        /// Also casts to GameObject, so a component throws here, whereas Unity marks the
        /// component's GameObject to survive scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).keep = true;

        /// <summary>
        /// Only GameObjects can be copied here: a component original becomes null before Clone,
        /// while Unity also clones the GameObject behind a component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copy = Engine.Clone(original as GameObject);
            copy.transform.SetParent(parent, false);
            if (!Engine.building) Engine.AwakenPending();
            return copy as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Engine.Clone(original as GameObject);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (!Engine.building) Engine.AwakenPending();
            return copy as T;
        }

        /// <summary>
        /// Gives just the name, whereas Unity appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new();
        [NonSerialized] internal readonly bool inScene = Engine.building || Engine.inFrame;
        [NonSerialized] internal bool keep;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
            if (inScene) Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (inScene && component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                Engine.pending.Add(behaviour);
                if (!Engine.building) Engine.AwakenPending();
            }
            return component;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var subtree = Engine.Subtree(this).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            var before = subtree.Select(b => b.gameObject.activeInHierarchy).ToList();
            activeSelf = value;
            if (!inScene) return;
            for (var i = 0; i < subtree.Count; i++)
            {
                var behaviour = subtree[i];
                var now = behaviour.gameObject.activeInHierarchy;
                if (now == before[i]) continue;
                if (now && !behaviour.awoken) behaviour.Awaken();
                else if (behaviour.awoken && behaviour.enabled) behaviour.Send(now ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;

        public GameObject gameObject { get => gameObjectField; internal set => gameObjectField = value; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour { awoken: true } behaviour && gameObject.activeInHierarchy)
                    behaviour.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new();
        private static int _count;

        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal readonly int id = _count++;

        [NonSerialized] internal readonly int order;
        internal bool live => !destroyed && awoken && enabled && gameObject.activeInHierarchy;

        public MonoBehaviour() => order = GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => coroutine.done = true;

        public void StopAllCoroutines() => Engine.coroutines.FindAll(c => c.owner == this).ForEach(c => c.done = true);

        internal void Awaken()
        {
            awoken = true;
            Send("Awake");
            if (enabled) Send("OnEnable");
        }

        internal void Send(string message)
        {
            if (!_messages.TryGetValue((GetType(), message), out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                _messages[(GetType(), message)] = method;
            }
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                // As Unity does, an exception in a message is logged and the frame goes on.
                Debug.LogError($"{e.InnerException.GetType().Name}: {e.InnerException.Message} ({GetType().Name}.{message})");
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // World position is the parent's position plus localPosition, ignoring parent rotation
            // and scale, which Unity applies; rotation is likewise a plain field never combined
            // with the parent's.
            get => parentField ? parentField.position + localPosition : localPosition;
            set => localPosition = parentField ? value - parentField.position : value;
        }

        public Transform parent { get => parentField; set => SetParent(value); }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            parentField?.children.Remove(this);
            parentField = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void SetAsLastSibling()
        {
            parentField?.children.Remove(this);
            parentField?.children.Add(this);
        }
    }

    /// <summary>A UI element's transform: its position is the centre of its screen rectangle, in pixels.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        internal bool Contains(Vector2 point) =>
            Mathf.Abs(point.x - position.x) <= sizeDelta.x / 2 && Mathf.Abs(point.y - position.y) <= sizeDelta.y / 2;
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator _routine;
        private int _frame;
        private float _resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routine = routine;
        }

        internal bool ready => _frame < Engine.frameCount && _routine.Current switch
        {
            WaitForSeconds => Engine.time >= _resumeAt,
            WaitUntil wait => wait.predicate(),
            _ => true
        };

        internal void Step()
        {
            done = !_routine.MoveNext();
            _frame = Engine.frameCount;
            if (_routine.Current is WaitForSeconds wait) _resumeAt = Engine.time + wait.seconds;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// The listed types are ignored, so AddComponent adds no required components, unlike Unity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(params Type[] types) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenu : Attribute { public string fileName, menuName; }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public readonly int order;
        public DefaultExecutionOrder(int order) => this.order = order;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode { E, Escape }

    public static class Input
    {
        private static readonly bool[] _held = new bool[3], _down = new bool[3], _up = new bool[3];
        private static readonly HashSet<KeyCode> _keys = new();
        private static float _wheel;

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => _held[button];
        public static bool GetMouseButtonDown(int button) => _down[button];
        public static bool GetMouseButtonUp(int button) => _up[button];
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);
        /// <summary>
        /// Any other axis name gives 0 here, while Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? _wheel : 0f;

        /// <summary>The host's device: a mouse button goes down or up for the next frame.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            _held[button] = down;
            (down ? _down : _up)[button] = true;
        }

        public static void PressKey(KeyCode key) => _keys.Add(key);
        public static void Scroll(float delta) => _wheel = delta;
        internal static void Release() => Array.Clear(_held);

        internal static void EndFrame()
        {
            Array.Clear(_down);
            Array.Clear(_up);
            _keys.Clear();
            _wheel = 0f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1600 by 900, whereas Unity reports the real window size.
        /// </summary>
        public static int width => 1600;
        public static int height => 900;
    }

    public static class Application
    {
        public static string version { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> _folders = new();

        public static T[] LoadAll<T>(string path) => _folders.GetValueOrDefault(path, new()).OfType<T>().ToArray();

        /// <summary>The host puts an asset into a Resources folder, as the editor would import it.</summary>
        public static void Add(string path, Object asset)
        {
            if (!_folders.ContainsKey(path)) _folders[path] = new();
            _folders[path].Add(asset);
        }
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        public static Texture2D current { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
    }

    public static class GUI
    {
        public static readonly List<(Rect rect, Texture texture)> drawn = new();
        public static void DrawTexture(Rect position, Texture image) => drawn.Add((position, image));
    }

    /// <summary>The player loop that Unity runs itself: the host calls <see cref="Frame"/> once a frame.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<MonoBehaviour> pending = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<GameObject> destroyQueue = new();
        internal static bool building, inFrame;
        internal static int frameCount, activeScene = -1;
        internal static int? sceneToLoad;
        internal static float time;

        /// <summary>Every active root object, in the order they were made.</summary>
        public static IEnumerable<GameObject> Roots => objects.Where(o => o.transform.parent == null).ToList();

        /// <summary>Runs one frame of the given length.</summary>
        public static void Frame(float seconds)
        {
            inFrame = true;
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime;
            GUI.drawn.Clear();
            var sorted = behaviours.OrderBy(b => b.order).ThenBy(b => b.id).ToList();
            foreach (var behaviour in sorted.Where(b => b.live && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            Send(sorted, "Update");
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy) coroutine.done = true;
                if (!coroutine.done && coroutine.ready) coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
            AI.NavMeshAgent.Step();
            LitMotion.LMotion.Step();
            Rigidbody2D.Step();
            Send(sorted, "LateUpdate");
            Send(sorted, "OnGUI");
            while (destroyQueue.Count > 0)
            {
                var next = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(next);
            }
            if (sceneToLoad is { } index) Load(index);
            Input.EndFrame();
            inFrame = false;
        }

        /// <summary>A new player: everything made so far is dropped without messages and time runs again.</summary>
        public static void Reset()
        {
            foreach (var component in objects.SelectMany(o => o.components)) component.destroyed = true;
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            behaviours.Clear();
            pending.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            sceneToLoad = null;
            Time.timeScale = 1f;
            Input.Release();
        }

        internal static void Load(int index)
        {
            sceneToLoad = null;
            foreach (var root in Roots.Where(r => !r.keep)) DestroyNow(root);
            activeScene = index;
            building = true;
            SceneManager.builders[index]();
            building = false;
            AwakenPending();
        }

        internal static IEnumerable<T> Components<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(c => c is not Behaviour { enabled: false }).OfType<T>();

        internal static IEnumerable<GameObject> Subtree(GameObject root) =>
            root.transform.children.SelectMany(c => Subtree(c.gameObject)).Prepend(root);

        internal static void AwakenPending()
        {
            var awaken = pending.OrderBy(b => b.order).ThenBy(b => b.id).ToList();
            pending.Clear();
            foreach (var behaviour in awaken.Where(b => !b.awoken && !b.destroyed && b.gameObject.activeInHierarchy))
                behaviour.Awaken();
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var was = building;
            building = true;
            var copy = CopyTree(original, map);
            foreach (var (from, to) in map.Where(p => p.Key is Component))
            {
                for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    var engineType = type.Assembly == typeof(Engine).Assembly;
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsDefined(typeof(NonSerializedAttribute)) || field.IsInitOnly || !engineType && !field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                            continue;
                        var value = field.GetValue(from);
                        if (value is Object[] array)
                        {
                            var mapped = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                            for (var i = 0; i < array.Length; i++) mapped.SetValue(map.GetValueOrDefault(array[i], array[i]), i);
                            value = mapped;
                        }
                        else if (value is Object obj)
                            value = map.GetValueOrDefault(obj, obj);
                        field.SetValue(to, value);
                    }
                }
            }
            building = was;
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name + (map.Count == 0 ? "(Clone)" : ""), original.transform.GetType()) { layer = original.layer, tag = original.tag };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
                map[component] = copy.AddComponent(component.GetType());
            foreach (var child in original.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            copy.SetActive(original.activeSelf);
            return copy;
        }

        private static void Send(List<MonoBehaviour> sorted, string message)
        {
            foreach (var behaviour in sorted)
                if (behaviour.live && behaviour.started) behaviour.Send(message);
        }

        private static void DestroyNow(GameObject gameObject)
        {
            if (gameObject.destroyed) return;
            var children = gameObject.transform.children.ToList();
            var active = gameObject.activeInHierarchy;
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                if (active && behaviour.enabled) behaviour.Send("OnDisable");
                behaviour.Send("OnDestroy");
            }
            children.ForEach(c => DestroyNow(c.gameObject));
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            gameObject.components.ForEach(c => c.destroyed = true);
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            behaviours.RemoveAll(b => b.gameObject == gameObject);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The build's scenes, by build index: each makes its scene's objects.</summary>
        public static readonly List<Action> builders = new();

        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;

        public static Scene GetActiveScene() => new() { buildIndex = Engine.activeScene };
    }
}
