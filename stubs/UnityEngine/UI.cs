// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): the
// widgets hold their values; taps reach them through Engine.Tap (buttons invoke onClick, toggles
// flip and raise onValueChanged), and the EventSystem tells which object was tapped.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) { Call(() => call()); } }
        internal static void Call(System.Action call) {
            try { call(); } catch (System.Exception e) { Engine.LogException(e); }
        }
    }

    public class UnityEvent<T0> {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToList()) { UnityEvent.Call(() => call(arg0)); } }
    }
}

namespace UnityEngine.EventSystems {
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour {
        static EventSystem first;
        public static EventSystem current => first;
        public GameObject currentSelectedGameObject { get; set; }

        void OnEnable() {
            if (first == null) { first = this; }
        }

        /// <summary>True in the frame of a tap on a UI object.</summary>
        public bool IsPointerOverGameObject() => Engine.PointerOverUi();
        /// <summary>
        /// The pointer id is ignored and the answer is the same as for the parameterless call,
        /// whereas Unity answers for the given pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => Engine.PointerOverUi();
    }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic { }

    public class Text : Graphic {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on = true;
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();
        public bool isOn {
            get => on;
            set { if (on != value) { on = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Slider : Selectable {
        float current;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        /// <summary>
        /// Only this setter clamps, so changing minValue or maxValue later does not pull the
        /// current value into range as Unity does, and no change event is raised.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class ScrollRect : UIBehaviour { }
}
