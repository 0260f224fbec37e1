/*
 * Exercises the corporate-name panel and editor, the corporation viewer, the CITG lookup on the
 * ship info panel, ship upload and the online ship browser against a local GameServer that each
 * test starts afresh. The constructor resets the engine host, starts the server, points the game's
 * hosts at it, writes a game key file and deletes the CN key file, so every test begins with a
 * game key and no CN keys. Dispose stops the server and deletes both files. Scene helpers build
 * components whose empty fields are filled by reflection. WaitFor pumps engine frames until
 * asynchronous web replies have been applied.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>CN panel, CN viewer, CITG, ship upload and the online ship list against the stand-in server. Each test places
/// its own game key and CN keys and registers its corporations on the server.</summary>
public class OnlineTests : IDisposable {
	/// <summary>
	/// CN keys the tests register on the server; KEY2 is used either as a second corporation or as
	/// a key written straight into the key file.
	/// </summary>
	const string KEY = "CNKEY-0001", KEY2 = "CNKEY-0002";
	static readonly string GAME_KEY_FILE = FileManager.GetAppDataDir() + "GameKey.txt";
	static readonly string CN_KEYS_FILE = FileManager.GetAppDataDir() + "CNKeys.txt";
	/// <summary>
	/// Not readonly because one test replaces the server mid-test to get a server that holds no
	/// records.
	/// </summary>
	GameServer server = new GameServer();

	public OnlineTests() {
		EngineHost.Reset();
		// The value returned by Start is what RedirectHosts needs to send the game's requests to
		// this server instance.
		GameServer.RedirectHosts(server.Start(0));
		Directory.CreateDirectory(FileManager.GetAppDataDir());
		File.WriteAllText(GAME_KEY_FILE, "GAMEKEY-TEST-0001\n");
		File.Delete(CN_KEYS_FILE);
		// Reloads the static settings from the files just written, so values an earlier test left
		// in memory don't carry over.
		GameSettings.Read();
	}

	public void Dispose() {
		server.Stop();
		File.Delete(GAME_KEY_FILE);
		File.Delete(CN_KEYS_FILE);
	}

	// Scene building

	static GameObject Obj(string name, GameObject parent = null, bool active = true) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null)
			go.transform.SetParent(parent.transform);
		// Panels are built inactive so the test can wire their fields before they are first shown.
		go.SetActive(active);
		return go;
	}

	/// <summary>Gives each unset public GameObject, Transform or UI field a child object of that kind, as a scene does.</summary>
	static T Wire<T>(T c) where T : Component {
		// Only public fields are visited, and fields already set are kept. Callers must therefore
		// assign prefabs and sub-panels before calling Wire, or Wire would give them a plain child
		// instead.
		foreach (FieldInfo f in c.GetType().GetFields()) {
			if (f.GetValue(c) != null)
				continue;
			if (f.FieldType == typeof(GameObject))
				f.SetValue(c, Obj(f.Name, c.gameObject));
			else if (f.FieldType == typeof(Transform))
				f.SetValue(c, Obj(f.Name, c.gameObject).transform);
			else if (f.FieldType.Namespace == "UnityEngine.UI")
				f.SetValue(c, Obj(f.Name, c.gameObject).AddComponent(f.FieldType));
		}
		return c;
	}

	static void WaitFor(Func<bool> done) {
		// Polls at most 500 times, sleeping 10 ms and running one engine frame each time, so
		// replies on other threads get applied. That is roughly five seconds before giving up.
		for (int i = 0; i < 500 && !done(); i++) {
			Thread.Sleep(10);
			EngineHost.Frame();
		}
		// Re-checks after the loop so a timeout fails the test with an assertion instead of
		// returning silently.
		Assert.True(done());
	}

	static void Click() {
		// Press and release are split across two frames so code that reads the button going down,
		// and then up, sees both edges.
		Input.SetMouseButton(0, true);
		EngineHost.Frame();
		Input.SetMouseButton(0, false);
		EngineHost.Frame();
	}

	static byte[] Png(Color c, int w = 32, int h = 32) {
		Texture2D t = new Texture2D(w, h);
		// Fills every pixel with one colour. For the default 32x32 that is 1024 copies.
		t.SetPixels(Enumerable.Repeat(c, w * h).ToArray());
		return t.EncodeToPNG();
	}

	static string Logo(Color c) => Convert.ToBase64String(Png(c));

	static CNPanel BuildCNPanel() {
		MainMenu menu = Obj("MainMenu").AddComponent<MainMenu>();
		CNPanel panel = Obj("CNPanel", null, false).AddComponent<CNPanel>();
		// The row prefab and each sub-panel are assigned before Wire(panel) at the end, so Wire
		// keeps them instead of replacing them.
		panel.cnrowPrefab = Obj("CNRow");
		Wire(panel.cnrowPrefab.AddComponent<CNRow>());
		panel.mainMenu = menu;
		panel.notifyPanel = Wire(Obj("Notify", panel.gameObject, false).AddComponent<NotifyPanel>());
		panel.defaultCorpIcon = new Texture2D(32, 32);
		panel.editorPanel = Obj("CNEditor", panel.gameObject, false).AddComponent<CNEditor>();
		panel.editorPanel.cnpanel = panel;
		panel.editorPanel.colorPicker = Obj("ColorPicker", panel.editorPanel.gameObject, false).AddComponent<ColorPicker>();
		// Wire creates the editor's RawImage first; the logo texture can only be set on it
		// afterwards.
		Wire(panel.editorPanel).corpLogo.texture = new Texture2D(32, 32);
		menu.cnPanel = Wire(panel);
		return panel;
	}

	/// <summary>Acme registered under KEY, the player holding KEY, and the CN panel built.</summary>
	CNPanel AcmePanel() {
		// The corporation is registered before the key is saved and the panel built, so the first
		// row's fetch finds the record.
		server.RegisterCorporation(KEY, "Acme", "Bob", Logo(Color.blue));
		FileManager.SaveCNKey(KEY);
		return BuildCNPanel();
	}

	/// <summary>Opens the panel and waits for the first row to have fetched its corporation.</summary>
	static CNRow OpenRow(CNPanel panel) {
		panel.mainMenu.ShowCorporateName(true);
		CNRow row = null;
		// The edit button turning active marks the row's fetch as done. The lambda reassigns row
		// on every poll, so the row returned is the one that met the condition.
		WaitFor(() => (row = panel.rowContainer.GetComponentInChildren<CNRow>()) != null && row.editButton.gameObject.activeSelf);
		return row;
	}

	/// <summary>The editor with a Ship0 design named name by designer; module sprites are blank textures of each
	/// module's size, as the host provides them.</summary>
	static EditLoadoutPanel BuildEditor(string name, string designer) {
		EditLoadoutPanel elop = Wire(Obj("Editor").AddComponent<EditLoadoutPanel>());
		foreach (ShipPlan.ModuleType t in Enum.GetValues<ShipPlan.ModuleType>()) {
			// Sprite field names are made from the type name, with two types mapped to other
			// names. The null-conditional call skips any type that has no matching field.
			string n = t == ShipPlan.ModuleType.PARTICLEBEAM ? "LASER" : t == ShipPlan.ModuleType.SPACE ? "PARTICLEBEAM" : t.ToString();
			// Each module cell is 32 pixels, so a module two cells wide and one high gets a 64x32
			// texture.
			Texture2D tex = new Texture2D(ShipPlan.GetModuleWidth(t) * 32, ShipPlan.GetModuleHeight(t) * 32);
			typeof(EditLoadoutPanel).GetField("LO" + n + "Sprite")?.SetValue(elop, Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero));
		}
		elop.uploadShipManager = Obj("Upload", null, false).AddComponent<UploadShipManager>();
		elop.uploadShipManager.editLoadoutPanel = elop;
		// The info panel starts hidden, so Ok's wait ends only when the upload reply shows it.
		Wire(elop.uploadShipManager).infoPanel.SetActive(false);
		elop.shipType = "Ship0";
		elop.nameInputField.text = name;
		elop.authorInputField.text = designer;
		return elop;
	}

	/// <summary>OK on the upload panel; returns the message shown and closes it.</summary>
	static string Ok(UploadShipManager usm) {
		usm.OnOk();
		WaitFor(() => usm.infoPanel.activeSelf);
		string message = usm.infoPanelText.text;
		// Closing the panel hides it again, so the next Ok waits for a fresh reply.
		usm.OnInfoPanelClosed();
		return message;
	}

	// 1. CN panel

	[Fact]
	public void CNPanelShowsEditsAndSubmitsACorporation() {
		CNPanel panel = AcmePanel();
		CNButton button = Wire(Obj("CNButton").AddComponent<CNButton>());
		button.mainMenu = panel.mainMenu;
		button.newBadge.SetActive(false);
		button.latestChanges.SetActive(false);
		// With shownCN false, the next frame shows the "new" badge. Clicking hides the badge, and
		// the Read proves shownCN was saved to disk.
		GameSettings.shownCN = false;
		EngineHost.Frame();
		Assert.True(button.newBadge.activeSelf);
		button.OnClick();
		GameSettings.Read();
		Assert.True(GameSettings.shownCN && !button.newBadge.activeSelf);

		CNRow row = OpenRow(panel);
		Assert.Equal(("Acme", "Bob"), (row.text.text, row.ceoText.text));
		row.OnEdit();
		CNEditor editor = panel.editorPanel;
		Assert.Equal(("Acme", "Bob", true), (editor.corpName.text, editor.ceoName.text, editor.gameObject.activeSelf));
		editor.corpName.text = "Zenith";
		// The submit is asynchronous. The test waits for the notice, then checks the server record
		// was renamed, then waits for the row to refetch the new name.
		editor.OnUpload();
		WaitFor(() => panel.notifyPanel.messageText.text == "Submitted!");
		Assert.Equal("Zenith", server.GetCorporations().Single().name);
		WaitFor(() => panel.rowContainer.GetComponentInChildren<CNRow>().text.text == "Zenith");
	}

	[Fact]
	public void CNPanelRefusesKeysAndTheEditorPaintsLoadsAndChecks() {
		CNPanel panel = AcmePanel();
		CNRow row = OpenRow(panel);
		// Both an empty key and a badly formed key are refused with the same message. The key list
		// afterwards shows neither was saved.
		foreach (string key in new[] { "", "ABCD-EFGH-IJKL" }) {
			panel.notifyPanel.messageText.text = "";
			panel.keyInputField.text = key;
			panel.OnEnterKey();
			Assert.Equal("Invalid Key. Check key and try again.", panel.notifyPanel.messageText.text);
		}
		Assert.Equal(new[] { KEY }, FileManager.GetCNKeys());

		row.OnEdit();
		CNEditor editor = panel.editorPanel;
		Texture2D logo = (Texture2D)editor.corpLogo.texture;
		editor.OnPaintColorClicked();
		editor.OnColorSelected(Color.red);
		// This mouse position lands the click on logo pixel (2,1). Its neighbour (3,1) keeps the
		// registered blue, showing that a click paints a single pixel.
		Input.mousePosition = new Vector3(23, 15, 0);
		Click();
		Assert.Equal((Color.red, Color.blue), (logo.GetPixel(2, 1), logo.GetPixel(3, 1)));
		editor.OnBackgroundColorClicked();
		// Pick mode takes the next click's logo colour (the red just painted) as the background
		// colour and then leaves pick mode.
		editor.OnColorPicker();
		Click();
		Assert.Equal((Color.red, false), (editor.logoBackgroundImage.color, editor.pickModeGameObject.activeSelf));
		editor.OnGridColorClicked();
		editor.OnColorSelected(Color.green);
		editor.gameObject.SetActive(false);
		// The three colours are overwritten in memory and then read back from disk, proving the
		// editor saved them.
		GameSettings.cnPaintColor = GameSettings.cnBackgroundColor = GameSettings.cnGridColor = Color.white;
		GameSettings.Read();
		Assert.Equal((Color.red, Color.red, Color.green), (GameSettings.cnPaintColor, GameSettings.cnBackgroundColor, GameSettings.cnGridColor));

		row.OnEdit();
		// Setting FileDialog.path makes OnLoad read this file without showing a dialog.
		string file = FileDialog.path = Path.Combine(Path.GetTempPath(), "online-logo-" + Guid.NewGuid() + ".png");
		File.WriteAllBytes(file, Png(Color.green, 64, 48));
		editor.OnLoad();
		Texture2D loaded = (Texture2D)editor.corpLogo.texture;
		// A 64x48 image comes out as a 32x32 logo, still green at its far corner.
		Assert.Equal((32, 32, Color.green), (loaded.width, loaded.height, loaded.GetPixel(31, 31)));
		File.WriteAllText(file, "not an image");
		editor.OnLoad();
		File.Delete(file);
		Assert.Equal("Image cound not be loaded. Must be a valid PNG image file.", panel.notifyPanel.messageText.text);
		// A non-ASCII name is refused before anything is sent: the editor stays open and the
		// server record is unchanged.
		editor.corpName.text = "Café Corp";
		editor.OnUpload();
		Assert.StartsWith("@Corporation name contains disallowed characters.", panel.notifyPanel.messageText.text);
		Assert.True(editor.gameObject.activeSelf && server.GetCorporations().Single().name == "Acme");
	}

	[Fact]
	public void RefusedSubmitShowsTheReasonAndTakesBackOnlyTheKeyItAdded() {
		CNPanel panel = AcmePanel();
		CNRow row = OpenRow(panel);
		// Without the game key an edit is refused.
		File.Delete(GAME_KEY_FILE);
		row.OnEdit();
		panel.editorPanel.OnUpload();
		WaitFor(() => panel.notifyPanel.messageText.text == "Invalid Game Key");
		File.WriteAllText(GAME_KEY_FILE, "GAMEKEY-TEST-0001\n");
		// The server loses the record: an edit is refused, and the key the player held stays.
		server.Stop();
		// A new server holds no corporations, so the key held by the player no longer matches a
		// record.
		server = new GameServer();
		GameServer.RedirectHosts(server.Start(0));
		row.OnEdit();
		panel.editorPanel.OnUpload();
		WaitFor(() => panel.notifyPanel.messageText.text == "Unknown corporate name key.");
		Assert.Equal(new[] { KEY }, FileManager.GetCNKeys());
		// The key file lost the key while the editor was open: the submit adds it, and the refusal takes it back.
		row.OnEdit();
		// Rewriting the file leaves only KEY2. The submit adds KEY back, and the refusal must
		// remove only KEY and keep KEY2.
		File.WriteAllText(CN_KEYS_FILE, KEY2 + "\n");
		panel.notifyPanel.messageText.text = "";
		panel.editorPanel.OnUpload();
		// The reply's message is shown before the key is taken back, on the web client's thread.
		WaitFor(() => panel.notifyPanel.messageText.text == "Unknown corporate name key." && FileManager.GetCNKeys().SequenceEqual(new[] { KEY2 }));
	}

	// 2. CN viewer

	static string[] Page(CNViewerPanel viewer, Action turn) {
		// Rows are marked "?" so Page can tell when the page turn's reply has refilled them.
		foreach (CNRandRow r in viewer.rows)
			r.text.text = "?";
		turn();
		WaitFor(() => viewer.rows[0].text.text != "?");
		return viewer.rows.Select(r => r.text.text).ToArray();
	}

	static string[] AllPages(CNViewerPanel viewer, Action first) {
		// Three pages of three rows cover the seven corporations plus two empty slots. For
		// example, page 3 holds Corp names 7 to 9, where 8 and 9 are empty.
		string[] order = Page(viewer, first).Concat(Page(viewer, viewer.OnRight)).Concat(Page(viewer, viewer.OnRight)).ToArray();
		Assert.Equal("3", viewer.currentPageText.text);
		return order;
	}

	[Fact]
	public void CNViewerPagesThroughCorporationsInASeededOrder() {
		string[] names = Enumerable.Range(0, 7).Select(i => "Corp" + i).ToArray();
		foreach (string n in names)
			server.RegisterCorporation("KEY-" + n, n, "Ceo", Logo(Color.green));
		// Seeding Unity's random generator makes the viewer's shuffled order the same on every
		// run.
		UnityEngine.Random.InitState(3);
		CNViewerPanel viewer = Obj("Viewer", null, false).AddComponent<CNViewerPanel>();
		viewer.rows = Enumerable.Range(0, 3).Select(i => Wire(Obj("Row" + i, viewer.gameObject).AddComponent<CNRandRow>())).ToArray();
		Wire(viewer);

		string[] order = AllPages(viewer, () => viewer.gameObject.SetActive(true));
		Assert.Equal(new[] { "", "" }, order[7..]);
		// The empty slot's image is fully transparent.
		Assert.Equal(0, ((Texture2D)viewer.rows[2].image.texture).GetPixel(0, 0).a);
		Assert.Equal(names, order[..7].OrderBy(n => n));
		Assert.NotEqual(names, order[..7]);
		// Turning right on the last page stays on page 3, so turning left then shows page 2, which
		// is entries 3 to 5.
		viewer.OnRight();
		TestSetup.Frames(3);
		Assert.Equal("3", viewer.currentPageText.text);
		Assert.Equal(order[3..6], Page(viewer, viewer.OnLeft));
		Assert.Equal("2", viewer.currentPageText.text);

		// Randomize reshuffles: the result is still all seven names, but in a different order.
		string[] other = AllPages(viewer, viewer.OnRandomize);
		Assert.Equal(names, other[..7].OrderBy(n => n));
		Assert.NotEqual(order, other);
		// Switching random off lists corporations in name order, starting again at page 1.
		Assert.Equal(names[..3], Page(viewer, () => viewer.OnRandomToggle(false)));
		Assert.Equal("1", viewer.currentPageText.text);
	}

	// 3. CITG on the ship info panel

	[Fact]
	public void HoveringADesignShowsItsCorporationFromTheCacheOrDroppingASecondAsk() {
		server.RegisterCorporation(KEY, "Acme", "Bob", Logo(Color.blue));
		server.RegisterCorporation(KEY2, "Beta", "Cy", Logo(Color.red));
		FileManager.SaveCNKey(KEY);
		EditLoadoutPanel elop = BuildEditor("Arrow", "Ann");
		// SetCITG ties the design to the held CN key, so hovering its build button asks the server
		// for that corporation.
		elop.SetCITG();
		BuildShipData design = elop.GetBuildShipData();
		GameSpace gs = InPlayTests.Mission();
		BuildShipButton b = gs.buildPanel.AddBuildButton();
		b.AssignBuildShipData(design);
		ShipInfo info = gs.gameControls.shipInfoPanel;
		CITGRetriever retriever = info.GetComponent<CITGRetriever>();
		retriever.cacheResults = true;
		b.OnPointerEnter(null);
		WaitFor(() => info.citgText.text == "Acme");
		Assert.Equal(("Bob", true, Color.blue), (info.citgCeoText.text, info.citgCeoLabel.gameObject.activeSelf, ((Texture2D)info.citgImage.texture).GetPixel(0, 0)));
		// Cached: answered at once, though the server's record has changed.
		server.RegisterCorporation(KEY, "Renamed", "Bob", Logo(Color.blue));
		b.OnPointerExit(null);
		TestSetup.Frames(1);
		// The controls are cleared so the next check proves the cached answer refilled them within
		// one frame.
		info.SetCITGControls(null, null, null);
		b.OnPointerEnter(null);
		TestSetup.Frames(1);
		Assert.Equal("Acme", info.citgText.text);
		// Without queueing, an ask made while another waits is dropped.
		retriever.cacheResults = false;
		// Two asks back to back with caching off. The second is dropped while the first is
		// pending, so even after waiting, the first answer stays shown.
		retriever.QueryCN(SimpleMD5.Hash(KEY2));
		retriever.QueryCN(SimpleMD5.Hash(KEY));
		WaitFor(() => info.citgText.text == "Beta");
		Thread.Sleep(300);
		TestSetup.Frames(2);
		Assert.Equal("Beta", info.citgText.text);
	}

	// 4. Ship upload

	[Fact]
	public void UploadSendsTheDesignAndClosesOnSuccess() {
		EditLoadoutPanel elop = BuildEditor("Arrow", "Ann");
		UploadShipManager usm = elop.uploadShipManager;
		elop.UploadButtonClicked();
		usm.emailText.text = "ann@mail.example";
		Assert.Equal("Ship Successfully Uploaded!", Ok(usm));
		Assert.False(usm.gameObject.activeSelf);
		GameServer.Ship ship = server.GetShips().Single();
		// Ship0 uploads with a 9x5 size.
		Assert.Equal(("Arrow", "Ann", "ann@mail.example", 9, 5), (ship.name, ship.author, ship.email, ship.width, ship.height));
		Assert.Equal(elop.GetBuildShipData().GetGUIDRestricted(), ship.rguid);
		Assert.Equal("Arrow", new BuildShipData(ship.data).shipName);
		Texture2D thumbnail = new Texture2D(2, 2);
		Assert.True(thumbnail.LoadImage(ship.thumbnail));
		// The thumbnail is 32 pixels per cell plus 8: 9*32+8 = 296 wide and 5*32+8 = 168 high.
		Assert.Equal((9 * 32 + 8, 5 * 32 + 8), (thumbnail.width, thumbnail.height));
		Assert.Equal("ann@mail.example", GameSettings.mapEmail);
		// After an upload, the certificate callback returns false when the certificate chain has
		// errors.
		Assert.False(ServicePointManager.ServerCertificateValidationCallback(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
	}

	[Fact]
	public void UploadMessagesRefusalsAndReplace() {
		// Each refusal is checked by fixing the previous field, so the order shows the checks run
		// as: name, designer, email, ASCII name, ASCII designer, ship ID, game key.
		EditLoadoutPanel elop = BuildEditor("", "Ann");
		UploadShipManager usm = elop.uploadShipManager;
		elop.UploadButtonClicked();
		usm.agreeToggle.isOn = true;
		usm.emailText.text = "ann@mail.example";
		Assert.Equal("Ship Name must not be empty.", Ok(usm));
		elop.shipName = "Arrow";
		elop.shipAuthor = "";
		Assert.Equal("Designer must not be empty.", Ok(usm));
		elop.shipAuthor = "Ann";
		usm.emailText.text = " ";
		Assert.Equal("Email must not be empty.", Ok(usm));
		usm.emailText.text = "ann@mail.example";
		elop.shipName = "Flèche";
		Assert.Equal("Ship Name must only contain printable ASCII characters.", Ok(usm));
		elop.shipName = "Arrow";
		elop.shipAuthor = "Zoë";
		Assert.Equal("Designer must only contain printable ASCII characters.", Ok(usm));
		elop.shipAuthor = "Ann";
		usm.replaceToggle.isOn = true;
		usm.idInputField.text = "one";
		Assert.Equal("Invalid Ship ID", Ok(usm));
		usm.idInputField.text = "1";
		Assert.Equal("No ship with ID 1.", Ok(usm));
		// After a refusal the panel stays open with OK showing, so the player can correct the
		// input and try again.
		Assert.True(usm.gameObject.activeSelf && usm.okButton.gameObject.activeSelf);
		File.Delete(GAME_KEY_FILE);
		Assert.Equal("Invalid Game Key", Ok(usm));
		// None of the refused attempts stored a ship.
		Assert.Empty(server.GetShips());

		File.WriteAllText(GAME_KEY_FILE, "GAMEKEY-TEST-0002");
		usm.replaceToggle.isOn = false;
		Assert.Equal("Ship Successfully Uploaded!", Ok(usm));
		elop.nameInputField.text = "Arrow2";
		elop.UploadButtonClicked();
		usm.agreeToggle.isOn = usm.replaceToggle.isOn = true;
		usm.idInputField.text = "1";
		// Replacing ID 1 overwrites the first upload, so the server still holds one ship, now with
		// the new name.
		Assert.Equal("Ship Successfully Uploaded!", Ok(usm));
		Assert.Equal("Arrow2", server.GetShips().Single().name);
	}

	// 5. Online ship list

	static string[] Rows(ShipBrowserPanel browser) {
		// Rows marked dead are left out, so only the entries currently listed are compared.
		return browser.shipFilePanel.GetComponentsInChildren<ShipEntry>().Where(e => !e.dead)
			.Select(e => e.dateText.text + " " + e.text.text).ToArray();
	}

	[Fact]
	public void OnlineListShowsUploadedShipsFilteredAndPaged() {
		EditLoadoutPanel elop = BuildEditor("Arrow", "Ann");
		UploadShipManager usm = elop.uploadShipManager;
		// Three uploads get IDs 1 to 3 in order. The second upload is a different hull type, which
		// the missile filter later keeps.
		foreach ((string type, string name) in new[] { ("Ship0", "Arrow"), ("Ship2", "Bee"), ("Ship0", "Beetle") }) {
			elop.shipType = type;
			elop.nameInputField.text = name;
			elop.UploadButtonClicked();
			usm.emailText.text = "ann@mail.example";
			Assert.Equal("Ship Successfully Uploaded!", Ok(usm));
		}

		ShipBrowserPanel browser = Obj("Browser", null, false).AddComponent<ShipBrowserPanel>();
		browser.viewModeUE = ShipBrowserPanel.VIEWMODE.ONLINE;
		browser.shipEntryPrefab = Obj("ShipEntry");
		browser.shipEntryPrefab.AddComponent<BuildShipItem>();
		Wire(browser.shipEntryPrefab.AddComponent<ShipEntry>());
		browser.buildShipContainerPrefab = Obj("Container");
		browser.buildShipContainerPrefab.AddComponent<BuildShipContainer>();
		browser.elop = BuildEditor("", "");
		// An 80-high scroll view gives two rows per page, so the three ships fill pages 1 and 2.
		Wire(browser).scrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 80);
		browser.gameObject.SetActive(true);
		browser.OnlineClicked();
		// The first page lists two ships, and the first ship is opened in the editor.
		WaitFor(() => Rows(browser).SequenceEqual(new[] { "#1 [Ann] Arrow", "#2 [Ann] Bee" }));
		Assert.Equal("Arrow", browser.elop.nameInputField.text);
		browser.IncreasePage();
		WaitFor(() => Rows(browser).SequenceEqual(new[] { "#3 [Ann] Beetle" }));
		Assert.Equal("2", browser.pageText.text);

		// The text filter matches regardless of case: "bee" finds both "Bee" and "Beetle".
		browser.onlineTextFilter.text = "bee";
		browser.RefreshShipList();
		WaitFor(() => Rows(browser).SequenceEqual(new[] { "#2 [Ann] Bee", "#3 [Ann] Beetle" }));
		browser.onlineIDFilter.text = "3";
		browser.RefreshShipList();
		WaitFor(() => Rows(browser).SequenceEqual(new[] { "#3 [Ann] Beetle" }));
		// A resized panel shows the online ships it holds, not the custom list.
		browser.GetComponent<RectTransform>().sizeDelta = new Vector2(320, 100);
		TestSetup.Frames(1);
		Assert.Equal(new[] { "#3 [Ann] Beetle" }, Rows(browser));
		browser.onlineIDFilter.text = browser.onlineTextFilter.text = "";
		// With the text and ID filters cleared, the missile filter keeps only the Ship2 design.
		// Clicking its row opens it in the editor.
		browser.filterMissile.isOn = true;
		browser.RefreshShipList();
		WaitFor(() => Rows(browser).SequenceEqual(new[] { "#2 [Ann] Bee" }));
		browser.shipFilePanel.GetComponentInChildren<ShipEntry>().OnRowClicked();
		Assert.Equal("Bee", browser.elop.nameInputField.text);
	}
}
