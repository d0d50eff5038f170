// Stand-in for the Unity engine (UnityEngine), not the real thing: objects, game objects, components,
// behaviours and a translation-only transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // A copy of the whole hierarchy and of its components, named as the engine names it; fields that point inside the hierarchy point at the copies
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copies = new List<Component>();
            GameObject copy = CopyTree(original.transform, null, map, copies).gameObject;
            copy.name = original.name + "(Clone)";
            foreach (Component c in copies)
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.FieldType.IsValueType ? null : f.GetValue(c);
                        object m = Remap(v, map);
                        if (m != v)
                        {
                            f.SetValue(c, m);
                        }
                    }
                }
                c.Cloned();
            }
            return copy;
        }

        // The active behaviours of that type (the world keeps its behaviours, not every object)
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only entries of EngineLoop.behaviours that are of type T and whose game object is
            // active in the hierarchy are returned, so a type that is never in that list gives an
            // empty array.
            return EngineLoop.behaviours.FindAll(b => b is T && b.gameObject.activeInHierarchy).ConvertAll(b => (T)(Object)b).ToArray();
        }

        static Transform CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map, List<Component> copies)
        {
            GameObject go = new GameObject(src.gameObject.name);
            go.activeSelf = src.gameObject.activeSelf;
            Transform t = go.transform;
            t.parentLink = parent;
            if (parent != null)
            {
                parent.children.Add(t);
            }
            t.localPosition = src.localPosition;
            t.localRotation = src.localRotation;
            t.localScale = src.localScale;
            map[src.gameObject] = go;
            map[src] = t;
            foreach (Component c in src.gameObject.components)
            {
                if (c != src)
                {
                    // MemberwiseClone copies every field, private unserialized ones included,
                    // whereas Unity's Instantiate copies only serialized fields and leaves the
                    // rest at their initial values.
                    Component k = (Component)c.MemberwiseClone();
                    map[c] = k;
                    copies.Add(k);
                    go.Attach(k);
                }
            }
            foreach (Transform child in src.children)
            {
                CopyTree(child, t, map, copies);
            }
            return t;
        }

        // A game object or component of the copied hierarchy -> its copy; a List<T> or T[] of them -> a new mapped one
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object, m;
            if (v == null || o != null)
            {
                return o != null && map.TryGetValue(o, out m) ? m : v;
            }
            Type t = v.GetType();
            Type e = t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (e == null || !(typeof(GameObject).IsAssignableFrom(e) || typeof(Component).IsAssignableFrom(e)))
            {
                return v;
            }
            IList src = (IList)v;
            IList dst = t.IsArray ? Array.CreateInstance(e, src.Count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < src.Count; i++)
            {
                if (t.IsArray)
                {
                    dst[i] = Remap(src[i], map);
                }
                else
                {
                    dst.Add(Remap(src[i], map));
                }
            }
            return dst;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        // Created active, with a Transform, at the root of the world
        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // Deactivating stops the coroutines of every behaviour in the hierarchy
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was && !activeInHierarchy)
            {
                EngineLoop.StopRoutinesUnder(transform);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            EngineLoop.Register(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// This and GetComponentsInChildren both include inactive game objects, unlike Unity's
        /// overloads without includeInactive, which skip them.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        // This object's first, then its children's depth-first, inactive ones included
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            foreach (Component c in t.gameObject.components)
            {
                if (c is T x)
                {
                    found.Add(x);
                }
            }
            foreach (Transform child in t.children)
            {
                Collect(child, found);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        // Called on a copy made by Instantiate, to give it its own copies of mutable internal state
        internal virtual void Cloned() { }
    }

    /// <summary>
    /// Empty here, whereas Unity's Behaviour has enabled and isActiveAndEnabled, which this stub
    /// lacks.
    /// </summary>
    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the routine at once up to its first yield; the frame loop resumes it
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartRoutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.Log("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        public void StopAllCoroutines() { EngineLoop.StopRoutines(b => b == this); }
    }

    // Translation-only hierarchy: world position = parent's world position + localPosition; one stored rotation
    public class Transform : Component
    {
        internal Transform parentLink;
        internal readonly List<Transform> children = new List<Transform>();
        Quaternion rot = Quaternion.identity;

        internal Transform() { localScale = Vector3.one; }

        public Transform parent { get { return parentLink; } set { SetParent(value); } }

        // Keeps the world position; null makes it a root
        public void SetParent(Transform p)
        {
            if (p == parentLink)
            {
                return;
            }
            if (p != null && p.IsUnder(this))
            {
                Debug.Log("Cannot set the parent of '" + name + "': the new parent is a child of it");
                return;
            }
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentLink != null)
            {
                parentLink.children.Remove(this);
            }
            parentLink = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            position = world;
            if (wasActive && !gameObject.activeInHierarchy)
            {
                EngineLoop.StopRoutinesUnder(this);
            }
        }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; }

        public Vector3 position
        {
            // The parents' rotation and scale never enter the world position, and localScale
            // affects nothing, unlike Unity; for example, a child at localPosition (1,0,0) under a
            // parent at (5,0,0) that is turned 90 degrees is at (6,0,0) here.
            get { return parentLink == null ? localPosition : parentLink.position + localPosition; }
            set { localPosition = parentLink == null ? value : value - parentLink.position; }
        }

        /// <summary>
        /// rotation and localRotation share one field, so under a rotated parent the world rotation
        /// equals the local one, unlike Unity.
        /// </summary>
        public Quaternion rotation { get { return rot; } set { rot = value; } }
        public Quaternion localRotation { get { return rot; } set { rot = value; } }

        public Vector3 forward
        {
            get { return rot * Vector3.forward; }
            set { rot = Quaternion.LookRotation(value); }
        }

        public void LookAt(Transform target) { rot = Quaternion.LookRotation(target.position - position); }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        // Among the direct children only
        public Transform Find(string n)
        {
            // Matches whole names only: a path such as a/b, which Unity's Find walks down the
            // hierarchy, finds nothing here.
            foreach (Transform c in children)
            {
                if (c.name == n)
                {
                    return c;
                }
            }
            return null;
        }

        internal bool IsUnder(Transform root)
        {
            for (Transform t = this; t != null; t = t.parentLink)
            {
                if (t == root)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
