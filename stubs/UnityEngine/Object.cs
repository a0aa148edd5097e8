// Stand-in for Unity's engine: objects, components and behaviours, with only the members the game calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        public string name;

        // A destroyed object compares equal to null, as in Unity
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        internal Object Clone()
        {
            Object copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }

        /// <summary>
        /// Unity clones any Object, a component included; this stub takes only GameObjects.
        /// </summary>
        public static Object Instantiate(Object original) => Host.Copy((GameObject)original);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Host.Copy((GameObject)original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Unity also destroys a lone component given here; this stub takes only GameObjects.
            if (obj != null)
                Host.doomed.Add((GameObject)obj);
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal bool prefab;
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => transform.parent == null ? !prefab : transform.parent.gameObject.inScene;
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Unity holds Awake until an inactive object is activated; this stub sends it to any
            // in-scene object, active or not.
            if (inScene)
                Host.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found)
                    return found;
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found)
                    return found;
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag) => Host.Live().FirstOrDefault(o => o.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Live().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs to the first yield now, then one step a frame until it ends or its object goes
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                Host.routines.Add(new Host.Routine { owner = this, steps = routine });
        }

        // Calls the named method, private ones too, and runs what it returns when that is a coroutine
        public void StartCoroutine(string methodName)
        {
            if (Host.Send(this, methodName) is IEnumerator routine)
                StartCoroutine(routine);
        }
    }
}
