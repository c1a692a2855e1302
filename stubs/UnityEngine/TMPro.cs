// Stand-in for the Unity engine: TextMesh Pro's UI text and dropdown (values only, nothing drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int m_Value;

        // -1 means nothing is picked; other values are kept within the options.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                int v = value < -1 ? -1 : value >= options.Count ? options.Count - 1 : value;
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
