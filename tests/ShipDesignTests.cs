/*
 * Checks ship designs: saving and loading the ship file, refusing broken files, deep copies, hull
 * icons, the restricted GUID, preset designs and hull costs, the stock and custom ship browsers,
 * the loadout editor's apply and confirm flow, and the ship info panel's meshes and module counts.
 * Design builds a design with a fully filled hull. Make wires a component's empty public fields
 * with children, as a scene would. AssertPlain checks a layout's module placement and that the
 * hull is connected. Browser builds the panel while inactive and then activates it and runs frames
 * so the list fills. ShipsDir empties the ships folder and writes designs with staged file times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using MP = ShipPlan.ModulePlan;
using MT = ShipPlan.ModuleType;

/// <summary>Ship designs, and the ship file's NBT round trip.</summary>
public class ShipDesignTests {
	/// <summary>
	/// Listed in the order the stock browser shows them.
	/// </summary>
	static readonly string[] stockNames = { "Lathe", "Destroyer", "Joven", "Cruiser", "MicroTank", "Tanker", "Grabber", "Hammer", "Wolf", "Marauder", "Discharger", "BigNose", "C. Class", "Carrier", "Varro" };

	/// <summary>A design with a full w x h hull.</summary>
	static BuildShipData Design(string name, int w, int h, params MP[] modules) {
		BuildShipData d = new BuildShipData();
		d.DefaultData();
		d.shipName = name;
		d.hullPlan = new int[w, h];
		// Walks the cells row by row. With w=2, i=5 gives cell (1,2).
		for (int i = 0; i < w * h; i++) d.hullPlan[i % w, i / w] = 1;
		d.modulePlans.AddRange(modules);
		return d;
	}

	static T Add<T>(GameObject parent, string name) where T : Component {
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent.transform, false);
		// GetComponent is tried first so asking for RectTransform, which the constructor already
		// adds, returns that one instead of adding a second.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>A component whose empty GameObject and UI fields get a child each, as the scene gives them.</summary>
	static T Make<T>(GameObject parent, string name) where T : Component {
		T c = Add<T>(parent, name);
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.GetValue(c) == null && !f.IsDefined(typeof(NonSerializedAttribute)))
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, Add<RectTransform>(c.gameObject, f.Name).gameObject);
				else if (f.FieldType.Namespace == "UnityEngine.UI") f.SetValue(c, Add<RectTransform>(c.gameObject, f.Name).gameObject.AddComponent(f.FieldType));
		return c;
	}

	/// <summary>Modules and the command footprint lie on whole hull cells without overlap; every hull cell is
	/// reached from the command centre.</summary>
	static void AssertPlain(int[,] hull, IntPair cm, List<MP> modules) {
		int w = hull.GetLength(0), h = hull.GetLength(1), reached = 0;
		bool[,] used = new bool[w, h], seen = new bool[w, h];
		// The command module is appended at the command location, so its footprint is checked like
		// any other module.
		foreach (MP mp in modules.Append(new MP(MT.COMMAND, cm.x, cm.y)))
			for (int x = mp.locX; x < mp.locX + ShipPlan.GetModuleWidth(mp.moduleType); x++)
				for (int y = mp.locY; y < mp.locY + ShipPlan.GetModuleHeight(mp.moduleType); y++) {
					// Cells under a module must hold a value whose last digit is 1: 1 or 11 pass,
					// 2 or 12 fail. No cell may be covered twice.
					Assert.True(x >= 0 && y >= 0 && x < w && y < h && hull[x, y] % 10 == 1 && !used[x, y], mp.moduleType + " at " + x + "," + y);
					used[x, y] = true;
				}
		// The fill starts one cell in from the command location, which is the command centre; the
		// preset test shows commandModuleLoc is the centre minus one.
		Stack<(int x, int y)> todo = new Stack<(int, int)>(new[] { (cm.x + 1, cm.y + 1) });
		while (todo.Count > 0) {
			var (x, y) = todo.Pop();
			// For connectivity, any non-zero value counts as hull, including partial and armour
			// cells.
			if (x < 0 || y < 0 || x >= w || y >= h || seen[x, y] || hull[x, y] == 0) continue;
			seen[x, y] = true;
			reached++;
			todo.Push((x + 1, y)); todo.Push((x - 1, y)); todo.Push((x, y + 1)); todo.Push((x, y - 1));
		}
		// The fill must reach every non-zero cell, so a hull with an island fails.
		Assert.Equal(hull.Cast<int>().Count(v => v != 0), reached);
	}

	[Fact]
	public void ShipSavedLoadsBackEqual() {
		string file = Path.Combine(Directory.CreateTempSubdirectory("ships").FullName, "s.dat");
		BuildShipData d = Design("Ünï ship", 2, 3, new MP(MT.CANNON, 1, 2), new MP(MT.DISCHARGE, 4, 0));
		// The 2x3 hull holds partial and armour values. Together with the non-ASCII name and
		// two-line description, the round trip is tested on more than plain data.
		d.hullPlan = new int[,] { { 1, 2, 0 }, { 11, 19, 5 } };
		d.shipType = "Ship3"; d.shipAuthor = "Ann"; d.shipDesc = "two\nlines"; d.citgKeyHash = "abc"; d.commandModuleLoc = new IntPair(7, 5);
		(d.customTexture, d.customBumpMapTexture) = (new byte[] { 1, 2 }, new byte[] { 3 });
		d.SaveShip(file);
		BuildShipData e = new BuildShipData();
		Assert.True(e.LoadShip(file));
		Assert.Equal(("Ship3", "Ünï ship", "Ann", "two\nlines", "abc", 7, 5, 2), (e.shipType, e.shipName, e.shipAuthor, e.shipDesc, e.citgKeyHash, e.commandModuleLoc.x, e.commandModuleLoc.y, e.hullPlan.GetLength(0)));
		Assert.Equal(d.hullPlan, e.hullPlan);
		Assert.Equal(d.modulePlans, e.modulePlans);
		Assert.Equal(new[] { d.customTexture, d.customBumpMapTexture }, new[] { e.customTexture, e.customBumpMapTexture });
	}

	[Fact]
	public void ShipFilesFailCleanlyCopyDeepDrawIconsAndHash() {
		string dir = Directory.CreateTempSubdirectory("ships").FullName + "/";
		BuildShipData d = Design("A", 3, 3, new MP(MT.ENGINE, 0, 0));
		byte[] ship = d.SaveShip();
		File.WriteAllBytes(dir + "empty.dat", new byte[0]);
		// The cut file is the valid save minus its last 9 bytes, written with
		// SaveGameManager.WriteData. Empty, cut, junk and missing files must all return false
		// rather than throw.
		SaveGameManager.WriteData(ship.Take(ship.Length - 9).ToArray(), dir + "cut.dat", false, false);
		File.WriteAllText(dir + "junk.dat", "not a ship");
		foreach (string f in new[] { "empty", "cut", "junk", "none" })
			Assert.False(new BuildShipData().LoadShip(dir + f + ".dat"), f);

		BuildShipData b = new BuildShipData();
		Assert.True(b.LoadShipBase64(d.SaveShipBase64()));
		// A base64 round trip reproduces the saved bytes exactly.
		Assert.Equal(ship, b.SaveShip());

		d.customTexture = new byte[] { 1 };
		BuildShipData copy = d.GetCopy();
		// Changes to the copy don't reach the original, so the hull array, module list and texture
		// bytes are all separate copies.
		copy.hullPlan[0, 0] = 0; copy.modulePlans.Clear(); copy.customTexture[0] = 2;
		Assert.Equal((1, 1, (byte)1), (d.hullPlan[0, 0], d.modulePlans.Count, d.customTexture[0]));

		// Filled quarters (bottom, right, top, left) of each hull type; armour has the shapes of hull.
		string[] shapes = { "0000", "1111", "1001", "1100", "0110", "0011", "1000", "0100", "0010", "0001" };
		for (int t = 0; t < 20; t++) {
			Texture2D tex = BuildShipData.CreateIcon(new int[,] { { t } }).texture;
			// Samples near the middle of each edge of a 64x64 icon, counting alpha above 0.5 as
			// filled. For example, type 2 gives "1001": bottom and left are filled.
			string got = string.Concat(new[] { (32, 6), (57, 32), (32, 57), (6, 32) }.Select(p => tex.GetPixel(p.Item1, p.Item2).a > 0.5f ? "1" : "0"));
			// Types 10 to 19 use the same expected shape as t % 10.
			Assert.Equal((64, 64, shapes[t % 10]), (tex.width, tex.height, got));
		}
		Texture2D tall = BuildShipData.CreateIcon(new int[2, 4]).texture;
		// A 2x4 hull gives a 32x64 icon, so cells are drawn smaller than the 64-pixel single cell.
		Assert.Equal((32, 64), (tall.width, tall.height));

		// The restricted GUID: the same for the same modules, hull and command cell, whatever the names.
		b.shipName = "B"; b.shipAuthor = "other"; b.shipDesc = "d"; b.citgKeyHash = "k"; b.shipType = "Ship2";
		// b was loaded from d, so only names and text differ, and the GUID ignores them.
		Assert.Equal(d.GetGUIDRestricted(), b.GetGUIDRestricted());
		// Changing one hull cell is enough to change the GUID.
		b.hullPlan[2, 1] = 2;
		Assert.NotEqual(d.GetGUIDRestricted(), b.GetGUIDRestricted());
	}

	[Fact]
	public void PresetsAreWorkingDesignsAndCostsFollowTheHull() {
		EngineHost.Reset();
		BuildShipContainer bsc = new GameObject().AddComponent<BuildShipContainer>();
		foreach (string type in new[] { "Ship0", "Ship1", "Ship2", "Ship3", "Ship4", "Ship5", "Ship6", "Ship7", "Ship8", "Ship9", "Ship10", "Ship99" }) {
			Type t = typeof(ShipPlan).Assembly.GetType(type);
			// Reads the preset class's static fields by name. Each preset type is a class of that
			// name in the ShipPlan assembly.
			Func<string, object> F = n => t.GetField(n).GetValue(null);
			bsc.shipType = type;
			// The container's command location is one less than the preset's commandCenterX/Y on
			// each axis.
			Assert.Equal((F("shipName"), (int)F("commandCenterX") - 1, (int)F("commandCenterY") - 1), (bsc.shipName, bsc.commandModuleLoc.x, bsc.commandModuleLoc.y));
			// The container shares the preset's hull array rather than copying it.
			Assert.Same(F("shipPlan"), bsc.hullPlan);
			Assert.Equal((List<MP>)t.GetMethod("GetDefaultModules").Invoke(null, null), bsc.modulePlans);
			AssertPlain(bsc.hullPlan, bsc.commandModuleLoc, bsc.modulePlans);
			ShipPlan plan = ShipPlan.CreateShipPlan(type);
			Assert.Equal((type, type), (plan.GetType().Name, plan.GetDataName()));
		}
		bsc.shipType = "Nothing";
		Assert.Equal(("Nothing", "Custom"), (bsc.shipType, bsc.shipName));
		// An unknown or null type builds a Ship99 plan; a known name such as EnemyShip1 builds its
		// own plan.
		Assert.Equal(new[] { typeof(Ship99), typeof(Ship99), typeof(EnemyShip1) }, new[] { "Nothing", null, "EnemyShip1" }.Select(n => ShipPlan.CreateShipPlan(n).GetType()));

		// Hull 1, armour 11 (3), half hull (0.5), quarter armour (0.75), unused 10 (counted, free), none.
		int size; float cost;
		int[,] hull = { { 1, 11, 2, 16, 10, 0, 1, 1, 1, 1, 1 } };
		ShipPlan.GetHullSizeAndCostFromPlan(out size, out cost, hull);
		// Ten non-zero cells give size 10. The cost is 1+3+0.5+0.75+0+5*1 = 10.25.
		Assert.Equal((10, 10.25f), (size, cost));
		// The test expects the cannon and MK7 costs plus 10 for this hull, whose cost is 10.25.
		Assert.Equal(5 + 115 + 10, ShipPlan.GetTotalCostFromPlan(hull, new List<MP> { new MP(MT.CANNON, 0, 0), new MP(MT.MK7, 0, 0) }));
		// A 109-cell hull gives a command module cost of 28.
		Assert.Equal(28, ShipPlan.GetCommandModuleBuildCostFromPlan(Design("big", 109, 1).hullPlan));
	}

	/// <summary>The browser with its rows, modal and editor, built switched off, then switched on.</summary>
	static ShipBrowserPanel Browser(ShipBrowserPanel.MODE mode, ShipBrowserPanel.VIEWMODE view, float listHeight = 200) {
		GameObject prefabs = new GameObject("Prefabs"), root = new GameObject("Browser", typeof(RectTransform));
		// The prefab parent stays inactive so the row and container templates never run
		// themselves. The root starts inactive so the panel is fully wired before its first
		// enable.
		prefabs.SetActive(false);
		root.SetActive(false);
		ShipBrowserPanel p = Make<ShipBrowserPanel>(root, "panel");
		p.mode = mode; p.viewModeUE = view;
		p.buildShipContainerPrefab = Add<BuildShipContainer>(prefabs, "BSC").gameObject;
		ShipEntry row = Make<ShipEntry>(prefabs, "Row");
		row.gameObject.AddComponent<BuildShipItem>();
		row.gameObject.AddComponent<Button>();
		row.deleteButton.AddComponent<Button>();
		p.shipEntryPrefab = row.gameObject;
		// The list height sets how many rows fit on a page; 80 gives two in the custom tests.
		p.scrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(100, listHeight);
		p.modalPanel = Make<ShipBrowserModalPanel>(p.gameObject, "modal");
		p.modalPanel.gameObject.SetActive(false);
		p.elop = Make<EditLoadoutPanel>(null, "elop");
		root.SetActive(true);
		TestSetup.Frames(4);
		return p;
	}

	static ShipEntry[] Rows(ShipBrowserPanel p) {
		// Frames run first so the list is rebuilt after the last change before rows are read.
		TestSetup.Frames(3);
		return p.shipFilePanel.GetComponentsInChildren<ShipEntry>();
	}

	static string Names(ShipBrowserPanel p) => string.Join(",", Rows(p).Select(r => r.text.text));

	[Fact]
	public void StockBrowserListsTheStockShipsAndOpensTheFirst() {
		EngineHost.Reset();
		ShipBrowserPanel p = Browser(ShipBrowserPanel.MODE.MAPEDITOR, ShipBrowserPanel.VIEWMODE.STOCK);
		ShipEntry[] rows = Rows(p);
		Assert.Equal(stockNames, rows.Select(r => r.text.text));
		Assert.Equal((true, "Lathe", "Lathe"), (p.elop.closeButton.activeSelf, p.elop.shipName, p.elop.nameInputField.text));
		int[,] h; int x, y;
		for (int i = 0; i < rows.Length; i++) {
			Assert.Equal(stockNames[i], rows[i].bsi.shipName);
			Assert.NotNull(rows[i].icon.sprite);
			AssertPlain(rows[i].bsi.hullPlan, rows[i].bsi.commandModuleLoc, rows[i].bsi.modulePlans);
			// GetShipData takes the lowercased stock name and reports the command cell one greater
			// than the data's commandModuleLoc.
			BuildShipData bsd = ShipBrowserPanel.GetShipData(ShipBrowserPanel.shipNames[i].ToLower(), out h, out x, out y);
			Assert.Equal((stockNames[i], bsd.hullPlan, bsd.commandModuleLoc.x + 1, bsd.commandModuleLoc.y + 1), (bsd.shipName, h, x, y));
		}
		BuildShipData hq = ShipBrowserPanel.GetShipData("HQ", out h, out x, out y);
		// HQ uses Ship8's hull and default modules but is typed Ship99.
		Assert.Equal(("HQ", "Ship99", Ship8.shipPlan, 2, 5, 1, 4), (hq.shipName, hq.shipType, h, x, y, hq.commandModuleLoc.x, hq.commandModuleLoc.y));
		Assert.Equal(Ship8.GetDefaultModules(), hq.modulePlans);
		foreach (string name in new[] { "custom", "Nowhere" })
			Assert.Equal((null, 0, 0, 0), (ShipBrowserPanel.GetShipData(name, out h, out x, out y), h.Length, x, y));
	}

	static string ShipsDir(params (BuildShipData d, int minutesAgo)[] ships) {
		string dir = FileManager.GetShipsDir();
		foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
		foreach (var s in ships) {
			s.d.SaveShip(dir + s.d.shipName + ".dat");
			// Each file's write time is set minutesAgo before now, so time order is fixed with the
			// first design newest.
			File.SetLastWriteTime(dir + s.d.shipName + ".dat", DateTime.Now.AddMinutes(-s.minutesAgo));
		}
		return dir;
	}

	[Fact]
	public void CustomBrowserFiltersSortsAndPages() {
		EngineHost.Reset();
		string dir = ShipsDir((Design("small", 5, 5, new MP(MT.ENGINE, 0, 0)), 1), (Design("medium", 10, 10, new MP(MT.CANNON, 0, 0)), 2),
			(Design("large", 20, 10, new MP(MT.ENGINE, 0, 0), new MP(MT.CANNON, 5, 0)), 3), (Design("huge", 20, 20), 4), (Design("Alpha", 3, 3), 5));
		// A non-ship file sits in the folder, and only the five designs are listed.
		File.WriteAllText(dir + "notes.txt", "");
		// Sort 0 lists newest first: small, medium, large, huge, Alpha, two per page.
		GameSettings.sortShipEditor = 0;
		ShipBrowserPanel p = Browser(ShipBrowserPanel.MODE.SHIPEDITOR, ShipBrowserPanel.VIEWMODE.CUSTOM, 80);
		p.CustomClicked();
		Assert.Equal(("small,medium", "small"), (Names(p), p.elop.shipName));
		p.IncreasePage();
		Assert.Equal("large,huge", Names(p));
		// Turning past the last page stays on page 3.
		p.IncreasePage(); p.IncreasePage();
		Assert.Equal(("Alpha", "3"), (Names(p), p.pageText.text));
		p.DecreasePage();
		Assert.Equal("2", p.pageText.text);
		// Sorting by name goes back to page 1 and is saved to the settings file as 1.
		p.NameSortClicked();
		Assert.Equal("Alpha,huge", Names(p));
		p.IncreasePage();
		Assert.Equal("large,medium", Names(p));
		Assert.Contains("<SortShipEditor>1</SortShipEditor>", File.ReadAllText(FileManager.GetAppDataDir() + "GameSettings.xml"));
		// With the small and large size filters on, Alpha (3x3) and large (20x10) are the designs
		// that pass.
		p.filterSizeSmall.isOn = true; p.filterSizeLarge.isOn = true;
		p.RefreshShipList();
		Assert.Equal("Alpha,large", Names(p));
		p.filterEngine.isOn = true;
		p.RefreshShipList();
		Assert.Equal("large,small", Names(p));
		p.TimeSortClicked();
		// Time sort puts the newer small before large.
		Assert.Equal("small,large", Names(p));
		p.filterSizeSmall.isOn = false; p.filterCannon.isOn = true;
		p.RefreshShipList();
		// With the large size filter and the engine and cannon filters on, only large, which has
		// both modules, remains.
		Assert.Equal("large", Names(p));
	}

	[Fact]
	public void CustomBrowserCreatesDeletesAndOpensShips() {
		EngineHost.Reset();
		string dir = ShipsDir((Design("old1", 4, 4), 5), (Design("old2", 5, 5), 4));
		// The CN key file is reset to a single key, so new ships carry that key's hash.
		File.Delete(Directory.CreateDirectory(FileManager.GetAppDataDir()).FullName + "/CNKeys.txt");
		FileManager.SaveCNKey("cn-key-1");
		GameSettings.sortShipEditor = 0;
		GameSettings.userName = "Tester";
		ShipBrowserPanel p = Browser(ShipBrowserPanel.MODE.SHIPEDITOR, ShipBrowserPanel.VIEWMODE.CUSTOM);
		ShipBrowserModalPanel modal = p.modalPanel;
		Assert.False(p.elop.closeButton.activeSelf);
		Assert.Same(Rows(p)[0].bsi, p.elop.buildShipContainer);
		// A blank name is ignored: no file is written and no modal opens.
		p.createShipText.text = "   ";
		p.CreateShipButtonClicked();
		Assert.Equal((2, false), (Directory.GetFiles(dir).Length, modal.gameObject.activeSelf));
		p.createShipText.text = "old1";
		p.CreateShipButtonClicked();
		Assert.Equal(("Ship Already Exists", true, false), (modal.messageText.text, modal.okButton.gameObject.activeSelf, modal.yesButton.gameObject.activeSelf));
		modal.okButton.onClick.Invoke();
		// The name is trimmed for the file name, while the ship name keeps only its first 10
		// characters: "A long new".
		p.createShipText.text = " A long new name ";
		p.CreateShipButtonClicked();
		BuildShipData made = new BuildShipData();
		Assert.True(made.LoadShip(dir + "A long new name.dat"));
		Assert.Equal(("A long new", "Tester", SimpleMD5.Hash("cn-key-1"), "A long new"), (made.shipName, made.shipAuthor, made.citgKeyHash, p.elop.nameInputField.text));
		ShipEntry[] rows = Rows(p);
		Assert.Equal(((BuildShipContainer)rows[0].bsi, "A long new name"), (p.elop.buildShipContainer, rows[0].text.text));

		// Delete asks first. No keeps the file; Yes removes it and opens the next listed ship,
		// old2.
		rows[0].deleteButton.GetComponent<Button>().onClick.Invoke();
		Assert.Equal("Delete Ship?", modal.messageText.text);
		modal.noButton.onClick.Invoke();
		Assert.True(File.Exists(dir + "A long new name.dat"));
		rows[0].OnDeleteClicked();
		modal.yesButton.onClick.Invoke();
		Assert.False(File.Exists(dir + "A long new name.dat"));
		Assert.Equal(("old2", "old2.dat"), (p.elop.shipName, ((BuildShipItem)p.elop.buildShipContainer).file.Name));

		rows = Rows(p);
		rows[1].GetComponent<Button>().onClick.Invoke();
		Assert.Same(rows[1].bsi, p.elop.buildShipContainer);
		// In the opening-panel mode a row click gives the editor a new BuildShipContainer instead
		// of the row's item.
		p.mode = ShipBrowserPanel.MODE.OPENINGPANEL;
		rows[0].OnRowClicked();
		Assert.NotSame(rows[0].bsi, p.elop.buildShipContainer);
		Assert.Equal(("old2", typeof(BuildShipContainer)), (p.elop.buildShipContainer.shipName, p.elop.buildShipContainer.GetType()));
	}

	[Fact]
	public void EditorLoadsAppliesAndConfirmsDesigns() {
		EngineHost.Reset();
		string dir = ShipsDir((Design("one", 4, 4), 2), (Design("two", 5, 5), 1));
		BuildShipItem one = new GameObject().AddComponent<BuildShipItem>(), two = new GameObject().AddComponent<BuildShipItem>();
		one.Init(new FileInfo(dir + "one.dat")); two.Init(new FileInfo(dir + "two.dat"));
		EditLoadoutPanel elop = Make<EditLoadoutPanel>(null, "elop");
		elop.buildShipContainer = one;
		// A 4x4 hull draws a 64-pixel hull image, which is 16 pixels per cell.
		Assert.Equal(("one", "one", 64), (elop.shipName, elop.nameInputField.text, elop.hullImage.sprite.texture.width));
		elop.hullPlan[0, 0] = 0;
		elop.nameInputField.text = "uno";
		// Edits stay in the editor until Apply, which writes them to both the container and its
		// file.
		Assert.Equal(1, one.hullPlan[0, 0]);
		elop.ApplyButtonClicked();
		BuildShipData saved = new BuildShipData();
		saved.LoadShip(dir + "one.dat");
		Assert.Equal(("uno", 0, "uno", 0), (one.shipName, one.hullPlan[0, 0], saved.shipName, saved.hullPlan[0, 0]));

		InventoryConfirm confirm = Add<InventoryConfirm>(null, "confirm");
		confirm.elop = elop;
		confirm.buildShipContainer = two;
		elop.nameInputField.text = "eins";
		// Confirming applies the pending rename to the current ship, then switches to two and
		// hides the confirm panel.
		confirm.ApplyClicked();
		Assert.Equal(("eins", (BuildShipContainer)two, "two", false), (one.shipName, elop.buildShipContainer, elop.shipName, confirm.gameObject.activeSelf));
		elop.hullImage.gameObject.SetActive(false);
		confirm.Show(true);
		confirm.CancelClicked();
		// Cancel keeps two, shows the hull image again and hides the confirm panel.
		Assert.Equal(((BuildShipContainer)two, true, false), (elop.buildShipContainer, elop.hullImage.gameObject.activeSelf, confirm.gameObject.activeSelf));
		confirm.ApplyClicked();
		Assert.False(elop.gameObject.activeSelf);

		elop.shipType = "Ship99";
		// The editor becomes its own container, with a copy of the preset hull. Applying then
		// leaves two untouched.
		elop.AssignSelfBSC();
		Assert.Same(elop, elop.buildShipContainer);
		Assert.NotSame(Ship99.shipPlan, elop.hullPlan);
		elop.nameInputField.text = "self";
		elop.ApplyButtonClicked();
		Assert.Equal("two", two.shipName);
	}

	[Fact]
	public void ShipInfoShowsTheDesignAndCountsItsModules() {
		EngineHost.Reset();
		GameSpace gs = GameScene.Build();
		ShipInfo info = gs.gameControls.shipInfoPanel;
		BuildShipData d = Design("Probe", 3, 10, new MP(MT.ENGINE, 0, 3));
		// The hull contains every partial type 1-9 and armour 11-19, so every cell shape is drawn.
		d.hullPlan = new int[,] { { 1, 2, 3, 4, 5, 6, 7, 8, 9, 11 }, { 12, 13, 14, 15, 16, 17, 18, 19, 1, 1 }, { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 } };
		d.shipAuthor = ""; d.shipDesc = "long text";
		info.gameObject.SetActive(true);
		info.RefreshBSD(d);
		// An empty designer hides the designer line.
		Assert.Equal(("Probe", false, "long text", true), (info.nameText.text, info.designerText.gameObject.activeSelf, info.descText.text, info.instructText.activeSelf));
		Assert.Equal(("CM Cost:", "5 (2 sec)", "Hull Size:", "30"), (info.infoLabelText.text, info.infoText.text, info.info2LabelText.text, info.info2Text.text));
		Assert.Equal(4 * 2, info.moduleDisplay.GetComponent<MeshFilter>().mesh.vertices.Length);
		Mesh hull = info.hullDisplay.GetComponent<MeshFilter>().mesh;
		Vector3[] v = hull.vertices;
		// Four vertices per hull cell, for 30 cells.
		Assert.Equal(4 * 30, v.Length);
		// Each cell's triangles face the camera (clockwise) and cover its shape: area (of 36) and side of the cell's centre.
		float[] area = { 0, 36, 18, 18, 18, 18, 9, 9, 9, 9 };
		int[] sx = { 0, 0, -1, 1, 1, -1, 0, 1, 0, -1 }, sy = { 0, 0, -1, -1, 1, 1, -1, 0, 1, 0 };
		for (int q = 0; q < 30; q++) {
			int t = d.hullPlan[q % 3, q / 3] % 10;
			float sum = 0, cx = 0, cy = 0;
			for (int k = q * 6; k < q * 6 + 6; k += 3) {
				Vector3 a = v[hull.triangles[k]], b = v[hull.triangles[k + 1]], e = v[hull.triangles[k + 2]];
				// Twice the signed area of the triangle. Area-weighted triangle centres are summed
				// so that cx/sum and cy/sum give the cell's filled centre.
				float a2 = (e.x - a.x) * (b.y - a.y) - (b.x - a.x) * (e.y - a.y);
				Assert.True(a2 >= 0, "cell " + q);
				sum += a2 / 2; cx += a2 * (a.x + b.x + e.x) / 6; cy += a2 * (a.y + b.y + e.y) / 6;
			}
			// The 3x10 grid is centred on (17.5, 12.5) cells of 6 units: cell (0,0) starts at (96, 45).
			Assert.Equal((area[t], sx[t], sy[t]), ((float)Math.Round(sum, 3), Math.Sign(Math.Round(cx / sum - 99 - q % 3 * 6, 3)), Math.Sign(Math.Round(cy / sum - 48 - q / 3 * 6, 3))));
		}

		BuildShipButton button = gs.buildPanel.AddBuildButton();
		// Giving the panel a Ship8 button shows the preset's name and the button's author.
		button.shipType = "Ship8";
		button.shipAuthor = "HQ maker";
		info.buildShipButton = button;
		Assert.Equal(("Headquarters", true, "HQ maker"), (info.nameText.text, info.designerText.gameObject.activeSelf, info.designerText.text));
		Assert.Equal(4 * 8, info.moduleDisplay.GetComponent<MeshFilter>().mesh.vertices.Length);
		Text[] counts = { info.energyTankCount, info.reactorCount, info.portCount, info.cannonCount, info.laserCount, info.engineCount, info.mk7Count };
		// Counts the planned modules of each kind; "-" means none.
		Assert.Equal("2,1,1,1,1,-,-", string.Join(",", counts.Select(t => t.text)));
		gs.gameControls.BuildShip(button);
		info.Refresh(false);
		// After building, each count reads built/planned.
		Assert.Equal("2/2,1/1,1/1,1/1,1/1,-,-", string.Join(",", counts.Select(t => t.text)));
		// Marking one energy tank as still building drops its built count to 1 of 2.
		button.commandModule.shipPlan.GetModule(Ship8.GetDefaultModules()[2], null, true).isBuilding = true;
		info.Refresh(false);
		Assert.Equal("1/2", info.energyTankCount.text);
	}
}
