// Plain stand-in for the Unity engine: its objects, components and frame loop, just enough for the
// game's scripts to run. It is not Unity, and nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the player loop: frames of 1/50 s, scene loads, the objects in play.</summary>
    public static class Engine
    {
        public static bool quit;
        internal static long frame, levelFrame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> awakes;
        static readonly List<(MonoBehaviour owner, IEnumerator routine, Func<bool> ready)> routines = new List<(MonoBehaviour, IEnumerator, Func<bool>)>();
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The active objects of the scene.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => o.activeInHierarchy && !o.destroyed).ToList();

        /// <summary>A GameObject kept out of the scene: it never updates, collides or is found.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            objects.Remove(prefab);
            prefab.prefab = true;
            return prefab;
        }

        public static void Run(float seconds)
        {
            for (long n = (long)Math.Round(seconds * 50); n > 0 && !quit; n--)
                Frame();
        }

        /// <summary>One frame; input events (a tap's handler) run before the Updates, as Unity's event system does.</summary>
        public static void Frame(Action events = null)
        {
            frame++;
            Each(StartOnce);
            // Every active script gets exactly one FixedUpdate a frame, and Time.deltaTime is
            // always 0.02; in Unity the frame length varies and FixedUpdate may run zero or
            // several times a frame.
            Each(b => Send(b, "FixedUpdate"));
            Collide();
            Each(StartOnce);
            events?.Invoke();
            Each(b => Send(b, "Update"));
            // Routines of an inactive object keep running until it is destroyed; Unity stops them
            // when the object is deactivated.
            foreach (var r in routines.ToList())
                if (!r.owner.gameObject.destroyed && r.ready())
                    Advance(r.routine);
            routines.RemoveAll(r => r.owner.gameObject.destroyed);
            objects.RemoveAll(o => o.destroyed);
            Input.EndFrame();
            SceneManagement.SceneManager.Apply();
        }

        /// <summary>Unloads the scene, builds scene n with the builder the host registered, then Awake and Start.</summary>
        public static void Load(int n)
        {
            foreach (GameObject o in objects)
                o.destroyed = true;
            objects.Clear();
            routines.Clear();
            touching.Clear();
            levelFrame = frame;
            Console.WriteLine("scene " + n);
            awakes = new List<MonoBehaviour>();
            SceneManagement.SceneManager.builders[n]();
            List<MonoBehaviour> built = awakes;
            awakes = null;
            // Scripts on inactive objects get Awake here too; Unity wakes them only when they
            // first become active.
            built.ForEach(b => Send(b, "Awake"));
            Each(StartOnce);
        }

        static void Each(Action<MonoBehaviour> call)
        {
            foreach (MonoBehaviour b in objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
                if (b.gameObject.activeInHierarchy && !b.gameObject.destroyed)
                    call(b);
        }

        static void StartOnce(MonoBehaviour b)
        {
            if (!b.started)
            {
                b.started = true;
                Send(b, "Start");
            }
        }

        /// <summary>Calls a magic method, public or not, logging what it throws as Unity does; one
        /// that returns a coroutine runs as one.</summary>
        internal static void Send(MonoBehaviour b, string name, params object[] args)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
                methods[(type, name)] = method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                if (method?.Invoke(b, method.GetParameters().Length == 0 ? null : args) is IEnumerator routine)
                    StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            routines.Add((owner, routine, null));
            Advance(routine);
        }

        static void Advance(IEnumerator routine)
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message);
                more = false;
            }
            int index = routines.FindIndex(r => r.routine == routine);
            if (index < 0)
                return;
            if (!more)
            {
                routines.RemoveAt(index);
                return;
            }
            long yielded = frame;
            Func<bool> ready = () => frame > yielded;
            // Other yields, a nested IEnumerator included, wait one frame; Unity runs a yielded
            // coroutine to its end first.
            if (routine.Current is WaitForSeconds wait)
            {
                float until = Time.time + wait.seconds;
                ready = () => Time.time >= until - 0.0001f;
            }
            routines[index] = (routines[index].owner, routine, ready);
        }

        /// <summary>
        /// Any two overlapping boxes send OnCollisionEnter, with no Rigidbody needed and no Stay,
        /// Exit or trigger messages; Unity needs a Rigidbody on one of the pair.
        /// </summary>
        static void Collide()
        {
            List<BoxCollider> boxes = Objects.SelectMany(o => o.components.OfType<BoxCollider>()).ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            var hits = new List<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if (boxes[i].Overlaps(boxes[j]))
                    {
                        now.Add((boxes[i], boxes[j]));
                        if (!touching.Contains((boxes[i], boxes[j])))
                            hits.Add((boxes[i], boxes[j]));
                    }
            touching = now;
            foreach (var (a, b) in hits)
            {
                Hit(a, b);
                Hit(b, a);
            }
        }

        static void Hit(BoxCollider self, BoxCollider other)
        {
            foreach (MonoBehaviour m in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                Send(m, "OnCollisionEnter", new Collision { collider = other });
        }
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.position, original.transform.rotation);
        }

        /// <summary>Clones into the scene as NAME(Clone), copying each component's public fields
        /// and giving each list its own copy, as Unity's serializer does.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag, active = original.active };
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            var added = new List<Component>();
            // Copies only public fields and no child objects; Unity also copies [SerializeField]
            // private fields and the whole hierarchy.
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    object value = f.GetValue(c);
                    f.SetValue(copy, value is IList && value.GetType().IsGenericType ? Activator.CreateInstance(value.GetType(), value) : value);
                }
                added.Add(clone.Add(copy, false));
            }
            // Sent even to an inactive clone; Unity waits until the clone is active.
            foreach (MonoBehaviour b in added.OfType<MonoBehaviour>())
                Engine.Send(b, "Awake");
            return clone;
        }

        /// <summary>Removes the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // A component passed here is not removed, unlike in Unity.
            if (obj is GameObject o)
                o.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, destroyed, prefab;

        /// <summary>Joins the current scene.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T(), true);
        }

        internal Component Add(Component c, bool awake)
        {
            c.gameObject = this;
            components.Add(c);
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(c) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            if (awake && !prefab && c is MonoBehaviour b)
            {
                if (Engine.awakes != null)
                    Engine.awakes.Add(b);
                else
                    Engine.Send(b, "Awake");
            }
            return c;
        }

        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(o => o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// Only links activeness: children keep world positions and don't follow the parent as they
        /// do in Unity.
        /// </summary>
        public Transform parent;
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>Moves along the local axes.</summary>
        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs to the first yield at once; ends with its object.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Collider : Component
    {
    }

    /// <summary>A box of size around its object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Overlaps(BoxCollider other)
        {
            // Ignores rotation, while Unity's box turns with its transform.
            Vector3 d = transform.position - other.transform.position;
            Vector3 s = size + other.size;
            return Math.Abs(d.x) * 2 < s.x && Math.Abs(d.y) * 2 < s.y && Math.Abs(d.z) * 2 < s.z;
        }
    }

    public class Collision
    {
        public Collider collider;
    }

    /// <summary>Orthographic: 100 screen pixels a world unit, screen (0,0) at the camera.</summary>
    public class Camera : Component
    {
        /// <summary>
        /// The first active camera, tagged or not; Unity's Camera.main wants the MainCamera tag.
        /// </summary>
        public static Camera main => Engine.Objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(transform.position + transform.rotation * new Vector3(pos.x / 100, pos.y / 100, 0), transform.forward);
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time => (float)(Engine.frame / 50.0);
        public static float timeSinceLevelLoad => (float)((Engine.frame - Engine.levelFrame) / 50.0);
    }
}
