// Stand-in for the game engine's UI packages: UnityEngine.Events, UnityEngine.UI,
// UnityEngine.EventSystems (selection and submitting) and TMPro's text.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate call) => listeners.Add(call);

        protected void Call(params object[] args)
        {
            foreach (Delegate call in listeners.ToArray())
            {
                EngineLoop.Safe(() => call.DynamicInvoke(args));
            }
        }

        // Listeners that call objects inside a copied hierarchy call their copies.
        internal void CopyListeners(UnityEventBase from, Dictionary<Object, Object> map)
        {
            foreach (Delegate call in from.listeners)
            {
                listeners.Add(call.Target is Object o && map.TryGetValue(o, out Object copy) ? Delegate.CreateDelegate(call.GetType(), copy, call.Method) : call);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void Invoke() => Call();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void Invoke(T0 arg0) => Call(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        [SerializeField] private bool isOnField;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get { return isOnField; }
            set
            {
                if (value != isOnField)
                {
                    isOnField = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] private float valueField;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return valueField; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped != valueField)
                {
                    valueField = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }

        public float normalizedValue
        {
            get { return maxValue == minValue ? 0f : (value - minValue) / (maxValue - minValue); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }

    public class Dropdown : Behaviour
    {
        /// <summary>
        /// Options are plain strings here; Unity's Dropdown keeps OptionData entries with text and
        /// an image.
        /// </summary>
        public List<string> options = new List<string>();
        [SerializeField] private int valueField;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get { return valueField; }
            set
            {
                int clamped = Math.Max(0, Math.Min(value, options.Count - 1));
                if (clamped != valueField)
                {
                    valueField = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }

        public void SetValueWithoutNotify(int input) => valueField = Math.Max(0, Math.Min(input, options.Count - 1));
        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> added) => options.AddRange(added);
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public class EventSystem : Behaviour
    {
        private GameObject selected;

        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject => selected;

        private void OnEnable()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject go)
        {
            if (go == selected)
            {
                return;
            }
            GameObject old = selected;
            // The new object is stored before any OnDeselect runs, so a deselect handler already
            // sees it as current; Unity sends deselect first and ignores a selection change made
            // from inside these handlers.
            selected = go;
            if (old != null)
            {
                foreach (IDeselectHandler handler in old.GetComponents<IDeselectHandler>())
                {
                    EngineLoop.Safe(() => handler.OnDeselect(new BaseEventData(this)));
                }
            }
            if (go != null)
            {
                foreach (ISelectHandler handler in go.GetComponents<ISelectHandler>())
                {
                    EngineLoop.Safe(() => handler.OnSelect(new BaseEventData(this)));
                }
            }
        }

        // For the example and the tests: the submit button on the selected element.
        public void Submit()
        {
            if (selected == null || !selected.activeInHierarchy)
            {
                return;
            }
            selected.GetComponent<UI.Button>()?.onClick.Invoke();
            UI.Toggle toggle = selected.GetComponent<UI.Toggle>();
            if (toggle != null)
            {
                toggle.isOn = !toggle.isOn;
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
