// Stand-in for UnityEngine.UI (uGUI): the UI components the game's scripts use. Nothing is drawn; each keeps its
// state, and Slider/Toggle/InputField/Dropdown raise onValueChanged when their value changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {

	public class Graphic : MonoBehaviour {
		[field: SerializeField] public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Text : Graphic {
		[SerializeField] string m_Text = "";

		/// <summary>A null set reads back as "".</summary>
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : Graphic {
		[field: SerializeField] public Sprite sprite { get; set; }
	}

	public class RawImage : Graphic {
		[field: SerializeField] public Texture texture { get; set; }
	}

	public class Selectable : MonoBehaviour { }

	public class Button : Selectable {
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class Slider : Selectable {
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		/// <summary>Clamped to 0..1; a change raises onValueChanged.</summary>
		public float value {
			get { return m_Value; }
			set {
				// Always clamps to 0..1 here; Unity clamps to minValue..maxValue (0..1 by default)
				// and rounds when wholeNumbers is set.
				float v = Mathf.Clamp01(value);
				if (v == m_Value) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}

	public class Toggle : Selectable {
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
		public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		/// <summary>A change raises onValueChanged.</summary>
		public bool isOn {
			get { return m_IsOn; }
			set {
				if (value == m_IsOn) return;
				m_IsOn = value;
				m_OnValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable {
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		/// <summary>A null set reads back as ""; a change raises onValueChanged.</summary>
		public string text {
			get { return m_Text; }
			set {
				string v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}

	public class Dropdown : Selectable {
		[Serializable]
		public class OptionData {
			[SerializeField] string m_Text;
			public OptionData() { }
			public OptionData(string text) { m_Text = text; }
			public string text => m_Text;
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

		/// <summary>Clamped to the option range; a change raises onValueChanged.</summary>
		public int value {
			get { return m_Value; }
			set {
				int v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
				if (v == m_Value) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}
}
