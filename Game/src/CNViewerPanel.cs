/*
 * Pages through corporations from the server, in random order by default, and fills a fixed set of
 * rows. Setting currentPage requests rows.Length records at offset page*rows.Length. The reply
 * text is stored in newData, and Update parses it on a later frame. Rows without data are blanked.
 * Only one query runs at a time, and a page change made meanwhile is requested again after the
 * reply is shown.
 */
using UnityEngine;
using System.Xml;
using System.Net;
using System.Collections.Specialized;
using System;
using System.Text;

public class CNViewerPanel : MonoBehaviour {
	public UnityEngine.UI.Text currentPageText;
	public CNRandRow[] rows;
	public GameObject loadingPanel;
	public GameObject rowsGameObject;
	private int _currentPage;
	/// <summary>
	/// Setting the page also updates the one-based label and starts a query, e.g. page 2 with 5
	/// rows shows "3" and asks for count 5, offset 10.
	/// </summary>
	private int currentPage{
		get{return _currentPage;}
		set{
			_currentPage=value;
			currentPageText.text=(_currentPage+1).ToString();
			QueryCN(rows.Length, _currentPage*rows.Length);
		}
	}
	private int randSeed;
	private bool queryAgain;
	private int totalRecords;
	private string newData;
	/// <summary>
	/// True from sending a query until its callback runs; Update mirrors it onto the loading panel.
	/// </summary>
	private bool _queryPending;
	private bool queryPending{
		get{return _queryPending;}
		set{
			_queryPending=value;
		}
	}

	/// <summary>
	/// 1024 transparent pixels, matching the 32x32 textures created in Awake, used to blank unused
	/// rows.
	/// </summary>
	private static Color32[] blankTextureData;
	private bool randOrder=true;

	void Awake(){
		for(int i=0; i<rows.Length; i++){
			Texture2D texture=new Texture2D(32,32);
			texture.filterMode=FilterMode.Point;
			rows[i].image.texture=texture;
		}
		if(blankTextureData==null){
			blankTextureData=new Color32[1024];
			for(int i=0; i<1024; i++){
				blankTextureData[i]=new Color32(0,0,0,0);
			}
		}
	}

	void OnEnable(){
		// A new seed gives a new random ordering, and it is sent only while randOrder is on.
		GetRandomSeed();
		currentPage=0;
	}

	public void OnLeft(){
		if(currentPage>0){
			currentPage--;
		}
	}

	public void OnRight(){
		// Rounds up so a partial last page counts, e.g. 11 records over 5 rows gives 3 pages, so
		// the last index is 2; with 0 records no move happens.
		int maxPages=(int)Mathf.Ceil((float)totalRecords/rows.Length);
		if(currentPage < maxPages-1){
			currentPage++;
		}
	}

	public void OnRandomToggle(bool val){
		randOrder=val;
		GetRandomSeed();
		currentPage=0;		
	}

	public void OnRandomize(){
		GetRandomSeed();
		currentPage=0;
	}

	private void GetRandomSeed(){
		randSeed=(int)(UnityEngine.Random.value*Int32.MaxValue);
	}
	
	void Update () {
		if(loadingPanel.activeSelf!=queryPending)
			loadingPanel.SetActive(queryPending);

		if(newData!=null){
			if(!rowsGameObject.activeSelf){
				rowsGameObject.SetActive(true);
			}
			// Counts filled rows. If parsing throws partway, rows already filled keep their data
			// and the rest are blanked below.
			int row=0;
			try{
				XmlDocument xmlDoc=new XmlDocument();
				xmlDoc.XmlResolver=null;
				xmlDoc.LoadXml(newData);
				XmlNode root=xmlDoc.SelectSingleNode("/d");
				foreach(XmlNode node in root.ChildNodes){
					if(node.Name=="cn"){
						string cnName=XMLHelper.ReadStringNode(node, "name");
						string cnCEO=XMLHelper.ReadStringNode(node, "ceo");
						string logoData=XMLHelper.ReadStringNode(node, "logo");
						rows[row].text.text=cnName;
						rows[row].ceoText.text=cnCEO;
						(rows[row].image.texture as Texture2D).LoadImage(Convert.FromBase64String(logoData));
						(rows[row].image.texture as Texture2D).Apply();
						row++;
					}
					else if(node.Name=="meta"){
						// The meta node carries the total record count that OnRight uses to limit
						// paging.
						totalRecords=XMLHelper.ReadIntNode(node,"r");
					}
				}
			}
			catch (Exception e){
				Debug.Log(e.Message+ "\r\n"+e.StackTrace);
			}
			for(; row<rows.Length; row++){
				rows[row].text.text=String.Empty;
				rows[row].ceoText.text=String.Empty;
				(rows[row].image.texture as Texture2D).SetPixels32(blankTextureData);
				(rows[row].image.texture as Texture2D).Apply();				
			}
			newData=null;
			// Re-assigning the same page through the setter sends the deferred query for the page
			// chosen while busy.
			if(queryAgain){
				queryAgain=false;
				currentPage=_currentPage;
			}
		}
	}

	private void QueryCN(int count, int offset){
		// A page change made while a query is pending is sent once that query's reply is shown.
		if(queryPending){
			queryAgain=true;
			return;
		}
		queryPending=true;
		WebClient client = new WebClient();
		client.UploadValuesCompleted += new UploadValuesCompletedEventHandler(QueryCNCallback);
		
		NameValueCollection nameValueCollection = new NameValueCollection();
		nameValueCollection.Add("count", count.ToString());
		nameValueCollection.Add("offset", offset.ToString());
		if(randOrder){
			nameValueCollection.Add("randSeed", randSeed.ToString());
		}
		client.UploadValuesAsync(new System.Uri("http://game-server.example/particlefleet/queryCN.php") , "POST", nameValueCollection);
	}

	/// <summary>
	/// Requests count random records with no paging; a call made while a query is pending is
	/// dropped, not deferred.
	/// </summary>
	private void RandQueryCN(int count){
		if(queryPending) return;
		queryPending=true;
		WebClient client = new WebClient();
		client.UploadValuesCompleted += new UploadValuesCompletedEventHandler(QueryCNCallback);
		
		NameValueCollection nameValueCollection = new NameValueCollection();
		nameValueCollection.Add("rand", count.ToString());
		client.UploadValuesAsync(new System.Uri("http://game-server.example/particlefleet/queryCN.php") , "POST", nameValueCollection);
	}

	private void QueryCNCallback(object sender, UploadValuesCompletedEventArgs e){
		// Clearing the flag here lets a deferred query be sent once Update has handled this reply.
		queryPending=false;
		if (e.Error != null) {
			Debug.Log("WWW Error: "+e.Error.Message);
			// An empty root element makes Update blank every row instead of showing stale data.
			newData="<d></d>";
		}
		else{
			newData=System.Text.Encoding.ASCII.GetString(e.Result);
		}
	}
}
