// Stand-in for Unity's engine: time, screen, input, and the host's loop that runs the scene a frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Unity's deltaTime is the measured length of the last frame; this stub always gives 1/60
        /// s times timeScale, so wait 60 is one game second at scale 1.
        /// </summary>
        public static float deltaTime => Host.frameTime * timeScale;
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reads these from the window and makes them read-only; here they are fixed,
        /// writable fields.
        /// </summary>
        public static int width = 1024, height = 768;
    }

    public static class Input
    {
        /// <summary>
        /// Writable here; in Unity mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition;
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();

        /// <summary>
        /// Unity throws an ArgumentException for an axis name not set up in its input settings;
        /// this stub returns 0 for any name not held.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // The host's: keep an axis at a value, and press a key for the next frame
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void Press(KeyCode key) => pressed.Add(key);
    }

    // What Unity's player does: holds the scene, runs its frames and sends the scripts their messages
    public static class Host
    {
        public const float frameTime = 1 / 60f;
        public static int frameCount;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
        }

        // An empty scene, time and input as at the start
        public static void Reset()
        {
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            contacts.Clear();
            Physics2D.ignored = new bool[32, 32];
            Time.timeScale = 1;
            frameCount = 0;
            Input.axes.Clear();
            Input.down.Clear();
            Input.pressed.Clear();
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            AudioListener.volume = 1;
        }

        // Keeps an object out of the scene for Instantiate to copy
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        public static void Frame()
        {
            Input.down = Input.pressed;
            Input.pressed = new HashSet<KeyCode>();
            Routine[] due = routines.ToArray(); // those started in this frame wait for the next
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            PhysicsStep();
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.enabled && b.gameObject.activeInHierarchy)
                    Send(b, "Update");
            foreach (Routine r in due)
                if (!r.owner.gameObject.activeInHierarchy || !r.steps.MoveNext())
                    routines.Remove(r);
            foreach (GameObject go in doomed)
                Kill(go);
            doomed.Clear();
            objects.RemoveAll(o => o.destroyed);
            routines.RemoveAll(r => r.owner.destroyed);
            frameCount++;
        }

        static List<MonoBehaviour> Behaviours() => Live().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        internal static IEnumerable<GameObject> Live() => objects.Where(o => o.inScene && o.activeInHierarchy);

        internal static List<Collider2D> Colliders() => Live().SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static void Kill(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Transform child in go.transform.children.ToArray())
                Kill(child.gameObject);
            go.transform.parentTransform?.children.Remove(go.transform);
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
        }

        // Moves the bodies, then sends the trigger and collision messages of the pairs that overlap
        static void PhysicsStep()
        {
            foreach (Rigidbody2D body in Live().Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null).ToList())
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            var colliders = Colliders().Select(c => (collider: c, center: c.center, reach: c.reach)).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var (a, center, reach) in colliders.Where(c => c.collider.GetComponent<Rigidbody2D>() != null).ToList())
                foreach (var other in colliders)
                {
                    Collider2D b = other.collider;
                    var pair = a.id < b.id ? (a, b) : (b, a);
                    if (Vector2.Distance(center, other.center) >= reach + other.reach || a.gameObject == b.gameObject
                        || Physics2D.ignored[a.gameObject.layer, b.gameObject.layer] || now.Contains(pair) || !Physics2D.Overlap(a, b))
                        continue;
                    now.Add(pair);
                    string when = contacts.Contains(pair) ? "Stay2D" : "Enter2D";
                    if (a.isTrigger || b.isTrigger)
                    {
                        Message(a, "OnTrigger" + when, b);
                        Message(b, "OnTrigger" + when, a);
                    }
                    else
                    {
                        Message(a, "OnCollision" + when, new Collision2D { gameObject = b.gameObject });
                        Message(b, "OnCollision" + when, new Collision2D { gameObject = a.gameObject });
                    }
                }
            // Only triggers get an exit message here; Unity also sends OnCollisionExit2D when
            // solid colliders part.
            foreach (var (a, b) in contacts.Where(pair => !now.Contains(pair)))
                if (a.isTrigger || b.isTrigger)
                {
                    Message(a, "OnTriggerExit2D", b);
                    Message(b, "OnTriggerExit2D", a);
                }
            contacts = now;
        }

        static void Message(Collider2D to, string message, object about)
        {
            if (!to.gameObject.destroyed)
                foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                    Send(b, message, about);
        }

        // Calls a method by name, private ones too; null when the object has none
        internal static object Send(object target, string name, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
                methods[(type, name)] = method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // Instantiate: a live copy of the object with its children, references into the copy pointing at the copy
        internal static GameObject Copy(GameObject original)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, copies);
            foreach (Component c in copies.Values.OfType<Component>())
                foreach (FieldInfo f in Fields(c.GetType()))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && copies.TryGetValue(o, out Object mapped))
                        f.SetValue(c, mapped);
                    else if (value is Object[] array && array.Any(e => e != null && copies.ContainsKey(e)))
                    {
                        Array remapped = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                            if (array[i] != null && copies.TryGetValue(array[i], out mapped))
                                remapped.SetValue(mapped, i);
                        f.SetValue(c, remapped);
                    }
                }
            foreach (MonoBehaviour b in copies.Values.OfType<MonoBehaviour>().ToList())
                Send(b, "Awake");
            return copy;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject go = (GameObject)original.Clone();
            copies[original] = go;
            go.prefab = false;
            go.components = new List<Component>();
            objects.Add(go);
            foreach (Component c in original.components)
            {
                Component copy = (Component)c.Clone();
                copies[c] = copy;
                copy.gameObject = go;
                go.components.Add(copy);
                if (copy is MonoBehaviour b)
                    b.started = false;
            }
            go.transform = (Transform)copies[original.transform];
            go.transform.parentTransform = null;
            go.transform.children = new List<Transform>();
            foreach (Transform child in original.transform.children)
            {
                Transform copy = Clone(child.gameObject, copies).transform;
                copy.parentTransform = go.transform;
                go.transform.children.Add(copy);
            }
            return go;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (!fields.TryGetValue(type, out FieldInfo[] found))
            {
                var all = new List<FieldInfo>();
                for (Type t = type; t != typeof(Component); t = t.BaseType)
                    all.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Object).IsAssignableFrom(f.FieldType) || typeof(Object[]).IsAssignableFrom(f.FieldType)));
                fields[type] = found = all.ToArray();
            }
            return found;
        }
    }
}
