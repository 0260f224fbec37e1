// Stand-in for the colour-picker UI asset's ColorPicker: the current colour, and onValueChanged raised when it changes.
using System;
using UnityEngine;
using UnityEngine.Events;

public class ColorPicker : MonoBehaviour {
	[Serializable]
	public class ColorChangedEvent : UnityEvent<Color> { }

	[SerializeField] Color _color = Color.red;
	public ColorChangedEvent onValueChanged = new ColorChangedEvent();

	public Color CurrentColor {
		get { return _color; }
		set {
			if (_color == value) return;
			_color = value;
			onValueChanged.Invoke(value);
		}
	}
}
