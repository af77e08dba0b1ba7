// Stand-in for the Unity engine (not rebuilt): objects, game objects, components and the hierarchy.
// Life cycle, frames and scenes are run by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int instanceId = System.Threading.Interlocked.Increment(ref lastId);
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
        /// <summary>
        /// Does nothing in this stub; in Unity the object is kept alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public enum SendMessageOptions { RequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        /// <summary>True for prefab templates built by Resources.Load: no life cycle runs on them.</summary>
        internal bool isTemplate;
        Transform cachedTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            cachedTransform = new Transform();
            cachedTransform.Attach(this);
            components.Add(cachedTransform);
            if (register) Engine.AddRoot(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return cachedTransform; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when given a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue) return false;
                var parent = cachedTransform.parent;
                return parent == null ? !isTemplate : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Engine.AddComponent(this, type, true); }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeSelfValue) return;
            result.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = cachedTransform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
                received |= Engine.Invoke(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (var root in Engine.Roots.ToArray())
            {
                if (!root.activeInHierarchy) continue;
                var found = path.Length > 1 ? root.transform.FindPath(path) : FindByName(root, name);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindByName(GameObject go, string name)
        {
            if (!go.activeInHierarchy) return null;
            if (go.name == name) return go;
            foreach (var child in go.transform.children)
            {
                var found = FindByName(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && owner != null && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        internal void Attach(GameObject go) { owner = go; }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept, so the world position shifts
        /// with the new parent. Unity, when the flag is true (as the one-argument overload and the
        /// parent setter pass it), rewrites the local values to keep the world position.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parentValue == newParent) return;
            bool was = owner.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            else Engine.RemoveRoot(owner);
            parentValue = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.AddRoot(owner);
            Engine.ActiveChanged(owner, was);
        }

        public void SetSiblingIndex(int index)
        {
            // Root objects keep their order in this stub; Unity reorders them among the scene's
            // roots.
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Math.Min(index, parentValue.children.Count), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string name) { return FindPath(name.Split('/'))?.transform; }
        public Transform FindChild(string name) { return Find(name); }

        internal GameObject FindPath(string[] path)
        {
            var t = this;
            foreach (var part in path)
            {
                t = t.children.FirstOrDefault(c => c.owner.name == part);
                if (t == null) return null;
            }
            return t.owner;
        }

        /// <summary>
        /// Rotation plays no part in this, InverseTransformPoint or TransformPoint, since
        /// localRotation is never read; Unity applies each parent's rotation too.
        /// </summary>
        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + Vector3.Scale(parentValue.lossyScale, localPosition); }
            set { localPosition = parentValue == null ? value : Vector3.Unscale(value - parentValue.position, parentValue.lossyScale); }
        }

        public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }

        public Vector3 InverseTransformPoint(Vector3 worldPoint) { return Vector3.Unscale(worldPoint - position, lossyScale); }
        public Vector3 TransformPoint(Vector3 localPoint) { return position + Vector3.Scale(lossyScale, localPoint); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
