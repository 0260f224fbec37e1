// Stand-in for Unity's WWW and WWWForm: a form-urlencoded HTTP POST sent through System.Net.WebRequest.Create (so
// prefixes registered with WebRequest.RegisterPrefix apply) on a worker thread; isDone turns true when the reply is in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	public sealed class WWWForm {
		readonly List<string> fields = new List<string>();

		public void AddField(string fieldName, string value) {
			fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value ?? ""));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		/// <summary>The encoded body: name=value pairs joined by '&'.</summary>
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
	}

	public sealed class WWW : IDisposable {
		volatile bool finished;
		byte[] body = new byte[0];
		string err;

		public WWW(string url, WWWForm form) {
			this.url = url;
			byte[] post = form.data;
			Task.Run(() => Send(post));
		}

		public string url { get; }
		public bool isDone => finished;

		/// <summary>The reply body (empty until done, or when nothing came back).</summary>
		public byte[] bytes => finished ? body : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);

		/// <summary>Null on success, else the failure message.</summary>
		public string error => finished ? err : null;

		void Send(byte[] post) {
			try {
				WebRequest req = WebRequest.Create(url);
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";
				using (Stream s = req.GetRequestStream()) s.Write(post, 0, post.Length);
				using (WebResponse resp = req.GetResponse()) body = ReadAll(resp);
			} catch (WebException e) {
				err = e.Message;
				if (e.Response != null) using (WebResponse resp = e.Response) body = ReadAll(resp);
			} catch (Exception e) {
				err = e.Message;
			}
			finished = true;
		}

		static byte[] ReadAll(WebResponse resp) {
			using (Stream s = resp.GetResponseStream()) {
				MemoryStream ms = new MemoryStream();
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}

		public void Dispose() { }
	}
}
