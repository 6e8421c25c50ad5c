// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms,
// with Unity's null semantics for destroyed objects and its Instantiate copy rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        [NonSerialized] internal int instanceId = nextId++;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => _name;
        internal virtual void SetName(string v) { _name = v; }
        public int GetInstanceID() => instanceId;
        /// <summary>
        /// Gives the bare name, unlike Unity, whose Object.ToString adds the type in parentheses,
        /// as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => instanceId;
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => World.Instantiate(original, position, rotation, null, false);
        public static T Instantiate<T>(T original) where T : Object => (T)World.Instantiate(original, Vector3.zero, Quaternion.identity, null, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)World.Instantiate(original, position, rotation, null, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)World.Instantiate(original, position, rotation, parent, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)World.Instantiate(original, Vector3.zero, Quaternion.identity, parent, true);
        public static void Destroy(Object obj) { World.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target) { World.DontDestroyOnLoad(target); }
        public static T FindObjectOfType<T>() where T : Object => World.AllActive().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => World.AllActive().SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The object is only built with new, so it receives no Awake or OnEnable, unlike Unity,
        /// which sends both to a ScriptableObject when it is created.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get { return go.tag; } set { go.tag = value; } }
        internal override string GetName() => go.name;
        internal override void SetName(string v) { go.name = v; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string t) => go.CompareTag(t);
        public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb) World.EnabledChanged(mb);
            }
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfFlag = true;
        [NonSerialized] internal bool isPrefab;
        [NonSerialized] internal SceneData scene;
        public Transform transform { get; private set; }
        /// <summary>
        /// A plain field that takes any string, unlike Unity, which throws when a tag not defined
        /// in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false, components)
        {
            World.Register(this);
        }

        internal GameObject(string name, bool detached, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.go = this;
            this.components.Add(transform);
            foreach (var t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && !isPrefab && activeSelfFlag && (transform.parentT == null || transform.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            World.ActiveChanged(this, was);
        }

        public bool CompareTag(string t) => tag == t;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => SelfAndChildren(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();

        internal IEnumerable<GameObject> SelfAndChildren(bool includeInactive)
        {
            yield return this;
            foreach (var c in transform.children.ToList())
                if (includeInactive || c.go.activeSelfFlag)
                    foreach (var g in c.go.SelfAndChildren(includeInactive)) yield return g;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) World.ComponentAdded(mb);
            return c;
        }

        public void SendMessage(string methodName, object value = null) { World.SendMessage(this, methodName, value); }

        /// <summary>
        /// The whole name must match exactly, so a name containing slashes is not walked as a
        /// hierarchy path, as Unity's GameObject.Find does.
        /// </summary>
        public static GameObject Find(string name) => World.AllActive().FirstOrDefault(g => g.name == name);
        public static GameObject FindWithTag(string tag) => World.AllActive().FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => World.AllActive().Where(g => g.tag == tag).ToArray();
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 pos = position; Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            World.Reparent(this, p);
            if (worldPositionStays) { position = pos; rotation = rot; }
            World.ActiveChanged(go, was);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children are matched, by exact name, unlike Unity's Transform.Find, which
        /// also accepts a slash-separated path to reach deeper descendants.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform { }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type type) { m_Type0 = type; } }

    public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }
}
