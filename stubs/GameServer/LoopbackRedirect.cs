// Stand-in for the name service of the game's server hosts: a web-request creator registered for their URL prefixes
// that sends each request to the stand-in GameServer on the loopback address instead, keeping the path.
using System;
using System.Net;

class LoopbackRedirect : IWebRequestCreate {
	/// <summary>Base URL of the server the requests go to, e.g. http://127.0.0.1:5000 (no trailing slash).</summary>
	public string target;

	public WebRequest Create(Uri uri) {
		HttpWebRequest request = WebRequest.CreateHttp(target + uri.PathAndQuery);
		request.Proxy = null;
		return request;
	}
}
