// Stand-in for TextMesh Pro's text components and settings (written from the game's calls; a property bag, nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1 }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = string.Empty;
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] FontStyles m_fontStyle;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = string.Empty;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        // Raised by the host when the typing ends (the keyboard closes), with the text.
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public void AddOptions(List<string> options) { foreach (var o in options) m_Options.Add(new OptionData(o)); }
        // As the real one: with no options the value stays; otherwise it is held within the options and announced.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }
}
