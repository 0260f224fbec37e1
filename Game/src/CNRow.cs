/*
 * Shows one corporation row fetched by key and lets it be opened for editing once loaded. Init
 * hides the edit button and posts the key to the server. The asynchronous reply only fills pending
 * fields: name, CEO, base64 logo and an enable-editing flag. Update copies each pending value into
 * the UI and clears it, so each value is applied once.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections.Specialized;
using System.Xml;

public class CNRow : MonoBehaviour {
	public UnityEngine.UI.RawImage image;
	public UnityEngine.UI.Text text;
	public UnityEngine.UI.Text ceoText;
	public UnityEngine.UI.Button editButton;
	private string key;
	private CNPanel cnpanel;
	private string logoData;
	private string nameData;
	private string ceoData;
	private bool enableEditing;

	public void Init(CNPanel cnpanel, string key){
		this.cnpanel=cnpanel;
		this.key=key;
		editButton.gameObject.SetActive(false);
		QueryCN(key);
	}

	/// <summary>
	/// Consumes the values set by QueryCNCallback; a null field means nothing new has arrived.
	/// </summary>
	void Update(){
		if(nameData!=null){
			text.text=nameData;
			nameData=null;
		}
		if(ceoData!=null){
			ceoText.text=ceoData;
			ceoData=null;
		}
		// An empty logo string is skipped, so the image keeps its current texture.
		if(logoData!=null && logoData!=string.Empty){
			// The 2x2 size is only a starting size, because LoadImage resizes the texture to the
			// decoded image.
			Texture2D texture=new Texture2D(2,2);
			texture.LoadImage(Convert.FromBase64String(logoData));
			texture.filterMode=FilterMode.Point;
			image.texture=texture;
			logoData=null;
		}
		// Set only after a successful parse, so an error reply leaves the edit button hidden.
		if(enableEditing){
			enableEditing=false;
			editButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Sends the row's current key, texts and logo pixels to the panel's editor; the image texture
	/// must be a Texture2D for GetPixels32.
	/// </summary>
	public void OnEdit(){
		Texture2D texture=image.texture as Texture2D;
		Color32[] pixels=texture.GetPixels32();
		cnpanel.EditCorporation(key, text.text, ceoText.text, pixels);
	}

	private void QueryCN(string cnkey){
		WebClient client = new WebClient();
		client.UploadValuesCompleted += new UploadValuesCompletedEventHandler(QueryCNCallback);
		
		NameValueCollection nameValueCollection = new NameValueCollection();
		nameValueCollection.Add("cnkey", cnkey);
		
		client.UploadValuesAsync(new System.Uri("https://game-server.example/particlefleet/queryCN.php") , "POST", nameValueCollection);
	}
	
	/// <summary>
	/// Writes only to the pending fields that Update reads, and touches no UI here. On a transport
	/// error or an unparsable reply, it shows an error text in place of the name and an empty CEO.
	/// </summary>
	private void QueryCNCallback(object sender, UploadValuesCompletedEventArgs e){
		if (e.Error != null) {
			Debug.Log("WWW Error: "+e.Error.Message);
			nameData="Query Error. Try again later";
			ceoData=string.Empty;
		}
		else{
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.XmlResolver=null;
			string responseText=System.Text.Encoding.ASCII.GetString(e.Result);
			try{
				xmlDoc.LoadXml(responseText);
				XmlNode root;
				
				root= xmlDoc.SelectSingleNode("/cn");
				nameData=XMLHelper.ReadStringNode(root, "name");
				ceoData=XMLHelper.ReadStringNode(root, "ceo");
				logoData=XMLHelper.ReadStringNode(root, "logo");
				enableEditing=true;
			}
			catch(Exception){
				nameData="Error";
				ceoData=string.Empty;
			}
		}

	}
}
