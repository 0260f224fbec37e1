/*
 * Looks up corporation details for a key hash over HTTP and raises onRetrieved with the name, the
 * CEO and the logo string. QueryCN either answers from the cache or queues the hash. Update runs
 * ParseData and then ProcessQueue every frame. ProcessQueue starts one POST at a time, and its
 * completion callback only stores the response text and clears queryPending. The next Update
 * parses that text, so parsing and event calls stay in Update.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Collections.Specialized;
using System.Text;
using System.Xml;

public class CITGRetriever : MonoBehaviour {

    /// <summary>
    /// When set, parsed results are kept per key hash, and later QueryCN calls replay them at once
    /// without a request.
    /// </summary>
    public bool cacheResults = false;
    /// <summary>
    /// When false, QueryCN drops a new hash while any hash still waits in the queue; a request
    /// already sent does not count.
    /// </summary>
    public bool queueRequests = false;

    [System.Serializable]
    public class RetrievedEvent: UnityEvent<string, string, string> {}
    [UnityEngine.SerializeField]
    private RetrievedEvent onRetrieved = new RetrievedEvent();

    private Dictionary<string, Tuple<string, string, string>> cachedResults = new Dictionary<string, Tuple<string, string, string>>();
    private Queue<string> queryQueue = new Queue<string>();
    /// <summary>
    /// True from sending a request until its completion callback runs.
    /// </summary>
    private bool queryPending = false;
    string currentKeyHash;
    /// <summary>
    /// Non-null while a response waits to be parsed, and ProcessQueue will not start another
    /// request until ParseData clears it.
    /// </summary>
    string newData;

    void Update () {
        ParseData ();
        ProcessQueue();
    }

    void ProcessQueue(){
        if (queryPending || newData != null)
            return;
        if (queryQueue.Count > 0) {
            string keyhash = queryQueue.Dequeue ();
            newData = null;
            queryPending = true;
            currentKeyHash = keyhash;
            WebClient client = new WebClient ();
            client.UploadValuesCompleted += QueryCNCallback;

            NameValueCollection nvc = new NameValueCollection();
            nvc.Add ("keyhash", keyhash);
            client.UploadValuesAsync (new Uri ("http://fleetgame.example/particlefleet/queryCN.php"), "POST", nvc);
        }
    }

    public void QueryCN(string keyhash) {
        if (keyhash == null || keyhash == string.Empty)
            return;
        if (cacheResults && cachedResults.ContainsKey (keyhash)) {
            if (onRetrieved != null) {
                Tuple<string,string,string> cached = cachedResults [keyhash];
                onRetrieved.Invoke (cached.Item1, cached.Item2, cached.Item3);
            }
            return;
        }
        if (!queueRequests && queryQueue.Count > 0) {
            return;
        }
        queryQueue.Enqueue (keyhash);
    }

    void QueryCNCallback(System.Object sender, UploadValuesCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            Debug.Log("WWW Error: " + e.Error.Message);
            // Any error is replaced by a small XML string, so ParseData still runs and clears the
            // state for the next request.
            newData = "<d></d>";
        }
        else
        {
            newData = Encoding.ASCII.GetString(e.Result);
        }
        queryPending = false;
    }

    void ParseData(){
        if (this.newData != null) {
            try {
                XmlDocument doc = new XmlDocument ();
                // With no resolver, the parser does not fetch external resources named in the
                // response.
                doc.XmlResolver = null;
                doc.LoadXml (this.newData);
                XmlNode node = doc.SelectSingleNode ("/cn");
                string name = XMLHelper.ReadStringNode (node, "name");
                string ceo = XMLHelper.ReadStringNode (node, "ceo");
                string logoBase64 = XMLHelper.ReadStringNode (node, "logo");
                if (cacheResults) {
                    cachedResults [currentKeyHash] = new Tuple<string, string, string> (name, ceo, logoBase64);
                }
                // The event fires only when no further hashes are waiting, so with queueRequests
                // set, earlier results in a batch are only cached.
                if (onRetrieved != null && queryQueue.Count == 0) {
                    onRetrieved.Invoke (name, ceo, logoBase64);
                }
            } catch (Exception e) {
                Debug.Log (e.Message + "\r\n" + e.StackTrace);
            }
            // Cleared even when parsing throws, so a bad response cannot stall the queue.
            newData = null;
            currentKeyHash = null;
        }
    }

}
