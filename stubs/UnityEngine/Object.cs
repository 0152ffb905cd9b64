// Stand-in for the Unity engine (UnityEngine.dll), part 1: objects, game objects, components and the
// transform hierarchy, with Unity's `==` and `bool` on destroyed objects. The life cycle behind them is
// in Engine.cs. Only the members the game's scripts and the outside stand-ins call, plus what the
// player (example/) needs to build scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        string objectName = "";
        internal bool destroyed;
        internal bool destroyRequested;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b) {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) { return aNull && bNull; }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// The rotation argument is not passed on, whereas Unity applies it to the clone.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position);
        public static void Destroy(Object obj) => Engine.Destroy(obj, false);
        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, true);
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool persistent;
        internal bool prefab;
        public string tag = "Untagged";

        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components) {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.Register(this);
            foreach (Type type in components) {
                if (!typeof(Transform).IsAssignableFrom(type)) { AddComponent(type); }
            }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => Engine.SetActive(this, value);
        public Renderer renderer => GetComponent<Renderer>();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> found) {
            if (!go.activeInHierarchy) { return; }
            found.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in go.transform.children.ToList()) { Collect(child.gameObject, found); }
        }
        public T GetComponentInParent<T>() {
            for (Transform t = transform; !(t is null); t = t.parent) {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) { return c; }
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null) {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
                if (!b.destroyed) { Engine.Send(b, methodName, value); }
            }
        }

        public static GameObject Find(string name) => Engine.Find(name);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.renderer;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

        /// <summary>The copy Instantiate puts on a clone; engine state starts afresh.</summary>
        internal virtual Component CloneFor(GameObject go) {
            Component c = (Component)MemberwiseClone();
            c.gameObject = go;
            return c;
        }
    }

    public class Behaviour : Component {
        bool isEnabled = true;
        public bool enabled { get => isEnabled; set { if (isEnabled != value) { isEnabled = value; Engine.EnabledChanged(this); } } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Engine.StartCoroutine(this, (IEnumerator)Engine.Send(this, methodName, null), methodName);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);

        internal override Component CloneFor(GameObject go) {
            MonoBehaviour b = (MonoBehaviour)base.CloneFor(go);
            b.awoken = b.started = b.live = false;
            return b;
        }
    }

    public class Transform : Component, IEnumerable {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Each transform keeps its own position, unaffected by any parent, so moving or
        /// reparenting a parent leaves its children where they are; in Unity, position is the world
        /// position derived from the parent chain.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public void SetParent(Transform newParent) {
            if (parentTransform is null) { Engine.roots.Remove(gameObject); } else { parentTransform.children.Remove(this); }
            parentTransform = newParent;
            if (newParent is null) { Engine.roots.Add(gameObject); } else { newParent.children.Add(this); }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path) {
            Transform t = this;
            foreach (string part in path.Split('/')) {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t is null) { return null; }
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal override Component CloneFor(GameObject go) => go.transform;
    }

    public class RectTransform : Transform {
        public Vector2 anchorMax { get; set; } = new Vector2(1, 1);
        public Vector2 offsetMax { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public void GetWorldCorners(Vector3[] fourCornersArray) {
            // All four corners get the transform's position, so the rectangle has no extent,
            // whereas Unity fills in the four corners of the laid-out rectangle; the anchor and
            // offset values above are stored but feed no layout.
            for (int i = 0; i < 4; i++) { fourCornersArray[i] = position; }
        }
    }
}
