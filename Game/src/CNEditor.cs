/*
 * Edits a corporation's name, its CEO name and its 32×32 logo. Show loads the values and the pixel
 * buffer. Update paints the cell under the mouse, or in pick mode copies that cell into the colour
 * slot chosen by currentColorMode. LoadLogoFromFile replaces the logo from a PNG file. OnUpload
 * checks the name and hands everything to CNPanel.EditComplete. The colour properties copy each
 * value to its swatches and to GameSettings, which OnDisable writes out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.IO;

public class CNEditor : MonoBehaviour {

    public Camera mainCamera;
    public CNPanel cnpanel;
    public InputField corpName;
    public InputField ceoName;
    public RawImage corpLogo;
    public Image paintColorImage;
    public Image backgroundColorImage;
    public Image gridColorImage;
    public Image logoBackgroundImage;
    public Image logoGridImage;
    public ColorPicker colorPicker;
    public GameObject pickModeGameObject;
    public Text terms;
    /// <summary>
    /// Row-major logo pixels at index x + y * 32. Show stores the caller's array reference, so
    /// painting writes into that same array.
    /// </summary>
    Color32[] pixels;
    const int IMAGE_SIZE = 32;
    string key;
    /// <summary>
    /// Last painted cell, or -1 while the button is up, so holding the mouse on one cell paints it
    /// only once.
    /// </summary>
    int currentX = -1;
    int currentY = -1;
    enum CURRENT_COLOR_MODE{PAINT,BACKGROUND,GRID};
    /// <summary>
    /// Chooses which colour the picker and the pick mode change.
    /// </summary>
    CURRENT_COLOR_MODE currentColorMode;
    bool _pickMode = false;
    bool pickMode { get {
            return _pickMode;
        }set{
            _pickMode = value;
            pickModeGameObject.SetActive (value);
        }
    }
    Color _paintColor;
    Color paintColor { get {
            return _paintColor;
        } set {
            _paintColor = value;
            paintColorImage.color = value;
            GameSettings.cnPaintColor = value;
        }
    }
    Color _backgroundColor;
    Color backgroundColor { get {
            return _backgroundColor;
        }
        set {
            _backgroundColor = value;
            backgroundColorImage.color = value;
            logoBackgroundImage.color = value;
            GameSettings.cnBackgroundColor = value;
        }
    }
    Color _gridColor;
    Color gridColor {
        get {
            return _gridColor;
        }
        set {
            _gridColor = value;
            gridColorImage.color = value;
            logoGridImage.color = value;
            GameSettings.cnGridColor = value;
        }
    }
    
    void Awake(){
        TextAsset termsAsset = Resources.Load("uploadLicense") as TextAsset;
        terms.text = termsAsset.text;
    }

    public void OnDisable(){
        GameSettings.Write ();
    }

    /// <summary>
    /// GameSettings is read again first, so the swatches show the saved colours. pixels must hold
    /// 32*32 = 1024 entries to match the logo texture.
    /// </summary>
    public void Show(string key, string name, string ceo, Color32[] pixels){
        GameSettings.Read ();
        this.key = key;
        this.pixels = pixels;
        corpName.text = name;
        ceoName.text = ceo;
        (corpLogo.texture as Texture2D).SetPixels32 (pixels);
        (corpLogo.texture as Texture2D).Apply ();
        gameObject.SetActive (true);
        paintColor = GameSettings.cnPaintColor;
        backgroundColor = GameSettings.cnBackgroundColor;
        gridColor = GameSettings.cnGridColor;
    }

    void Update () {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle ((corpLogo.transform as RectTransform), Input.mousePosition, null, out pos); 
        if (Input.GetMouseButton (0)){
            // Each logo cell spans 8 local units, so local (20, 100) maps to cell (2, 12). The int
            // cast truncates toward zero, so values between -8 and 0 also map to cell 0.
            int x = (int)(pos.x / 8f);
            int y = (int)(pos.y / 8f);
            if (x >= 0 && y >= 0 && x < IMAGE_SIZE && y < IMAGE_SIZE) {
                // One click in pick mode samples a single pixel, leaves pick mode and updates the
                // open colour picker.
                if (pickMode) {
                    pickMode = false;
                    if (currentColorMode == CURRENT_COLOR_MODE.PAINT) {
                        paintColor = pixels [x + y * IMAGE_SIZE];
                        colorPicker.CurrentColor = paintColor;
                    } else if (currentColorMode == CURRENT_COLOR_MODE.BACKGROUND) {
                        backgroundColor = pixels [x + y * IMAGE_SIZE];
                        colorPicker.CurrentColor = backgroundColor;
                    } else if (currentColorMode == CURRENT_COLOR_MODE.GRID) {
                        gridColor = pixels [x + y * IMAGE_SIZE];
                        colorPicker.CurrentColor = gridColor;
                    }
                } else if (x != currentX || y != currentY) {
                    currentX = x;
                    currentY = y;
                    pixels [x + y * IMAGE_SIZE] = paintColor;
                    (corpLogo.texture as Texture2D).SetPixels32 (pixels);
                    (corpLogo.texture as Texture2D).Apply ();
                }
            }
        }else{
            currentX = -1;
            currentY = -1;
        }
    }

    /// <summary>
    /// LoadImage resizes the 2×2 placeholder to the file's size, and any image that is not 32×32 is
    /// scaled to 32×32. On success, pixels is re-read from the new texture, so later painting no
    /// longer writes into the array passed to Show.
    /// </summary>
    public void LoadLogoFromFile(string file){
        byte[] bytes = File.ReadAllBytes (file);
        var texture = new Texture2D (2, 2);
        if (texture.LoadImage (bytes)) {
            texture.filterMode = FilterMode.Point;
            if (texture.width != IMAGE_SIZE || texture.height != IMAGE_SIZE) {
                TextureScale.Bilinear (texture, IMAGE_SIZE, IMAGE_SIZE);
            }
            texture.Apply ();
            corpLogo.texture = texture;
            pixels = texture.GetPixels32 ();
        } else {
            cnpanel.notifyPanel.Show ("Image cound not be loaded. Must be a valid PNG image file.");
        }
    }

    public void OnUpload(){
        // The logo is encoded as PNG and then as Base64. The regex allows only characters from
        // space to tilde and needs at least one, so an empty name is rejected; the CEO name is not
        // checked.
        string newLogoData = System.Convert.ToBase64String ((corpLogo.texture as Texture2D).EncodeToPNG ());
        string newCorpName = corpName.text;
        string newCeoName = ceoName.text;
        if (!Regex.IsMatch (newCorpName, "^[ -~]+$")) {
            cnpanel.notifyPanel.Show ("@Corporation name contains disallowed characters. Only printable ASCII characters are allowed.");
            return;
        }
        cnpanel.EditComplete (key, newCorpName, newCeoName, newLogoData);
        gameObject.SetActive (false);
    }

    public void OnLoad(){
        cnpanel.mainMenu.LoadLogoIconClicked ();
    }

    public void OnPaintColorClicked(){
        currentColorMode = CURRENT_COLOR_MODE.PAINT;
        colorPicker.CurrentColor = paintColor;
        colorPicker.gameObject.SetActive (true);
    }
    public void OnBackgroundColorClicked(){
        currentColorMode = CURRENT_COLOR_MODE.BACKGROUND;
        colorPicker.CurrentColor = backgroundColor;
        colorPicker.gameObject.SetActive (true);
    }
    public void OnGridColorClicked(){
        currentColorMode = CURRENT_COLOR_MODE.GRID;
        colorPicker.gameObject.SetActive (true);
        colorPicker.CurrentColor = gridColor;
    }
    /// <summary>
    /// Turns on pick mode; the next click inside the logo takes its colour from the pixel under the
    /// mouse.
    /// </summary>
    public void OnColorPicker(){
        pickMode = true;
    }
    /// <summary>
    /// Sends the picker's colour to the slot chosen by the last colour button.
    /// </summary>
    public void OnColorSelected(Color c){
        if (currentColorMode == CURRENT_COLOR_MODE.PAINT) {
            paintColor = c;
        } else if (currentColorMode == CURRENT_COLOR_MODE.BACKGROUND) {
            backgroundColor = c;
        } else if (currentColorMode == CURRENT_COLOR_MODE.GRID) {
            gridColor = c;
        }
    }
}
