// Stand-in for the Unity engine, part 2: the host's own work that Unity does behind the scripts —
// scenes and their loading, Awake/OnEnable/Start/Update/LateUpdate/OnGUI/OnDisable/OnDestroy,
// messages, coroutines, destruction, the frame loop, taps and keys. `Engine` is not a Unity class:
// it is the handle the player (example/) drives it by.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Animator> animators = new List<Animator>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Stack<List<GameObject>> creating = new Stack<List<GameObject>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool endOfFramePass;
        internal static string pendingLoad;
        internal static string pendingLabel;
        internal static GameObject tapped, uiTapped;

        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested { get; internal set; }
        /// <summary>The scene roots, persistent ones included (the player prints from them).</summary>
        public static IReadOnlyList<GameObject> Roots => roots.Where(r => !r.destroyed).ToList();
        /// <summary>The OnGUI button labels of the last frame.</summary>
        public static List<string> GuiLabels { get; private set; } = new List<string>();
        static List<string> nextGuiLabels = new List<string>();

        /// <summary>Registers a scene as the build settings list it (its index is the order).</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        /// <summary>Forgets every object, scene and state, as a new start of the player.</summary>
        public static void Reset() {
            foreach (GameObject go in roots) { MarkDestroyed(go); }
            roots.Clear(); behaviours.Clear(); animators.Clear(); destroyQueue.Clear(); coroutines.Clear(); scenes.Clear();
            GuiLabels = new List<string>(); nextGuiLabels = new List<string>();
            pendingLoad = pendingLabel = null; tapped = uiTapped = null; quitRequested = false;
            Time.Reset(); Input.Clear();
            Application.loadedLevelName = null;
        }

        static void MarkDestroyed(GameObject go) {
            go.destroyed = true;
            foreach (Component c in go.components) { c.destroyed = true; }
            foreach (Transform child in go.transform.children) { MarkDestroyed(child.gameObject); }
        }

        /// <summary>Loads the first scene at once, as the player does at its start.</summary>
        public static void StartWith(string scene) {
            pendingLoad = scene;
            LoadNow(false);
        }

        // ---- objects ----

        internal static void Register(GameObject go) {
            roots.Add(go);
            if (creating.Count > 0) { creating.Peek().Add(go); }
        }

        internal static void Added(Component c) {
            if (c is MonoBehaviour b) { behaviours.Add(b); }
            if (c is Animator a) { animators.Add(a); }
            if (creating.Count == 0 && !IsPrefab(c.gameObject) && c.gameObject.activeInHierarchy && c is MonoBehaviour mb) { Wake(mb); }
        }

        static GameObject Root(GameObject go) {
            while (!(go.transform.parent is null)) { go = go.transform.parent.gameObject; }
            return go;
        }
        static bool IsPrefab(GameObject go) => Root(go).prefab;
        static bool Doomed(GameObject go) {
            for (Transform t = go.transform; !(t is null); t = t.parent) {
                if (t.gameObject.destroyed || t.gameObject.destroyRequested) { return true; }
            }
            return false;
        }

        /// <summary>Makes a scene object an asset (a prefab): out of the scene, never awake, only cloned.</summary>
        public static GameObject MakePrefab(GameObject go) {
            go.prefab = true;
            roots.Remove(go);
            return go;
        }

        internal static void KeepOnLoad(Object target) {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) { Root(go).persistent = true; }
        }

        internal static GameObject Find(string name) {
            if (name.Contains('/')) {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (GameObject root in roots.ToList()) {
                    if (root.destroyed || root.name != parts[0]) { continue; }
                    Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if (!(t is null) && t.gameObject.activeInHierarchy) { return t.gameObject; }
                }
                return null;
            }
            foreach (GameObject root in roots.ToList()) {
                GameObject found = FindIn(root, name);
                if (found != null) { return found; }
            }
            return null;
        }
        static GameObject FindIn(GameObject go, string name) {
            if (go.destroyed || !go.active) { return null; }
            if (go.name == name) { return go; }
            foreach (Transform child in go.transform.children) {
                GameObject found = FindIn(child.gameObject, name);
                if (found != null) { return found; }
            }
            return null;
        }

        // ---- life cycle ----

        static void Create(Action make) {
            List<GameObject> made = new List<GameObject>();
            creating.Push(made);
            try { make(); } finally { creating.Pop(); }
            foreach (GameObject go in made) {
                if (!go.destroyed && !Doomed(go) && !IsPrefab(go) && go.activeInHierarchy) { WakeObject(go, false); }
            }
        }

        static void Wake(MonoBehaviour b) {
            if (!b.awoken) {
                b.awoken = true;
                Send(b, "Awake", null);
            }
            if (!b.live && b.enabled && !b.destroyed && !Doomed(b.gameObject) && b.gameObject.activeInHierarchy) {
                b.live = true;
                Send(b, "OnEnable", null);
            }
        }

        static void WakeObject(GameObject go, bool children) {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) {
                if (go.destroyed || Doomed(go) || !go.activeInHierarchy) { return; }
                if (!b.destroyed) { Wake(b); }
            }
            if (children) {
                foreach (Transform child in go.transform.children.ToList()) {
                    if (go.activeInHierarchy && child.gameObject.active) { WakeObject(child.gameObject, true); }
                }
            }
        }

        static void Sleep(GameObject go) {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) {
                if (b.live) { b.live = false; Send(b, "OnDisable", null); }
                coroutines.RemoveAll(co => co.owner == (object)b);
            }
            foreach (Transform child in go.transform.children.ToList()) {
                if (child.gameObject.active) { Sleep(child.gameObject); }
            }
        }

        internal static void SetActive(GameObject go, bool value) {
            if (go.active == value) { return; }
            bool was = go.activeInHierarchy;
            go.active = value;
            if (creating.Count > 0 || IsPrefab(go) || go.destroyed) { return; }
            if (!was && go.activeInHierarchy) { WakeObject(go, true); }
            if (was && !value) { Sleep(go); }
        }

        internal static void EnabledChanged(Behaviour b) {
            if (!(b is MonoBehaviour m) || !m.awoken || !m.gameObject.activeInHierarchy) { return; }
            if (m.enabled && !m.live) { m.live = true; Send(m, "OnEnable", null); }
            if (!m.enabled && m.live) { m.live = false; Send(m, "OnDisable", null); }
        }

        internal static void Destroy(Object obj, bool immediate) {
            if (obj is null || obj.destroyed) { return; }
            if (immediate) { DestroyNow(obj); return; }
            if (!obj.destroyRequested) { obj.destroyRequested = true; destroyQueue.Add(obj); }
        }

        static void DestroyNow(Object obj) {
            if (obj.destroyed) { return; }
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToList()) { DestroyNow(child.gameObject); }
                foreach (Component c in go.components.ToList()) { DestroyComponent(c); }
                go.destroyed = true;
                Transform parent = go.transform.parent;
                if (parent is null) { roots.Remove(go); } else { parent.children.Remove(go.transform); }
            } else if (obj is Component c) {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            } else {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c) {
            if (c is MonoBehaviour b) {
                if (b.live) { b.live = false; Send(b, "OnDisable", null); }
                if (b.awoken) { Send(b, "OnDestroy", null); }
                coroutines.RemoveAll(co => co.owner == (object)b);
                behaviours.Remove(b);
            }
            if (c is Animator a) { animators.Remove(a); }
            c.destroyed = true;
        }

        static void ProcessDestroys() {
            while (destroyQueue.Count > 0) {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static Object Instantiate(Object original, Vector3 position) {
            // Only game objects are cloned here, whereas Unity's Instantiate also takes a
            // component and clones the whole game object it sits on.
            if (!(original is GameObject source)) { throw new ArgumentException("only game objects are cloned here"); }
            GameObject clone = null;
            Create(() => { clone = Clone(source, null); clone.transform.position = position; });
            return clone;
        }

        static GameObject Clone(GameObject source, Transform parent) {
            GameObject go = new GameObject(parent is null ? source.name + "(Clone)" : source.name);
            go.tag = source.tag;
            go.active = source.active;
            go.transform.position = source.transform.position;
            go.transform.localScale = source.transform.localScale;
            if (!(parent is null)) { go.transform.SetParent(parent); }
            foreach (Component c in source.components) {
                if (c is Transform) { continue; }
                Component copy = c.CloneFor(go);
                go.components.Add(copy);
                Added(copy);
            }
            foreach (Transform child in source.transform.children) { Clone(child.gameObject, go.transform); }
            return go;
        }

        // ---- messages ----

        internal static MethodInfo Method(Type type, string name) {
            if (methods.TryGetValue((type, name), out MethodInfo found)) { return found; }
            for (Type t = type; t != null && found == null; t = t.BaseType) {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            }
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a message by name with or without its parameter; an exception is logged, as Unity does.</summary>
        internal static object Send(MonoBehaviour b, string name, object value) {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) { return null; }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1) {
                Type pt = ps[0].ParameterType;
                args = new[] { value != null && pt.IsInstanceOfType(value) ? value : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try {
                return m.Invoke(b, args);
            } catch (TargetInvocationException e) {
                LogException(e.InnerException);
                return null;
            }
        }

        internal static void LogException(Exception e) {
            Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method) {
            Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
            if (routine == null) { co.done = true; return co; }
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string method) {
            coroutines.RemoveAll(co => co.owner == (object)owner && co.method == method);
        }

        static void Step(Coroutine co) {
            while (true) {
                bool more;
                try {
                    more = co.routine.MoveNext();
                } catch (Exception e) {
                    LogException(e);
                    more = false;
                }
                if (!more || !coroutines.Contains(co)) {
                    Finish(co);
                    return;
                }
                object y = co.routine.Current;
                co.waitFor = null;
                co.readyFrame = Time.frameCount + 1;
                co.readyTime = -1;
                co.endOfFrame = false;
                if (y is WaitForSeconds w) {
                    co.readyFrame = 0;
                    co.readyTime = Time.time + w.seconds;
                } else if (y is WaitForEndOfFrame) {
                    co.endOfFrame = true;
                    co.readyFrame = endOfFramePass ? Time.frameCount + 1 : Time.frameCount;
                } else if (y is Coroutine nested) {
                    if (nested.done) { continue; }
                    co.waitFor = nested;
                    nested.waiters.Add(co);
                }
                return;
            }
        }

        static void Finish(Coroutine co) {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine waiter in co.waiters) {
                if (coroutines.Contains(waiter)) { Step(waiter); }
            }
        }

        static void StepCoroutines() {
            foreach (Coroutine co in coroutines.ToList()) {
                if (!coroutines.Contains(co) || co.waitFor != null) { continue; }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                bool ready = endOfFramePass
                    ? co.endOfFrame && co.readyFrame <= Time.frameCount
                    : !co.endOfFrame && (co.readyTime >= 0 ? Time.time >= co.readyTime - 0.0001f : co.readyFrame <= Time.frameCount);
                if (ready) { Step(co); }
            }
        }

        // ---- the frame ----

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.live && b.enabled && b.gameObject.activeInHierarchy && !IsPrefab(b.gameObject);

        static void RunStarts() {
            bool any = true;
            while (any) {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToList()) {
                    if (!b.started && Runs(b)) {
                        b.started = any = true;
                        Send(b, "Start", null);
                    }
                }
            }
        }

        static void Each(string message) {
            foreach (MonoBehaviour b in behaviours.ToList()) {
                if (b.started && Runs(b)) { Send(b, message, null); }
            }
        }

        /// <summary>One frame of 0.02 s: input, Start, Update, coroutines, animators, LateUpdate, OnGUI, end of frame, a scene load.</summary>
        public static void Frame() {
            // Time moves by a fixed step each frame here, where Unity's deltaTime follows the real
            // time between frames.
            Time.Advance();
            RunStarts();
            if (uiTapped != null) { TapUi(uiTapped); }
            if (tapped != null && !tapped.destroyed) {
                foreach (MonoBehaviour b in tapped.components.OfType<MonoBehaviour>().ToList()) {
                    if (Runs(b)) { Send(b, Input.GetKeyDown(KeyCode.Mouse0) ? "OnMouseDown" : "OnMouseUp", null); }
                }
            }
            Each("Update");
            StepCoroutines();
            foreach (Animator a in animators.ToList()) {
                if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy && !IsPrefab(a.gameObject)) { a.Tick(Time.deltaTime); }
            }
            Each("LateUpdate");
            nextGuiLabels = new List<string>();
            // OnGUI runs once a frame here, where Unity calls it several times a frame, once for
            // each GUI event such as layout and repaint.
            Each("OnGUI");
            GuiLabels = nextGuiLabels;
            pendingLabel = null;
            endOfFramePass = true;
            StepCoroutines();
            endOfFramePass = false;
            // Queued destroys are done only after the WaitForEndOfFrame coroutines have run, where
            // Unity finishes them after the Update loop and before rendering, so that end-of-frame
            // coroutines there already find the objects gone.
            ProcessDestroys();
            if (pendingLoad != null) {
                RunStarts();
                LoadNow(true);
            }
            uiTapped = null;
            Input.EndFrame();
        }

        static void LoadNow(bool announce) {
            string name = pendingLoad;
            pendingLoad = null;
            int index = SceneIndex(name);
            if (index < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
            foreach (GameObject root in roots.ToList()) {
                if (!root.persistent) { DestroyNow(root); }
            }
            Application.loadedLevelName = name;
            Time.LevelLoaded();
            Create(scenes[index].build);
            ProcessDestroys();
            if (!announce) { return; }
            foreach (MonoBehaviour b in behaviours.ToList()) {
                if (Runs(b)) { Send(b, "OnLevelWasLoaded", index); }
            }
        }

        static void TapUi(GameObject go) {
            if (EventSystems.EventSystem.current != null) { EventSystems.EventSystem.current.currentSelectedGameObject = go; }
            UI.Selectable s = go.GetComponent<UI.Selectable>();
            if (s == null || !go.activeInHierarchy || !Pressable(s)) { return; }
            if (s is UI.Button button) { button.onClick.Invoke(); }
            if (s is UI.Toggle toggle) { toggle.isOn = !toggle.isOn; }
        }

        /// <summary>Whether a tap reaches the widget: enabled, interactable, and no parent CanvasGroup non-interactable.</summary>
        public static bool Pressable(UI.Selectable s) {
            if (!s.enabled || !s.interactable) { return false; }
            // Every CanvasGroup up to the root counts here, where Unity stops at a group whose
            // ignoreParentGroups is set.
            for (Transform t = s.transform; !(t is null); t = t.parent) {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) { return false; }
            }
            return true;
        }

        /// <summary>A tap: a UI object (one frame, Mouse0 down and up in it, as a touch is), or a scene object with a collider (Mouse0 down and up, two frames).</summary>
        public static void Tap(GameObject go) {
            if (EnabledCollider(go) != null) {
                tapped = go;
                Input.Press(KeyCode.Mouse0);
                Frame();
                Input.Release(KeyCode.Mouse0);
                Frame();
                tapped = null;
            } else {
                uiTapped = go;
                Input.Press(KeyCode.Mouse0);
                Input.Release(KeyCode.Mouse0);
                Frame();
            }
        }

        /// <summary>A tap on an OnGUI button label: GUILayout.Button with it returns true once.</summary>
        public static bool TapLabel(string label) {
            if (!GuiLabels.Contains(label)) { return false; }
            pendingLabel = label;
            Frame();
            return true;
        }

        /// <summary>A key pressed in one frame and let go in the next.</summary>
        public static void Key(KeyCode key) {
            Input.Press(key);
            Frame();
            Input.Release(key);
            Frame();
        }

        internal static bool GuiButton(string label) {
            nextGuiLabels.Add(label);
            if (pendingLabel == label) { pendingLabel = null; return true; }
            return false;
        }

        static Collider EnabledCollider(GameObject go) => go.components.OfType<Collider>().FirstOrDefault(c => c.enabled);
        internal static Collider TappedCollider() => tapped == null ? null : EnabledCollider(tapped);
        internal static bool PointerOverUi() => uiTapped != null;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done, endOfFrame;
        internal int readyFrame;
        internal float readyTime;
        internal Coroutine waitFor;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
