// Stand-in for the game's web servers: the corporate-name service (queryCN.php, submitCN.php), the ship upload service
// (uploadship.php, updateship.php) and the online ship list (queryShips.php). A plain HTTP server on the loopback address
// that does the work on what it is sent and keeps its records in memory (and, when given one, in a JSON file).
// Requests are told apart by the file name of the request path only.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;
using System.Xml.Linq;

public class GameServer {
	public const string RC4_KEY = "RC4_KEY_PLACEHOLDER";
	/// <summary>Hosts the game's code names; RedirectHosts points them, over http and https, at a server.</summary>
	public static readonly string[] HOSTS = { "fleetgame.example", "game-server.example", "shipexchange.example", "daltador.example" };
	/// <summary>queryShips.php module filter fields, in the order of the 14 module counts of the upload header.</summary>
	static readonly string[] MODULE_FILTERS = { "engineFilter", "latheFilter", "laserFilter", "cannonFilter", "missileFilter",
		"pbeamFilter", "tankFilter", "portFilter", "dischargerFilter", "guppyFilter", "shieldFilter", "fightersFilter",
		"grabberFilter", "mk7Filter" };

	public class Corporation {
		public string key;
		public string name;
		public string ceo;
		public string logo;
	}

	public class Ship {
		public int id;
		public int ts;
		public string gameKey;
		public string rguid;
		public string name;
		public string author;
		public string citgKeyHash;
		public string email;
		public int width;
		public int height;
		public string desc;
		public int[] moduleCounts;
		public byte[] thumbnail;
		public byte[] data;
	}

	class Store {
		public List<Corporation> corporations = new List<Corporation>();
		public List<Ship> ships = new List<Ship>();
		public int nextShipId = 1;
	}

	static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
	static readonly LoopbackRedirect redirect = new LoopbackRedirect();
	static bool prefixesRegistered;

	Store store = new Store();
	string dataFile;
	HttpListener listener;
	Thread thread;
	public string baseUrl;

	/// <summary>dataFile: optional JSON file read now (when it exists) and rewritten after every change.</summary>
	public GameServer(string dataFile = null) {
		this.dataFile = dataFile;
		if (dataFile != null && File.Exists(dataFile))
			store = JsonSerializer.Deserialize<Store>(File.ReadAllText(dataFile), jsonOptions);
	}

	/// <summary>Starts serving on 127.0.0.1 (port 0 = any free port) and returns the base URL, e.g. http://127.0.0.1:5000.</summary>
	public string Start(int port = 0) {
		if (port == 0) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		baseUrl = "http://127.0.0.1:" + port;
		listener = new HttpListener();
		listener.Prefixes.Add(baseUrl + "/");
		listener.Start();
		thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
		return baseUrl;
	}

	public void Stop() {
		if (listener == null)
			return;
		listener.Close();
		thread.Join();
		listener = null;
	}

	/// <summary>Registers a corporation under a corporate-name key (the host's act; the server never registers one itself).</summary>
	public void RegisterCorporation(string cnKey, string name, string ceo, string logoB64) {
		lock (store) {
			Corporation c = FindCorporation(cnKey);
			if (c == null) {
				c = new Corporation { key = NormalKey(cnKey) };
				store.corporations.Add(c);
			}
			c.name = name;
			c.ceo = ceo;
			c.logo = logoB64;
			Save();
		}
	}

	public Corporation[] GetCorporations() {
		lock (store)
			return store.corporations.ToArray();
	}

	public Ship[] GetShips() {
		lock (store)
			return store.ships.ToArray();
	}

	/// <summary>Points the game's hosts (HOSTS, http and https) at the server at baseUrl for every WebRequest made in
	/// this process (WebClient and WWW create theirs through WebRequest.Create). A later call moves them to another server.</summary>
	public static void RedirectHosts(string baseUrl) {
		lock (redirect) {
			redirect.target = baseUrl.TrimEnd('/');
			if (prefixesRegistered)
				return;
			foreach (string host in HOSTS) {
				WebRequest.RegisterPrefix("http://" + host + "/", redirect);
				WebRequest.RegisterPrefix("https://" + host + "/", redirect);
			}
			prefixesRegistered = true;
		}
	}

