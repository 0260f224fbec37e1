/*
 * Lists the player's saved corporation keys, accepts new keys and submits corporation edits to a
 * server. OnEnterKey checks a key with CNEncoder. SubmitCN saves the key locally, joins the fields
 * with newlines, appends an MD5, RC4-encrypts and hex-encodes the result and POSTs it. The
 * completion callback only sets pending fields, and Update turns them into a notification, a table
 * refresh and the cover panel state. A failed submission removes the most recently saved key
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net;
using System;
using System.Collections.Specialized;
using System.Text;

using System.Security.Cryptography;

public class CNPanel : MonoBehaviour {

    public GameObject cnrowPrefab;
    public MainMenu mainMenu;
    public GameObject coverPanel;
    public CNEditor editorPanel;
    public NotifyPanel notifyPanel;
    public InputField keyInputField;
    public Transform rowContainer;
    public Texture2D defaultCorpIcon;
    /// <summary>
    /// Written by the network callback and shown, then cleared, on the next Update.
    /// </summary>
    string pendingNotifyMessage = null;
    bool pendingRefreshKeyTable = false;
    string defaultCorpName = "Set Me, Inc.";
    string defaultCeoName = "Player";
    bool _submitting = false;
    /// <summary>
    /// Blocks overlapping submissions; Update copies this value to coverPanel.
    /// </summary>
    bool submitting{
        get{ return _submitting; }
        set{ _submitting = value;}
    }

	void Awake () {
        // Makes POSTs send their body at once without waiting for a 100-Continue reply.
        ServicePointManager.Expect100Continue = false;
	}

    public void OnEnable(){
        RefreshKeyTable ();
    }
	
	void Update () {
        if (pendingNotifyMessage != null) {
            notifyPanel.Show (pendingNotifyMessage);
            pendingNotifyMessage = null;
        }
        if (pendingRefreshKeyTable) {
            pendingRefreshKeyTable = false;
            RefreshKeyTable ();
        }
        if (submitting != coverPanel.activeSelf) {
            coverPanel.SetActive (submitting);
        }
	}

    public void LoadLogoIcon(string file){
        editorPanel.LoadLogoFromFile (file);
    }

    public void EditCorporation(string key, string corporation, string ceo, Color32[] pixels){
        editorPanel.Show (key, corporation, ceo, pixels);
    }

    public void EditComplete(string key, string corporation, string ceo, string logoBase64data){
        // Edits use FileManager.GetKey() as the game key and send newEntry as false.
        SubmitCN (FileManager.GetKey(), key, logoBase64data, corporation, ceo, false);
    }

    /// <summary>
    /// Destroys the current rows and adds one row for each trimmed, non-blank key. Blank entries
    /// still count, and the loop stops once 501 entries have been examined.
    /// </summary>
    void RefreshKeyTable(){
        string[] keys = FileManager.GetCNKeys();
        foreach(Transform t in rowContainer){
            GameObject.Destroy(t.gameObject);
        }
        int count = 0;
        if (keys != null && keys.Length > 0) {
            foreach (string key in keys) {
                string trimmedKey = key.Trim ();
                if (trimmedKey != string.Empty) {
                    GameObject go = GameObject.Instantiate (cnrowPrefab) as GameObject;
                    CNRow row = go.GetComponent<CNRow> ();
                    // The scale and position are reset after parenting, so the row sits correctly
                    // inside the container.
                    row.transform.SetParent (rowContainer);
                    row.transform.localScale = new Vector3 (1, 1, 1);
                    row.transform.localPosition = new Vector3 (0, 0, 0);
                    row.Init (this, trimmedKey);
                }
                count++;
                if (count > 500)
                    break;
            }
        }
    }

    public void OnEnterKey(){
        // The key is trimmed and upper-cased before the check and the lookup, so lowercase input
        // matches the stored keys.
        string key = keyInputField.text.Trim().ToUpper();
        uint MSG_ID, MSG_INFO;
        if (CNEncoder.CheckKey (key, out MSG_ID, out MSG_INFO)) {
            byte[] bytes = defaultCorpIcon.EncodeToPNG();
            if (FileManager.HasCNKey(key)) {
                notifyPanel.Show ("Key has already been used.");
            } else {
                // A new entry sends the default icon, company name and CEO name with newEntry set
                // to true.
                SubmitCN(FileManager.GetKey(), key, Convert.ToBase64String(bytes), defaultCorpName, defaultCeoName, true);
                keyInputField.text = string.Empty;
            }
        } else {
            notifyPanel.Show ("Invalid Key. Check key and try again.");
        }
    }

    /// <summary>
    /// The key is saved before the request, so the callback can undo the save with RemoveLastCNKey
    /// if the request fails. The payload is game key, corporation key, logo, corporation, CEO and
    /// "1" or "0", each followed by a newline. The MD5 hex of all that text is then appended.
    /// </summary>
    void SubmitCN(string gamekey,string cnkey, string logo, string corporation, string ceo, bool newEntry) {
        if (submitting)
            return;
        submitting = true;
        FileManager.SaveCNKey (cnkey);
        string hashInput = gamekey;
        hashInput += "\n";
        hashInput += cnkey;
        hashInput += "\n";
        hashInput += logo;
        hashInput += "\n";
        hashInput += corporation;
        hashInput += "\n";
        hashInput += ceo;
        hashInput += "\n";
        hashInput += newEntry ? "1" : "0";
        hashInput += "\n";
        // Hashes the UTF-8 bytes of everything built so far, including the final newline.
        string hash = SimpleMD5.Hash (System.Text.Encoding.UTF8.GetBytes(hashInput));
        hashInput += hash;
        byte[] encryptedCornData = RC4.Cipher ("RC4_KEY_PLACEHOLDER", hashInput);
        string encryptedCornDataHex = RC4.GetHexFromBytes (encryptedCornData);
        WebClient client = new WebClient ();
        client.UploadValuesCompleted += SubmitCNCallback;
        
        NameValueCollection nvc = new NameValueCollection();
        nvc.Add("cndata", encryptedCornDataHex);
        client.UploadValuesAsync(new System.Uri("https://fleetgame.example/particlefleet/submitCN.php"), "POST", nvc);
    }
    
    /// <summary>
    /// submitting is cleared first so another submission can start. A reply beginning with "0"
    /// means success and triggers a table refresh. Any other reply has its first two characters
    /// removed and is shown, so "1:Bad key" appears as "Bad key".
    /// </summary>
    void SubmitCNCallback(System.Object sender, UploadValuesCompletedEventArgs e)
    {
        submitting = false;
        if (e.Error != null)
        {
            Debug.Log("WWW Error: " + e.Error.Message);
            pendingNotifyMessage = "Error: " + e.Error.Message;
            FileManager.RemoveLastCNKey ();
        }
        else
        {
            string result = System.Text.Encoding.ASCII.GetString(e.Result);
            result = result.Trim();
            if (result.StartsWith("0")){
                pendingNotifyMessage = "Submitted!";
                pendingRefreshKeyTable = true;
            }else{
                pendingNotifyMessage = result.Substring(2);
                FileManager.RemoveLastCNKey ();
            }
        }
    }

}
