// Stand-in for the 2D Toolkit asset's tk2dSprite: the game only sets its tint colour.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	[SerializeField] Color _color = Color.white;

	public Color color { get { return _color; } set { _color = value; } }
}
