// Stand-in for the Unity engine: the UI components (UnityEngine.UI). They hold their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        /// <summary>
        /// Here color is a plain field, so changing it does nothing else; in Unity, Graphic.color
        /// is a property whose setter also marks the graphic dirty for redraw.
        /// </summary>
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent
        {
            readonly List<Action<int>> listeners = new List<Action<int>>();
            public void AddListener(Action<int> call) => listeners.Add(call);
            public void Invoke(int value) { foreach (var l in listeners.ToArray()) l(value); }
        }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int current;

        // Setting a different value (clamped to the options) raises onValueChanged, as in Unity.
        public int value
        {
            get => current;
            set
            {
                int v = Mathf.Clamp(value, 0, options.Count - 1);
                if (options.Count == 0 || v == current)
                    return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<OptionData> newOptions) => options.AddRange(newOptions);
        // The caption is options[value].text; nothing is drawn.
        public void RefreshShownValue() { }
    }
}