	/// <summary>MD5 of the UTF-8 of the upper-cased key, lower-case hex: the key hash queryCN.php's keyhash form looks up.</summary>
	public static string KeyHash(string cnKey) {
		return Md5Hex(Encoding.UTF8.GetBytes(NormalKey(cnKey)));
	}

	// Serving

	void Serve() {
		while (true) {
			HttpListenerContext context;
			try {
				context = listener.GetContext();
			} catch (Exception) {
				return;
			}
			try {
				MemoryStream body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);
				byte[] reply;
				lock (store)
					reply = Handle(Path.GetFileName(context.Request.Url.AbsolutePath), body.ToArray());
				if (reply == null) {
					context.Response.StatusCode = 404;
					reply = new byte[0];
				}
				context.Response.ContentLength64 = reply.Length;
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			} catch (Exception e) {
				Console.Error.WriteLine(e);
				context.Response.Abort();
			}
		}
	}

	byte[] Handle(string fileName, byte[] body) {
		switch (fileName) {
		case "queryCN.php":
			return Encoding.UTF8.GetBytes(QueryCN(ReadForm(body)));
		case "submitCN.php":
			return Encoding.UTF8.GetBytes(SubmitCN(ReadForm(body)));
		case "uploadship.php":
			return Encoding.UTF8.GetBytes(UploadShip(body, false));
		case "updateship.php":
			return Encoding.UTF8.GetBytes(UploadShip(body, true));
		case "queryShips.php":
			return Gzip(QueryShips(ReadForm(body)));
		}
		return null;
	}

	static NameValueCollection ReadForm(byte[] body) {
		return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
	}

	// queryCN.php: cnkey → <cn> of that key; keyhash → <cn> of the key with that hash;
	// count+offset(+randSeed) → <d> with a page of <cn> and <meta><r>total</r></meta>. Failures: "1 " + why.

	string QueryCN(NameValueCollection form) {
		if (form["cnkey"] != null) {
			Corporation c = FindCorporation(form["cnkey"]);
			return c == null ? "1 Unknown corporate name key." : CNElement(c).ToString(SaveOptions.DisableFormatting);
		}
		if (form["keyhash"] != null) {
			string hash = form["keyhash"].Trim().ToLowerInvariant();
			Corporation c = store.corporations.Find(x => KeyHash(x.key) == hash);
			return c == null ? "1 Unknown key hash." : CNElement(c).ToString(SaveOptions.DisableFormatting);
		}
		int count, offset, seed = 0;
		if (!int.TryParse(form["count"], out count) || !int.TryParse(form["offset"], out offset) || count < 0 || offset < 0
			|| (form["randSeed"] != null && !int.TryParse(form["randSeed"], out seed)))
			return "1 Invalid query.";
		List<Corporation> order = new List<Corporation>(store.corporations);
		if (form["randSeed"] != null) {
			// Fisher-Yates with a generator seeded by randSeed: the same seed gives the same order.
			Random random = new Random(seed);
			for (int i = order.Count - 1; i > 0; i--) {
				int j = random.Next(i + 1);
				Corporation t = order[i];
				order[i] = order[j];
				order[j] = t;
			}
		}
		XElement d = new XElement("d");
		for (int i = offset; i < order.Count && i < (long)offset + count; i++)
			d.Add(CNElement(order[i]));
		d.Add(new XElement("meta", new XElement("r", order.Count)));
		return d.ToString(SaveOptions.DisableFormatting);
	}

	static XElement CNElement(Corporation c) {
		return new XElement("cn", new XElement("name", c.name), new XElement("ceo", c.ceo), new XElement("logo", c.logo));
	}

	// submitCN.php: cndata = hex of RC4("gamekey\ncnkey\nlogoB64\ncorporation\nceo\n(1|0)\n" + MD5hex of that).
	// Updates a registered key's record, given a game key of 7–256 characters → "0 Submitted"; otherwise "1 " + why.

	string SubmitCN(NameValueCollection form) {
		byte[] cipher;
		try {
			cipher = Convert.FromHexString(form["cndata"] ?? string.Empty);
		} catch (FormatException) {
			return "1 Invalid data.";
		}
		string text = Encoding.UTF8.GetString(RC4(Encoding.UTF8.GetBytes(RC4_KEY), cipher));
		int cut = text.LastIndexOf('\n');
		string[] fields = text.Substring(0, cut + 1).Split('\n');
		if (cut < 0 || fields.Length != 7)
			return "1 Invalid data.";
		if (Md5Hex(Encoding.UTF8.GetBytes(text.Substring(0, cut + 1))) != text.Substring(cut + 1).Trim().ToLowerInvariant())
			return "1 Data check failed.";
		if (!IsGameKey(fields[0]))
			return "1 Invalid Game Key";
		Corporation c = FindCorporation(fields[1]);
		if (c == null) {
			if (fields[5] == "1")
				return "1 New corporate names cannot be registered on this server.";
			return "1 Unknown corporate name key.";
		}
		c.logo = fields[2];
		c.name = fields[3];
		c.ceo = fields[4];
		Save();
		return "0 Submitted";
	}

	// uploadship.php / updateship.php: body = [int32 LE header length][UTF-8 header][int32 LE PNG length][PNG][ship NBT];
	// header lines: key, MD5(ship), RGUID, name, author, CITG hash, email, w, h, Base64(desc), [replace ID], 14 module counts.
	// Stores the ship (update: replaces the one with that ID) → "0 <id>"; otherwise "1 " + why.

	string UploadShip(byte[] body, bool update) {
		int headerLength = body.Length >= 4 ? BinaryPrimitives.ReadInt32LittleEndian(body) : -1;
		if (headerLength < 0 || body.Length < 8L + headerLength)
			return "1 Malformed upload.";
		int pngLength = BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(4 + headerLength));
		if (pngLength < 0 || body.Length < 8L + headerLength + pngLength)
			return "1 Malformed upload.";
		string[] lines = Encoding.UTF8.GetString(body, 4, headerLength).Split('\n');
		if (lines.Length != (update ? 25 : 24))
			return "1 Malformed ship header.";
		byte[] thumbnail = body.AsSpan(8 + headerLength, pngLength).ToArray();
		byte[] data = body.AsSpan(8 + headerLength + pngLength).ToArray();

		string gameKey = lines[0];
		if (!IsGameKey(gameKey))
			return "1 Invalid Game Key";
		if (Md5Hex(data) != lines[1].Trim().ToLowerInvariant())
			return "1 Ship data check failed.";
		int width, height, replaceID = -1;
		byte[] desc;
		int[] counts = new int[14];
		int first = update ? 11 : 10;
		bool ok = int.TryParse(lines[7], out width) & int.TryParse(lines[8], out height);
		try {
			desc = Convert.FromBase64String(lines[9]);
		} catch (FormatException) {
			return "1 Malformed ship header.";
		}
		if (update)
			ok &= int.TryParse(lines[10], out replaceID);
		for (int i = 0; i < 14; i++)
			ok &= int.TryParse(lines[first + i], out counts[i]);
		if (!ok)
			return "1 Malformed ship header.";

		Ship ship;
		if (update) {
			ship = store.ships.Find(s => s.id == replaceID);
			if (ship == null)
				return "1 No ship with ID " + replaceID + ".";
		} else {
			ship = new Ship { id = store.nextShipId++ };
			store.ships.Add(ship);
		}
		ship.ts = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		ship.gameKey = gameKey;
		ship.rguid = lines[2];
		ship.name = lines[3];
		ship.author = lines[4];
		ship.citgKeyHash = lines[5];
		ship.email = lines[6];
		ship.width = width;
		ship.height = height;
		ship.desc = Encoding.UTF8.GetString(desc);
		ship.moduleCounts = counts;
		ship.thumbnail = thumbnail;
		ship.data = data;
		Save();
		return "0 " + ship.id;
	}

	// queryShips.php (query=shiplist; the hash of the game key is not used): the stored ships in ID order from idStart (when given), whose name or author contains textFilter,
	// whose size (hull width × height) is > minSizeFilter and ≤ maxSizeFilter, and that have at least one module of each
	// type whose filter is 1; page `page` of `pageSize`. Reply (GZip): <d><s><i>id</i><t>unix time</t><p>topic (0)</p>
	// <d>Base64 ship NBT</d></s>*</d>, or "2 " + why.

	string QueryShips(NameValueCollection form) {
		int page, pageSize, idStart = int.MinValue, minSize = -1, maxSize = int.MaxValue;
		string idText = (form["idStart"] ?? string.Empty).Trim();
		string textFilter = (form["textFilter"] ?? string.Empty).Trim();
		if (form["query"] != "shiplist")
			return "2 Unknown query.";
		if (!int.TryParse(form["page"], out page) || !int.TryParse(form["pageSize"], out pageSize) || page < 0 || pageSize < 0
			|| (idText != string.Empty && !int.TryParse(idText, out idStart))
			|| (form["minSizeFilter"] != null && !int.TryParse(form["minSizeFilter"], out minSize))
			|| (form["maxSizeFilter"] != null && !int.TryParse(form["maxSizeFilter"], out maxSize)))
			return "2 Invalid query.";
		List<Ship> found = new List<Ship>();
		foreach (Ship s in store.ships) {
			long size = (long)s.width * s.height;
			bool keep = s.id >= idStart && size > minSize && size <= maxSize;
			if (textFilter != string.Empty)
				keep &= s.name.Contains(textFilter, StringComparison.OrdinalIgnoreCase)
					|| s.author.Contains(textFilter, StringComparison.OrdinalIgnoreCase);
			for (int i = 0; i < MODULE_FILTERS.Length; i++)
				if (form[MODULE_FILTERS[i]] == "1")
					keep &= s.moduleCounts[i] > 0;
			if (keep)
				found.Add(s);
		}
		found.Sort((a, b) => a.id.CompareTo(b.id));
		XElement d = new XElement("d");
		for (long i = (long)page * pageSize; i < found.Count && i < (long)(page + 1) * pageSize; i++) {
			Ship s = found[(int)i];
			d.Add(new XElement("s", new XElement("i", s.id), new XElement("t", s.ts), new XElement("p", 0),
				new XElement("d", Convert.ToBase64String(s.data))));
		}
		return d.ToString(SaveOptions.DisableFormatting);
	}

	// Helpers

	/// <summary>The game key rule of the ship upload and the CN edit: 7–256 characters.</summary>
	static bool IsGameKey(string key) => key.Length >= 7 && key.Length <= 256;

	static string NormalKey(string key) {
		return key.Trim().ToUpperInvariant();
	}

	Corporation FindCorporation(string cnKey) {
		string key = NormalKey(cnKey);
		return store.corporations.Find(c => c.key == key);
	}

	void Save() {
		if (dataFile != null)
			File.WriteAllText(dataFile, JsonSerializer.Serialize(store, jsonOptions));
	}

	static string Md5Hex(byte[] data) {
		return Convert.ToHexStringLower(MD5.HashData(data));
	}

	static byte[] Gzip(string text) {
		MemoryStream output = new MemoryStream();
		using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
			gzip.Write(Encoding.UTF8.GetBytes(text));
		return output.ToArray();
	}

	/// <summary>Standard RC4 (key scheduling, then the keystream XORed over the data); it both encrypts and decrypts.</summary>
	static byte[] RC4(byte[] key, byte[] data) {
		byte[] s = new byte[256];
		for (int i = 0; i < 256; i++)
			s[i] = (byte)i;
		for (int i = 0, j = 0; i < 256; i++) {
			j = (j + s[i] + key[i % key.Length]) & 255;
			(s[i], s[j]) = (s[j], s[i]);
		}
		byte[] result = new byte[data.Length];
		for (int n = 0, i = 0, j = 0; n < data.Length; n++) {
			i = (i + 1) & 255;
			j = (j + s[i]) & 255;
			(s[i], s[j]) = (s[j], s[i]);
			result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
		}
		return result;
	}
}
