// Stands in for Unity's UI (UnityEngine.UI, UnityEngine.Events): images, texts, the input field and toggles.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    /// <summary>Its text shows in the child Text named "Text", where the game reads it back.</summary>
    public class InputField : MonoBehaviour
    {
        public string text
        {
            get => transform.Find("Text").GetComponent<Text>().text;
            set => transform.Find("Text").GetComponent<Text>().text = value;
        }
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }

        [System.NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn;

        /// <summary>A change calls the listeners, whether the player or the code made it.</summary>
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }
}
