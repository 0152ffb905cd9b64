// Stand-in for the Unity engine, part 4: the built-in components and assets the scripts use —
// renderers and materials (nothing is drawn; they hold their values), colliders, camera, audio (each
// sound played prints a line), the Animator (states, triggers and clip-end events as the scene's
// controller asset configures them) and the immediate-mode GUI buttons.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Mesh : Object {
        public Bounds bounds { get; set; }
    }

    public static class Shader {
        static readonly List<string> names = new List<string>();
        public static int PropertyToID(string name) {
            if (!names.Contains(name)) { names.Add(name); }
            return names.IndexOf(name);
        }
    }

    public class Material : Object {
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        public Texture mainTexture { get; set; }
        public Material(string name) { this.name = name; }
        public Material(Material source) {
            name = source.name;
            mainTexture = source.mainTexture;
            colors = new Dictionary<int, Color>(source.colors);
        }
        public Color color { get => GetColor(Shader.PropertyToID("_Color")); set => SetColor(Shader.PropertyToID("_Color"), value); }
        public void SetColor(int nameID, Color color) => colors[nameID] = color;
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color c) ? c : Color.white;
    }

    public class Renderer : Component {
        /// <summary>
        /// Here the getter returns the same material object every time, unlike Unity, where reading
        /// renderer.material makes a copy for that renderer; here only cloning a renderer copies
        /// its material.
        /// </summary>
        public Material material { get; set; }
        internal override Component CloneFor(GameObject go) {
            Renderer r = (Renderer)base.CloneFor(go);
            if (material != null) { r.material = new Material(material); }
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer {
        public Color color { get; set; } = Color.white;
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider { }

    public class MeshCollider : Collider {
        public Mesh sharedMesh { get; set; }
    }

    public class CanvasGroup : Component {
        public bool interactable { get; set; } = true;
    }

    public class Camera : Behaviour {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 16f / 9f;
        public static Camera main => Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Camera>())
            .FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
        /// <summary>
        /// Both conversions return the screen point unchanged here, unlike Unity, which projects it
        /// through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Ray ScreenPointToRay(Vector3 position) => new Ray(position);
    }

    public class AudioClip : Object {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    public class AudioSource : Behaviour {
        float startedAt = -1;
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool isPlaying => startedAt >= 0 && clip != null && Time.time - startedAt < clip.length;
        public void Play() {
            if (clip == null) { return; }
            startedAt = Time.time;
            // Nothing is heard here; playing a clip only prints a line.
            Debug.Log("[plays " + clip.name + (mute ? ", muted]" : "]"));
        }
        public void Stop() => startedAt = -1;
    }

    public class AnimationClip : Object {
        public float length { get; set; }
    }

    /// <summary>The controller asset: states (clip length, the state after the clip, the events sent at its end) and triggers.</summary>
    public class RuntimeAnimatorController : Object {
        internal readonly Dictionary<string, (float length, string next, string[] events)> states = new Dictionary<string, (float, string, string[])>();
        internal readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
        internal string defaultState;

        public RuntimeAnimatorController State(string state, float length = 0, string next = null, params string[] events) {
            if (defaultState == null) { defaultState = state; }
            states[state] = (length, next, events);
            return this;
        }
        public RuntimeAnimatorController Trigger(string trigger, string state) {
            triggers[trigger] = state;
            return this;
        }
    }

    public struct AnimatorStateInfo {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public struct AnimationInfo {
        public AnimationClip clip;
    }

    public class Animator : Behaviour {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed { get; set; } = 1f;
        readonly List<string> triggers = new List<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string state;
        float stateTime;
        bool ended;

        string current => state ?? runtimeAnimatorController?.defaultState;
        (float length, string next, string[] events) currentState =>
            runtimeAnimatorController != null && current != null && runtimeAnimatorController.states.TryGetValue(current, out var s) ? s : (0f, null, new string[0]);

        public void Play(string stateName) { state = stateName; stateTime = 0; ended = false; }
        public void SetTrigger(string name) { if (!triggers.Contains(name)) { triggers.Add(name); } }
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = current };
        /// <summary>
        /// Transitions never happen here: the next state is always empty and IsInTransition is
        /// always false, while in Unity both follow the controller's transitions.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        public bool IsInTransition(int layerIndex) => false;
        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) =>
            currentState.length > 0 ? new[] { new AnimationInfo { clip = new AnimationClip { name = current, length = currentState.length } } } : new AnimationInfo[0];

        /// <summary>The animator's step of a frame: triggers move to their states; a clip that ends sends its events.</summary>
        internal void Tick(float deltaTime) {
            foreach (string trigger in triggers.ToList()) {
                if (runtimeAnimatorController != null && runtimeAnimatorController.triggers.TryGetValue(trigger, out string target)) { Play(target); }
            }
            triggers.Clear();
            if (ended) { return; }
            var s = currentState;
            stateTime += deltaTime * speed;
            if (stateTime < s.length) { return; }
            ended = true;
            foreach (string e in s.events) { gameObject.SendMessage(e); }
            if (s.next != null && !destroyed) { Play(s.next); }
        }

        internal override Component CloneFor(GameObject go) {
            Animator a = new Animator { runtimeAnimatorController = runtimeAnimatorController };
            a.gameObject = go;
            return a;
        }
    }

    public static class GUI {
        public static Matrix4x4 matrix { get; set; }
    }

    public class GUILayoutOption { }

    public static class GUILayout {
        public static bool Button(string text, params GUILayoutOption[] options) => Engine.GuiButton(text);
    }
}
