/*
 * Shows or hides the frame object to match the selected flag; Awake applies initiallySelected so
 * the frame is correct from the start.
 */
using UnityEngine;

public class ButtonSelected : MonoBehaviour {

    public GameObject frame;
    private bool _selected;
    public bool initiallySelected = false;

    public bool selected {
        get { return _selected; }
        set {
            _selected = value;
            if (frame != null) {
                frame.SetActive (_selected);
            }
        }
    }

    private void Awake(){
        selected = initiallySelected;
    }
}
