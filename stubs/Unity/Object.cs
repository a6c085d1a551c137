// Stand-in for UnityEngine's object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour):
// Unity's null rules, prefabs, Instantiate, Destroy and DontDestroyOnLoad. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>Clones a prefab or scene object with its children and components; fields that point into the
        /// original point into the clone, as Unity's serialization does.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var map = new Dictionary<Object, Object>();
            PlayerLoop.building++;
            GameObject clone = Clone(original, parent, map);
            clone.name += "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            object value = field.GetValue(pair.Key);
                            // This stub copies values other than mapped objects by reference, so a
                            // list field is shared by original and clone. Unity's cloning gives
                            // the clone its own copy of serialized lists and arrays.
                            field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                        }
                    }
                }
            }
            clone.transform.position = position;
            PlayerLoop.building--;
            PlayerLoop.AwakePending();
            return clone;
        }

        private static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name) { tag = original.tag };
            clone.active = original.active;
            clone.transform.SetParent(parent);
            clone.transform.localPosition = original.transform.localPosition;
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (Component component in original.components.Skip(1))
            {
                map[component] = clone.AddComponent(component.GetType());
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        /// <summary>Destroys a game object with its children, at once rather than at the frame's end.</summary>
        public static void Destroy(Object obj)
        {
            // This stub leaves anything other than a game object, such as a component, as it is.
            // Unity's Destroy removes a component from its object.
            if (!(obj is GameObject gameObject) || !gameObject)
            {
                return;
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Destroy(child.gameObject);
            }
            foreach (Component c in gameObject.components.Where(c => c.awoken))
            {
                PlayerLoop.Call(c, "OnDestroy");
            }
            gameObject.transform.SetParent(null);
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            GameObject.all.Remove(gameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target is Component component ? component.gameObject : (GameObject)target;
            // This stub keeps the root of whatever object is passed. Unity's DontDestroyOnLoad
            // works only on root objects or their components.
            gameObject.transform.Root.gameObject.keepOnLoad = true;
        }

        public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive = FindObjectsInactive.Exclude) where T : Object
        {
            return GameObject.Live(findObjectsInactive == FindObjectsInactive.Include).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return GameObject.Live(false).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive = FindObjectsInactive.Exclude) where T : Object
        {
            return FindAnyObjectByType<T>(findObjectsInactive);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keepOnLoad;
        internal bool prefab;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            all.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsLive => !destroyed && !transform.Root.gameObject.prefab;

        internal static IEnumerable<GameObject> Live(bool includeInactive)
        {
            return all.Where(g => g.IsLive && (includeInactive || g.activeInHierarchy)).ToList();
        }

        /// <summary>
        /// This stub compares only the object's own name. Unity's Find also accepts a path of names
        /// separated by slashes.
        /// </summary>
        public static GameObject Find(string name) => Live(false).FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Live(false).Where(g => g.tag == tag).ToArray();

        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                PlayerLoop.AwakePending();
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            PlayerLoop.AwakePending();
            return component;
        }

        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return new T[0];
            }
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        /// <summary>Calls the named method on every component of this object that has one.</summary>
        public void SendMessage(string methodName) => components.ForEach(c => PlayerLoop.Call(c, methodName));
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public new string name => gameObject.name;
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    /// <summary>Position only: no rotation or scale.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        internal Transform Root => parent == null ? this : parent.Root;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
        }
    }

    public class Behaviour : Component
    {
        internal bool started;
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            coroutine.done = true;
            coroutines.Remove(coroutine);
        }

        public void StopAllCoroutines() => coroutines.ToList().ForEach(StopCoroutine);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly IEnumerator routine;
        private float resumeTime;
        internal bool done;

        internal Coroutine(IEnumerator routine) => this.routine = routine;

        /// <summary>Runs the routine to its next yield once what it waits for has passed.</summary>
        internal void Step()
        {
            if (done || Time.time < resumeTime || (routine.Current is Coroutine inner && !inner.done))
            {
                return;
            }
            done = !routine.MoveNext();
            if (routine.Current is WaitForSeconds wait)
            {
                resumeTime = Time.time + wait.seconds;
            }
        }
    }
}
