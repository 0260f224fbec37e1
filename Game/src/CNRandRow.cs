/*
 * Holds the image and the two text fields for one row; Init does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CNRandRow : MonoBehaviour {

    public RawImage image;
    public Text text;
    public Text ceoText;
    
    public void Init(){
    }

}
