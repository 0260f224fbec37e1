/*
 * Lets a player publish a designed ship. Show captures the ship's serialized data, its restricted
 * GUID and a PNG thumbnail. OnOk then checks the form, and UploadShip posts one binary package
 * asynchronously. The web callback only writes the shared result fields, and Update copies any
 * pending message into the info panel on the next frame. OnInfoPanelClosed then either hides the
 * window after a success or offers the OK button again. Show must run before OnOk, because bsd,
 * shipData, thumbnailData and RGUID are only set there.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

public class UploadShipManager : MonoBehaviour {

	public EditLoadoutPanel editLoadoutPanel;
	public InputField emailText;
	public Toggle agreeToggle;
	public Button okButton;
	public GameObject infoPanel;
	public Text infoPanelText;
	public Text licenseText;
	public InputField idInputField;
	public Toggle replaceToggle;

	/// <summary>
	/// Snapshot taken by Show; edits to the ship after that are not uploaded until Show runs again.
	/// </summary>
	BuildShipData bsd;
	byte[] thumbnailData;
	string RGUID;
	byte[] shipData;

	bool uploadingShip = false;
	bool uploadShipComplete = false;
	/// <summary>
	/// Message waiting to be shown; Update displays it once and sets it back to null, so null or
	/// empty means nothing is pending.
	/// </summary>
	string uploadShipResult = null;
	/// <summary>
	/// Read by OnInfoPanelClosed to decide whether the window closes or the OK button comes back.
	/// </summary>
	bool uploadShipSuccess = false;
	string finalizedeBaseDir;

	void Update () {
		// Pushing the result into the UI here, from the frame loop, means the upload callback
		// never touches UI objects itself.
		if (uploadShipResult != null && uploadShipResult != string.Empty) {
			if (!infoPanel.activeSelf)
				infoPanel.SetActive(true);
			infoPanelText.text = uploadShipResult;
			uploadShipResult = null;
		}
	}

	// Public functions

	public void Show (BuildShipContainer bsc) {
		bsd = bsc.GetBuildShipData ();
		// The ship is serialized once here, and the same bytes are both hashed into the header and
		// appended to the package.
		shipData = bsd.SaveShip ();
		thumbnailData = GetThumbnailData (bsc);
		RGUID = bsc.GetBuildShipData ().GetGUIDRestricted();
		gameObject.SetActive (true);
	}

	public void Hide () {
		gameObject.SetActive (false);
	}

	void Awake(){
		// Necessary to upload ships (checks server certificates)
		if (!(ServicePointManager.CertificatePolicy is DummyPolicy)) {
			System.Net.ServicePointManager.CertificatePolicy = new DummyPolicy ();
			System.Net.ServicePointManager.Expect100Continue = false;
		}
		TextAsset licenseTextAsset = Resources.Load ("uploadLicense") as TextAsset;
		licenseText.text = licenseTextAsset.text;
	}

	void OnEnable () {
		// Each time the window opens, the agreement is unticked and OK is hidden, so the license
		// must be accepted again; the saved email is prefilled.
		agreeToggle.isOn = false;
		okButton.gameObject.SetActive (false);
		ResetState ();
		string email = GameSettings.mapEmail.Trim ();
		if (email == null || email == string.Empty)
			email = string.Empty;
		emailText.text = email;
	}

	void ResetState () {
		uploadingShip = false;
		uploadShipComplete = false;
		uploadShipResult = null;
		uploadShipSuccess = false;
	}

	// Hook callbacks

	public void OnOk () {
		// A failed check only sets a message and returns before the OK button is hidden, so the
		// user can correct the fields and retry after closing the panel.
		string email = emailText.text.Trim();
		string shipName = bsd.shipName;
		string designer = bsd.shipAuthor;
		string shipDesc = bsd.shipDesc;
		string shipCitgKeyHash = bsd.citgKeyHash;

		if(shipName.Length == 0){
			uploadShipResult = "Ship Name must not be empty.";
			uploadShipSuccess = false;
			return;
		}
		if(designer.Length == 0){
			uploadShipResult = "Designer must not be empty.";
			uploadShipSuccess = false;
			return;
		}
		if(email.Length == 0){
			uploadShipResult = "Email must not be empty.";
			uploadShipSuccess = false;
			return;
		}
		// The class " -~" spans space through tilde, which is printable ASCII, and the anchors
		// require every character to match.
		if (!Regex.IsMatch (shipName, "^[ -~]+$")) {
			uploadShipResult = "Ship Name must only contain printable ASCII characters.";
			uploadShipSuccess = false;
			return;
		}
		if (!Regex.IsMatch (designer, "^[ -~]+$")) {
			uploadShipResult = "Designer must only contain printable ASCII characters.";
			uploadShipSuccess = false;
			return;
		}

		// The email is saved even if the ship ID check below then fails.
		GameSettings.mapEmail = email;
		GameSettings.Write ();

		// -1 means a new upload and stays -1 when the replace toggle is off; a parsed ID selects
		// the update endpoint and adds one extra header line.
		int replaceID = -1;
		if( replaceToggle.isOn && !int.TryParse(idInputField.text,out replaceID ))
		{
			uploadShipResult = "Invalid Ship ID";
			uploadShipSuccess = false;
			return;
		}

		UploadShip (shipData, shipName, designer, shipCitgKeyHash, email, shipDesc, replaceID);
		// Hidden so the same upload cannot start twice; OnInfoPanelClosed shows it again after a
		// failure if the agreement is still ticked.
		okButton.gameObject.SetActive (false);
	}

	public void OnCancel () {
		agreeToggle.isOn = false;
		okButton.gameObject.SetActive (false);
		Hide ();
	}

	public void OnInfoPanelClosed () {
		infoPanel.SetActive (false);
		if (uploadShipSuccess)
			Hide();
		else if(agreeToggle.isOn)
			okButton.gameObject.SetActive(true);
		ResetState();
	}

	// Map and ship creation functions
	byte[] GetThumbnailData(BuildShipContainer buildShipContainer) {
		// The thumbnail uses 32 pixels per hull cell plus a 4-pixel black frame. A 3 by 2 hull
		// gives a 96 by 64 image inside a 104 by 72 texture. The hull is drawn first and module
		// sprites are laid over it.
		int hullWidth = buildShipContainer.hullPlan.GetLength(0);
		int hullHeight = buildShipContainer.hullPlan.GetLength(1);
		Color32[] pixels = DrawHullTexture(hullWidth, hullHeight, buildShipContainer.commandModuleLoc.x, buildShipContainer.commandModuleLoc.y, buildShipContainer.hullPlan);
		DrawModulesTexture(buildShipContainer, pixels, hullWidth * 32);

		Texture2D tempTexture = new Texture2D (hullWidth * 32 + 8, hullHeight * 32 + 8);
		Color32 borderColor = new Color32(0, 0, 0, 255);
		for (int i = 0; i < tempTexture.width; i++) {
			for (int j = 0; j < 4; j++) {
				tempTexture.SetPixel(i, j, borderColor);
				tempTexture.SetPixel(i, tempTexture.height - j - 1, borderColor);
			}
		}
		for (int j = 0; j < tempTexture.height; j++) {
			for (int i = 0; i < 4; i++) {
				tempTexture.SetPixel(i, j, borderColor);
				tempTexture.SetPixel(tempTexture.width - 1 - i, j, borderColor);
			}
		}

		// Pixels that neither the hull nor a module covered become opaque black, so the PNG has no
		// transparent areas.
		for (int i = 0; i < pixels.Length; i++)
			if (pixels[i].a == 0)
				pixels[i] = new Color32 (0, 0, 0, 255);
		tempTexture.SetPixels32 (4, 4, hullWidth * 32, hullHeight * 32, pixels);
		tempTexture.Apply ();
		byte[] resultBytes = tempTexture.EncodeToPNG ();
		// The texture is only needed for encoding, so it is destroyed as soon as the PNG bytes
		// exist.
		DestroyImmediate (tempTexture);
		return resultBytes;
	}

	Color32[] DrawHullTexture (int width, int height, float baseX, float baseY,int[,] hullPlan){
		int pPM = 32;
		int textureWidth = pPM * width;
		int textureHeight = pPM * height;
		Color32[] pixels = new Color32[textureWidth * textureHeight];
		
		int wh = width * height;
		// Cells are visited row by row: with width 3, index 4 is x 1, y 1. Hull values above 10
		// are drawn light grey and all others white; ShipPlan.DrawTextureShape draws the shape
		// itself.
		for (int i = 0; i < wh; i++) {
			int x = i % width;
			int y = i / width;
			int hullType = hullPlan[x, y];
			Color drawColor = (hullType > 10)?  new Color(.7f,.7f,.7f) : Color.white;
			ShipPlan.DrawTextureShape(pPM,hullPlan,pixels,textureWidth,textureHeight,x,y,drawColor);
		}

		return pixels;
	}

	void DrawModulesTexture(BuildShipContainer bsc, Color32[] pixels, int pixelsWidth) {
		int pPM = 32;

		// A copy, so adding the fallback command module below leaves the container's list
		// unchanged.
		List<ShipPlan.ModulePlan> modulePlans = new List<ShipPlan.ModulePlan> (bsc.modulePlans);

		// Command module focused workaround
		bool hasCommand = false;
		foreach (ShipPlan.ModulePlan mp in bsc.modulePlans) {
			if (mp.moduleType == ShipPlan.ModuleType.COMMAND)
				hasCommand = true;
		}
		// When no command module is listed, one is added at commandModuleLoc so the thumbnail
		// always shows it.
		if (!hasCommand)
			modulePlans.Add (new ShipPlan.ModulePlan (ShipPlan.ModuleType.COMMAND, bsc.commandModuleLoc.x, bsc.commandModuleLoc.y));

		int len = modulePlans.Count;
		for (int i = 0; i < len; i++) {
			ShipPlan.ModulePlan mp=modulePlans[i];
			int x = mp.locX;
			int y = mp.locY;
			int pixelBaseX = x * pPM;
			int pixelBaseY = y * pPM;
			// Module size in cells times 32 gives the pixel block that the sprite is copied into.
			int moduleWidth = ShipPlan.GetModuleWidth (mp.moduleType) * pPM;
			int moduleHeight = ShipPlan.GetModuleHeight (mp.moduleType) * pPM;
			Sprite moduleSprite = GetModuleSprite (mp.moduleType);
			Texture2D moduleTexture = moduleSprite.texture;
			SetModulePixels (pixelBaseX, pixelBaseY, moduleWidth, moduleHeight, moduleTexture.GetPixels32 (), pixels, pixelsWidth);
		}
	}
	
	void SetModulePixels (int x, int y, int width, int height, Color32[] srcPixels, Color32[] dstPixels, int dstWidth) {
		for (int j = 0; j < height; j++) {
			for (int i = 0; i < width; i++) {
				// The source is read with a row stride equal to the module's pixel width, so the
				// sprite texture must be exactly that wide. Fully transparent source pixels are
				// skipped so the hull shows through.
				Color32 srcPixel = srcPixels [i + j * width];
				if (srcPixel.a > 0)
					dstPixels [x + i + (y + j) * dstWidth] = srcPixel;
			}
		}
	}

	/// <summary>
	/// Returns the editLoadoutPanel sprite assigned to each listed module type, and null for any
	/// other type.
	/// </summary>
	Sprite GetModuleSprite(ShipPlan.ModuleType mt) {
		if (mt == ShipPlan.ModuleType.COMMAND) {
			return editLoadoutPanel.LOCOMMANDSprite;
		}
		if (mt == ShipPlan.ModuleType.ENGINE) {
			return editLoadoutPanel.LOENGINESprite;
		}
		if (mt == ShipPlan.ModuleType.PARTICLEBEAM) {
			return editLoadoutPanel.LOLASERSprite;
		}
		if (mt == ShipPlan.ModuleType.SPACE) {
			return editLoadoutPanel.LOPARTICLEBEAMSprite;
		}
		if (mt == ShipPlan.ModuleType.DISCHARGE) {
			return editLoadoutPanel.LODISCHARGESprite;
		}
		if (mt == ShipPlan.ModuleType.CANNON) {
			return editLoadoutPanel.LOCANNONSprite;
		}
		if (mt == ShipPlan.ModuleType.TANK) {
			return editLoadoutPanel.LOTANKSprite;
		}
		if (mt == ShipPlan.ModuleType.CARGODRONE) {
			return editLoadoutPanel.LOCARGODRONESprite;
		}
		if (mt == ShipPlan.ModuleType.SHIELD) {
			return editLoadoutPanel.LOSHIELDSprite;
		}
		if (mt == ShipPlan.ModuleType.PORT) {
			return editLoadoutPanel.LOPORTSprite;
		}
		if (mt == ShipPlan.ModuleType.FIGHTERBASE) {
			return editLoadoutPanel.LOFIGHTERBASESprite;
		}
		if (mt == ShipPlan.ModuleType.MISSILELAUNCHER) {
			return editLoadoutPanel.LOMISSILELAUNCHERSprite;
		}
		if (mt == ShipPlan.ModuleType.LATHE) {
			return editLoadoutPanel.LOLATHESprite;
		}
		if (mt == ShipPlan.ModuleType.PARTICLEGRABBER) {
			return editLoadoutPanel.LOPARTICLEGRABBERSprite;
		}
		if (mt == ShipPlan.ModuleType.MK7) {
			return editLoadoutPanel.LOMK7Sprite;
		}
		if (mt == ShipPlan.ModuleType.HEADQUARTERS) {
			return editLoadoutPanel.LOHEADQUARTERSSprite;
		}
		if (mt == ShipPlan.ModuleType.REACTOR) {
			return editLoadoutPanel.LOREACTORSprite;
		}
		return null;
	}

	// Upload ship code

	void UploadShip(byte[] shipData, string shipName, string shipAuthor, string shipCitgKeyHash, string shipEmail, string shipDesc,int replaceID) {
		uploadShipComplete = false;
		uploadingShip = true;

		finalizedeBaseDir = FileManager.GetFinalizedBaseDir ();

		try {
			int hullWidth = bsd.hullPlan.GetLength(0);
			int hullHeight = bsd.hullPlan.GetLength(1);
			
			// One counter per ModuleType name, indexed by the enum's integer value, so every
			// module type's value must be below the number of names.
			int[] moduleCounts = new int[Enum.GetNames(typeof(ShipPlan.ModuleType)).Length];
			foreach (ShipPlan.ModulePlan mp in bsd.modulePlans) {
				moduleCounts[(int)mp.moduleType]++;
			}
			
			if (thumbnailData == null) {
				uploadShipComplete = true;
				uploadingShip = false;
				uploadShipResult = "No thumbnail image created.";
				uploadShipSuccess = false;
				return;
			}
			
			string gameKey = FileManager.GetKey();
			// Keys shorter than 7 or longer than 256 characters stop the upload before anything is
			// sent.
			if (gameKey.Length < 7 || gameKey.Length > 256) {
				uploadShipComplete = true;
				uploadingShip = false;
				uploadShipResult = "Invalid Game Key";
				uploadShipSuccess = false;
				return;
			}
			
			// Base64 keeps the description free of newlines, which separate the header fields.
			byte[] encodedShipDesc = System.Text.Encoding.UTF8.GetBytes(shipDesc);
			string encodedShipDesc64 = System.Convert.ToBase64String(encodedShipDesc);
			
			// The header is newline-separated UTF-8 text: key, MD5 of the ship data, restricted
			// GUID, name, author, key hash, email, hull width and height, and the encoded
			// description.
			string headerString = gameKey +
				"\n" + SimpleMD5.Hash (shipData) +
					"\n" + RGUID +
					"\n" + shipName +
					"\n" + shipAuthor +
					"\n" + shipCitgKeyHash +
					"\n" + shipEmail +
					"\n" + hullWidth +
					"\n" + hullHeight +
					"\n" + encodedShipDesc64 + "\n";
			
			if(replaceID != -1)
			headerString += replaceID.ToString()+"\n";
			
			// Counts are written in this fixed index order rather than enum order, and the last
			// one has no trailing newline.
			headerString += moduleCounts [5] +
				"\n" + moduleCounts [9] +
					"\n" + moduleCounts [2] +
					"\n" + moduleCounts [1] +
					"\n" + moduleCounts [3] +
					"\n" + moduleCounts [4] +
					"\n" + moduleCounts [6] +
					"\n" + moduleCounts [8] +
					"\n" + moduleCounts [18] +
					"\n" + moduleCounts [7] +
					"\n" + moduleCounts [12] +
					"\n" + moduleCounts [10] +
					"\n" + moduleCounts [16] +
					"\n" + moduleCounts [17];
			
			byte[] headerData = System.Text.Encoding.UTF8.GetBytes(headerString);
			byte[] headerLengthBytes = new byte[4];
			// Lengths are stored little-endian: a 300-byte header becomes the bytes 2C 01 00 00.
			headerLengthBytes[0]=(byte)(headerData.Length&0xFF);
			headerLengthBytes[1]=(byte)(headerData.Length>>8&0xFF);
			headerLengthBytes[2]=(byte)(headerData.Length>>16&0xFF);
			headerLengthBytes[3]=(byte)(headerData.Length>>24&0xFF);
			
			byte[] thumbnailLengthBytes = new byte[4];
			thumbnailLengthBytes[0]=(byte)(thumbnailData.Length&0xFF);
			thumbnailLengthBytes[1]=(byte)(thumbnailData.Length>>8&0xFF);
			thumbnailLengthBytes[2]=(byte)(thumbnailData.Length>>16&0xFF);
			thumbnailLengthBytes[3]=(byte)(thumbnailData.Length>>24&0xFF);
			
			// Create data buffer
			byte[] dataBuffer = new byte[4 + headerData.Length + 4 + thumbnailData.Length + shipData.Length];
			// Package layout: header length, header, thumbnail length, PNG, then the ship data.
			// The ship data has no length prefix and runs to the end of the buffer.
			headerLengthBytes.CopyTo(dataBuffer, 0);
			headerData.CopyTo(dataBuffer, 4);
			thumbnailLengthBytes.CopyTo(dataBuffer, 4 + headerData.Length);
			thumbnailData.CopyTo(dataBuffer, 4 + headerData.Length + 4);	
			shipData.CopyTo(dataBuffer, 4 + headerData.Length + 4 + thumbnailData.Length);
			
			// Create and send web client
			
			WebClient webClient = new WebClient();
			webClient.Encoding = System.Text.Encoding.UTF8;
			webClient.Headers[HttpRequestHeader.ContentType] = "application/octet-stream";
			// Fires when the asynchronous POST finishes and sets the result fields that Update
			// reads.
			webClient.UploadDataCompleted += new UploadDataCompletedEventHandler(UploadShipCallback);
			
			// A replace ID sends the package to the update script and a new ship to the upload
			// script; both get the same bytes.
			if(replaceID != -1)
			webClient.UploadDataAsync(new Uri("https://daltador.example/particlefleet/updateship.php"), "POST", dataBuffer);
			else
			webClient.UploadDataAsync(new Uri("https://daltador.example/particlefleet/uploadship.php"), "POST", dataBuffer);
		}
		catch (Exception error) {
			// Any exception while building or starting the request is shown in the info panel with
			// its full text.
			uploadShipComplete = true;
			uploadingShip = false;
			uploadShipSuccess = false;
			uploadShipResult = "Error: "+error.ToString();
		}	
	}

	void UploadShipCallback (object sender, UploadDataCompletedEventArgs e){
		if (e.Error != null) {
			Debug.Log ("WWW Error: " + e.Error.Message);
			uploadShipResult = "Communication Error: " + e.Error.Message;
			uploadShipSuccess = false;
		}
		else {
			string resultText = Encoding.ASCII.GetString (e.Result);
			// A reply starting with '0' counts as success. Otherwise the text from index 2 onward
			// is shown as the message, so a reply of "1 Name taken" shows "Name taken".
			if (resultText [0] == '0') {
				uploadShipResult = "Ship Successfully Uploaded!";
				uploadShipSuccess = true;
			}
			else {
				uploadShipResult = resultText.Substring (2);
				uploadShipSuccess = false;
			}
		}
		// Set in both branches, after the result fields.
		uploadShipComplete = true;
		uploadingShip = false;
	}
	
}
