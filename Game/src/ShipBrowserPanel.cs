/*
 * Lists ship designs from three sources and hands the chosen one to the loadout editor or the
 * game's inventory: built-in stock ships decoded from embedded data, custom ship files in the
 * ships directory, and ships fetched page by page from an online exchange. RefreshShipList is the
 * single entry point. Stock mode rebuilds every row at once. Custom mode loads, filters and sorts
 * the files into shipsViewing, then ShowShipPage slices out the current page. Online mode fixes
 * the size bounds and starts a coroutine whose result ShowOnlineShipPage draws in the next
 * LateUpdate. Every row builder destroys the old rows first and, when the editor has nothing
 * loaded, auto-selects the first row through ShipRowClicked.
 */
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq ;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI references are inspector fields. The filter toggles and onlineFilters are null-checked
/// everywhere they are read, so a scene may leave them unassigned.
/// </summary>
public class ShipBrowserPanel : MonoBehaviour {
    public GameObject buildShipContainerPrefab;
    public GameObject scrollView;
    public GameObject shipEntryPrefab;
    /// <summary>
    /// Parent of all row objects; every rebuild finds the existing rows by searching its children.
    /// </summary>
    public GameObject shipFilePanel;
    public GameObject stockControlPanel;
    public GameObject customControlPanel;
    public GameObject pageControls;
    public Text pageText;
    public InputField createShipText;
    public ShipBrowserModalPanel modalPanel ;
	public EditLoadoutPanel elop;
	public GameControls gameControls;
	/// <summary>
	/// Decides what a row click does. OPENINGPANEL gives the editor a temporary copy of the ship,
	/// while the other modes hand over the row's own item. MAPEDITOR also shows the editor's close
	/// button on enable.
	/// </summary>
	public MODE mode = MODE.OPENINGPANEL;
    /// <summary>
    /// Inspector value, applied through the viewMode setter in Awake; until then the backing field
    /// below holds STOCK.
    /// </summary>
    public VIEWMODE viewModeUE = VIEWMODE.STOCK;
    VIEWMODE _viewMode = VIEWMODE.STOCK;
    public GameObject onlineFilters;
    public InputField onlineIDFilter;
    public InputField onlineTextFilter;
    public Toggle filterSizeSmall;
    public Toggle filterSizeMedium;
    public Toggle filterSizeLarge;
    public Toggle filterSizeHuge;
    public Toggle filterEngine;
    public Toggle filterLathe;
    public Toggle filterLaser;
    public Toggle filterCannon;
    public Toggle filterMissile;
    public Toggle filterParticleBeam;
    public Toggle filterTank;
    public Toggle filterPort;
    public Toggle filterGuppy;
    public Toggle filterShield;
    public Toggle filterFighters;
    public Toggle filterGrabber;
    public Toggle filterMK7;
    public Toggle filterDischarge;
    /// <summary>
    /// Filtered and sorted custom ships, each file paired with its already-loaded data;
    /// ShowShipPage reads only a page-sized slice of it.
    /// </summary>
    List<Tuple<FileInfo, BuildShipData>> shipsViewing = new List<Tuple<FileInfo, BuildShipData>>();
    List<Tuple<Tuple<int, int>, BuildShipData>> onlineShipsViewing = new List<Tuple<Tuple<int, int>, BuildShipData>>();
    /// <summary>
    /// Size bounds for the online query, computed only in RefreshShipList. Page changes reuse them,
    /// while the module toggles are read fresh on every request.
    /// </summary>
    int minOnlineSize = -1;
    int maxOnlineSize = int.MaxValue;
    /// <summary>
    /// Starting rows per page until UpdateShipsPerPage replaces it with how many 40-unit rows fit
    /// in the scroll view.
    /// </summary>
    int SHIPS_PER_PAGE = 5;
    /// <summary>
    /// Holds only the most recently fetched online page, because the server does the paging; it is
    /// replaced on each successful fetch.
    /// </summary>
    List<OnlineShip> onlineShipList = new List<OnlineShip>();
    /// <summary>
    /// Copy of the clicked ship made in OPENINGPANEL mode. This panel owns it and destroys it on
    /// the next click and in OnDisable.
    /// </summary>
    [NonSerialized]
    public BuildShipContainer tempBuildShipContainer;

    /// <summary>
    /// Upper-case keys in the same order as the stock list; each is a name GetShipData recognises.
    /// </summary>
    public static string[] shipNames = new string[] { "LATHE", "DESTROYER", "JOVEN", "CRUISER", "MICROTANK", "TANKER", "GRABBER", "HAMMER", "WOLF", "MARAUDER", "DISCHARGER", "BIGNOSE", "CCLASS", "CARRIER", "VARRO" };

    /// <summary>
    /// Setting the mode also switches the controls: stock hides paging, custom shows paging and
    /// hides the online filters, and online shows both. Stock leaves onlineFilters as it was. The
    /// setter does not refresh the list; callers do that.
    /// </summary>
    public VIEWMODE viewMode {
        get { return _viewMode; }
        set {
            _viewMode = value;
            if (_viewMode == VIEWMODE.STOCK) {
                pageControls.SetActive(false);
            } else if (_viewMode == VIEWMODE.CUSTOM) {
                pageControls.SetActive(true);
                if (onlineFilters != null)
                    onlineFilters.SetActive(false);
            } else if (_viewMode == VIEWMODE.ONLINE) {
                pageControls.SetActive(true);
                if (onlineFilters != null)
                    onlineFilters.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Zero-based page index. The setter mirrors it to the label one-based, so page 0 shows "1".
    /// </summary>
    int currentPage {
        get { return _currentPage; }
        set {
            _currentPage = value;
            if (pageText != null) {
                pageText.text = (_currentPage + 1).ToString();
            }
        }
    }
    int pageCount;
    int _currentPage = 0;

    public void Awake() {
        // Goes through the setter so the controls match the inspector choice from the start.
        viewMode = viewModeUE;

    }

    #region Unity Standards
    //This panel will now be reused in map editor mode so the reference to elop is dynamic
    public void OnEnable() {
        // The refresh is scheduled 0.05 s later instead of run here, so each time the panel is
        // shown the list is rebuilt from the current mode and filters.
        Invoke("RefreshShipList", .05f);
        if (mode == MODE.MAPEDITOR) {
            // Only the map editor exposes the loadout panel's close button. elop is dereferenced
            // here without a null check, so it must be assigned.
            elop.closeButton.SetActive(true);
        }
        else {
            elop.closeButton.SetActive(false);
        }
    }

    public void OnDisable() {
        // Dropping the temporary copy when hidden means a reopened panel never starts with a stale
        // container.
        if (tempBuildShipContainer != null) {
            Destroy(tempBuildShipContainer.gameObject);
            tempBuildShipContainer = null;
        }
    }

    bool dirtySize = false;
    void LateUpdate() {
        // Polled every frame; ShowOnlineShipPage clears the flag itself, so rows are built once
        // per successful fetch.
        if (showOnlineShipPagePending) {//We need the container to do this, so it's not done in the callback method
            ShowOnlineShipPage();//we're not doing a fresh retrieve, just showing the stuff we've got
        }
        // Any number of resize notices in a frame collapse into one recalculation.
        if (dirtySize) {
            dirtySize = false;
            UpdateShipsPerPage();
        }
    }

    void UpdateShipsPerPage() {
        // this calculates the height of the visible portion of the scroll view (assumed full contents are available)
        // since this panel seems to be fairly standard in size (controlled by the parent) and all entries are a standard size
        // this should provide a good way to resize the ships per page to fit onscreen entirely
        int numEntriesVisible = Mathf.FloorToInt(scrollView.GetComponent<RectTransform>().GetHeight() / 40f);
        SHIPS_PER_PAGE = numEntriesVisible;

        // Returning to page 0 keeps the slice start inside the list after the page size changes.
        // Online mode only redraws the rows it already has and makes no new request.
        currentPage = 0;
        if (viewMode == VIEWMODE.CUSTOM) {
            ShowShipPage();
        } else if (viewMode == VIEWMODE.ONLINE) {
            ShowOnlineShipPage();
        }
    }

    /// <summary>
    /// Only sets a flag. LateUpdate does the work, and LateUpdate does not run while the panel is
    /// inactive, so a change seen while hidden is handled on the next active frame.
    /// </summary>
    void OnRectTransformDimensionsChange() {
        // this may get called when it's not active!
        dirtySize = true;//Could be around the first time the editor gets turned on, but this'll handle the later ones
    }

    public void OnCloseClicked() {
        // gameControls is optional; when present it is told to leave the UI and the menu UI before
        // the panel hides itself.
        if (gameControls != null) {
            gameControls.OutUI();
            gameControls.OutMenuUI();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// This is what happens when you click a ship in the ship listing
    /// It looks at which mode it's in and behaves appropriately when you click it
    /// We also check if a gameControls script exists and add the chosen ship to its inventory
    /// </summary>
    public void ShipRowClicked(ShipEntry shipEntry) {
        // The row is expected to carry a BuildShipItem; that item is what the editor or inventory
        // receives.
        BuildShipItem buildShipItem = shipEntry.GetComponent<BuildShipItem>();
        if (elop != null) {
            if (mode == MODE.OPENINGPANEL) {
                // Only one temporary copy exists at a time. The previous copy is destroyed, then a
                // new container is instantiated from the prefab and filled through GetCopy, so the
                // editor holds the copy rather than the row's item.
                if (tempBuildShipContainer != null) {
                    Destroy(tempBuildShipContainer.gameObject);
                    tempBuildShipContainer = null;
                }
                tempBuildShipContainer = GameObject.Instantiate(buildShipContainerPrefab).GetComponent<BuildShipContainer>();
                elop.buildShipContainer = buildShipItem.GetCopy(tempBuildShipContainer);
            } else {
                elop.buildShipContainer = buildShipItem;
            }
        }
			
		// Runs in every mode, independently of whether elop is set.
		if (gameControls != null) {
			gameControls.AddChosenCustomShipToInventory(buildShipItem);
		}
    }

    //Both used for Delete ship - the entry is the message, the text.text is the name
    public void DeleteShip(ShipEntry shipEntry) {
        // The entry itself travels as the dialog's data, so the callback can recover both the file
        // name and the row's item.
        modalPanel.ShowMessage("Delete Ship?", ShipBrowserModalPanel.DIALOG_MODE.YESNO, shipEntry, DeleteShipCallback);
    }

    void DeleteShipCallback(int state, object data) {
        // Only state 1 deletes; any other answer leaves the file alone. The path is the ships
        // directory plus the row's displayed name plus ".dat", so the row text must equal the file
        // name without its extension.
        if (state == 1) {
            string shipFileDest = FileManager.GetShipsDir() + (data as ShipEntry).text.text + ".dat";
            File.Delete(shipFileDest);
            // The rows are rebuilt before the editor check, so any replacement ship is picked from
            // the new list.
            RefreshShipList();

            // Reference comparison: the editor switches only if it was showing this very item. It
            // then takes the first entry not flagged dead and initialises it from its file. If no
            // such entry exists, the editor keeps the deleted item.
            if (elop.buildShipContainer == (data as ShipEntry).bsi) {//If the ship we deleted was active in the editor, then load the next valid ship
                ShipEntry[] shipEntries = shipFilePanel.transform.GetComponentsInChildren<ShipEntry>();
                foreach (ShipEntry se in shipEntries) {
                    if (!se.dead) {
                        BuildShipItem buildShipItem = se.GetComponent<BuildShipItem>();
                        buildShipItem.Init(se.file);
                        elop.buildShipContainer = buildShipItem;
                        break;
                    }
                }
            }
        }
    }

    public void CreateShipButtonClicked() {
        // A name that is empty after trimming does nothing at all.
        string name = createShipText.text;
        name = name.Trim();
        if (name.Length > 0) {
            string shipFileDest = FileManager.GetShipsDir() + name + ".dat";
            //Check for name duplication with an overwriting error
            if (File.Exists(shipFileDest)) {
                // An existing file is never overwritten; the user only gets a message.
                modalPanel.ShowMessage("Ship Already Exists", ShipBrowserModalPanel.DIALOG_MODE.OK);
            } else {
                // Creates an empty .dat file and closes the handle at once, before the list
                // refresh and the editor steps touch it.
                var fs = File.Create(shipFileDest); //We then make a new blank file entry
                if (fs != null) {
                    fs.Close();
                }

                // -1 means the sort was already by time (0) and nothing needs restoring. Time
                // order puts the newest file first, so the new ship lands on page 0 where the row
                // search below can find it.
                int sortToggle = -1;
                if (GameSettings.sortShipEditor != 0) {
                    sortToggle = GameSettings.sortShipEditor;
                    GameSettings.sortShipEditor = 0;//We want to switch to sort by date with 0 and cheat back after
                }
                RefreshShipList();
                // Rows are matched by full path against the freshly built page. If the new file is
                // not among them, nothing is selected.
                ShipEntry[] entries = GetComponentsInChildren<ShipEntry>();
                var newFileInfo = new FileInfo(shipFileDest);
                foreach (var entry in entries) {
                    if (entry.file.FullName == newFileInfo.FullName) {
                        if (elop != null) {
                            var buildShipItem = entry.GetComponent<BuildShipItem>();
                            buildShipItem.Init(newFileInfo);
                            elop.buildShipContainer = buildShipItem;
                        }

                        break;
                    }
                }
                // The editor's name field takes at most 10 characters, so "Interceptor" becomes
                // "Intercepto". The author field is filled from the settings' user name.
                string shipFileName = Path.GetFileNameWithoutExtension(newFileInfo.FullName);
                if (shipFileName.Length > 10)
                    shipFileName = shipFileName.Substring(0, 10);
                elop.nameInputField.text = shipFileName;
                elop.authorInputField.text = GameSettings.userName;
                elop.SetCITG();

                // Order matters: the fields are filled first, then the name-edit handler and Apply
                // run with those values.
                elop.OnNameEditFinished(elop.nameInputField.text);
                elop.ApplyButtonClicked();

                //Here's where we cheat back
                if (sortToggle != -1) {
                    // Puts back the user's sort choice and rebuilds the list in that order.
                    GameSettings.sortShipEditor = sortToggle;
                    RefreshShipList();
                }
            }
        }
    }

    /// <summary>
    /// True only for a Unity object that was destroyed but is still referenced; false both for a
    /// live object and for a real null reference.
    /// </summary>
    public static bool IsDestroyed(GameObject gameObject) {
        // UnityEngine overloads the == opeator for the GameObject type
        // and returns null when the object has been destroyed, but 
        // actually the object is still there but has not been cleaned up yet
        // if we test both we can determine if the object has been destroyed.
        return gameObject == null && !ReferenceEquals(gameObject, null);
    }
    #endregion Unity Standards

    #region Stock Ships

    /// <summary>
    /// Display names paired with raw embedded bytes. They are loaded lazily on the first stock
    /// refresh and kept for the panel's lifetime.
    /// </summary>
    List<Tuple<string, byte[]>> stockShips;
    void LoadStockShips() {
        stockShips = new List<Tuple<string, byte[]>>();
        stockShips.Add(new Tuple<string, byte[]>("Lathe", SaveGameManager.ReadDataEmbedded("ship_lathe")));
        stockShips.Add(new Tuple<string, byte[]>("Destroyer", SaveGameManager.ReadDataEmbedded("ship_destroyer")));
        stockShips.Add(new Tuple<string, byte[]>("Joven", SaveGameManager.ReadDataEmbedded("ship_joven")));
        stockShips.Add(new Tuple<string, byte[]>("Cruiser", SaveGameManager.ReadDataEmbedded("ship_cruiser")));
        // The MicroTank entry reads the "ship_relay" resource, the same one GetShipData uses for
        // MICROTANK.
        stockShips.Add(new Tuple<string, byte[]>("MicroTank", SaveGameManager.ReadDataEmbedded("ship_relay")));
        stockShips.Add(new Tuple<string, byte[]>("Tanker", SaveGameManager.ReadDataEmbedded("ship_tanker")));
        stockShips.Add(new Tuple<string, byte[]>("Grabber", SaveGameManager.ReadDataEmbedded("ship_grabber")));
        stockShips.Add(new Tuple<string, byte[]>("Hammer", SaveGameManager.ReadDataEmbedded("ship_hammer")));
        stockShips.Add(new Tuple<string, byte[]>("Wolf", SaveGameManager.ReadDataEmbedded("ship_wolf")));
        stockShips.Add(new Tuple<string, byte[]>("Marauder", SaveGameManager.ReadDataEmbedded("ship_marauder")));
        stockShips.Add(new Tuple<string, byte[]>("Discharger", SaveGameManager.ReadDataEmbedded("ship_discharger")));
        stockShips.Add(new Tuple<string, byte[]>("BigNose", SaveGameManager.ReadDataEmbedded("ship_bignose")));
        stockShips.Add(new Tuple<string, byte[]>("C. Class", SaveGameManager.ReadDataEmbedded("ship_cclass")));
        stockShips.Add(new Tuple<string, byte[]>("Carrier", SaveGameManager.ReadDataEmbedded("ship_carrier")));
        stockShips.Add(new Tuple<string, byte[]>("Varro", SaveGameManager.ReadDataEmbedded("ship_varro")));
    }

    /// <summary>
    /// Static, so no panel instance is needed, and case-insensitive through ToUpper. Each stock
    /// name decodes its embedded data on every call and places the center one past the command
    /// module, so a module at (6, 3) gives centerX 7 and centerY 4. CUSTOM and unknown names return
    /// null, an empty 0x0 plan and center (0, 0).
    /// </summary>
    public static BuildShipData GetShipData(string shipName, out int[,] hullPlan, out int centerX, out int centerY) {
        BuildShipData buildShipData = null;
        string shipNameUpper = shipName.ToUpper();
        if (shipNameUpper == "CUSTOM") {
            hullPlan = new int[0, 0];
            centerX = 0;
            centerY = 0;
        } else if (shipNameUpper == "LATHE") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_lathe"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "DESTROYER") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_destroyer"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "JOVEN") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_joven"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "HAMMER") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_hammer"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "CRUISER") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_cruiser"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "MICROTANK") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_relay"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "TANKER") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_tanker"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "GRABBER") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_grabber"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "WOLF") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_wolf"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "MARAUDER") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_marauder"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "DISCHARGER") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_discharger"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "BIGNOSE") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_bignose"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "CCLASS") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_cclass"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "CARRIER") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_carrier"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "VARRO") {
            buildShipData = new BuildShipData(SaveGameManager.ReadDataEmbedded("ship_varro"));
            hullPlan = buildShipData.hullPlan;
            centerX = buildShipData.commandModuleLoc.x + 1;
            centerY = buildShipData.commandModuleLoc.y + 1;
        } else if (shipNameUpper == "HQ") {
            // HQ has no embedded data and is assembled from Ship8. Its module location is the
            // center minus one, the inverse of the +1 above, so both branches follow the same
            // convention.
            hullPlan = Ship8.shipPlan;
            centerX = Ship8.commandCenterX;
            centerY = Ship8.commandCenterY;
            buildShipData = new BuildShipData();
            buildShipData.hullPlan = Ship8.shipPlan;
            buildShipData.commandModuleLoc = new IntPair(Ship8.commandCenterX - 1, Ship8.commandCenterY - 1);
            buildShipData.modulePlans = Ship8.GetDefaultModules();
            buildShipData.shipType = "Ship99";
            buildShipData.shipName = "HQ";
        } else {
            // illegal ship name?
            hullPlan = new int[0, 0];
            centerX = 0;
            centerY = 0;
        }
        return buildShipData;
    }
    #endregion Stock Ships

    /// <summary>
    /// Asks every existing row to redraw its icon without rebuilding the list.
    /// </summary>
    public void RefreshAllIcons() {
        ShipEntry[] shipEntries = shipFilePanel.transform.GetComponentsInChildren<ShipEntry>();
        foreach (ShipEntry se in shipEntries) {
            se.RefreshIcon();
        }
    }

    /// <summary>
    /// What a refresh does depends entirely on viewMode; only the custom branch reads files and
    /// only the online branch makes a network request.
    /// </summary>
    public void RefreshShipList() {
        if (viewMode == VIEWMODE.STOCK) {
            // Old rows are torn down first, so repeated refreshes never stack duplicates.
            ShipEntry[] shipEntries = shipFilePanel.transform.GetComponentsInChildren<ShipEntry>();
            foreach (ShipEntry se in shipEntries) {
                se.DestroyShipEntry();
            }
            if (stockShips == null) {
                LoadStockShips();
            }

            ShipEntry firstEntry = null;
            foreach (Tuple<string, byte[]> ship in stockShips) {
                GameObject shipEntry = (GameObject)Instantiate(shipEntryPrefab, Vector3.zero, Quaternion.identity);
                ShipEntry entry = shipEntry.GetComponent<ShipEntry>();//Restored to support the map editor call
                // The delete button is hidden whenever a GameSpace instance exists.
                if (GameSpace.instance != null) {
                    entry.deleteButton.SetActive(false);
                }
                if (firstEntry == null) {//Just collecting a ref 
                    firstEntry = entry;
                }

                // Stock rows carry raw bytes instead of a FileInfo; the date label is hidden
                // because there is no file time to show.
                entry.data = ship.Item2;

                entry.text.text = ship.Item1;
                entry.dateText.gameObject.SetActive(false);
                // scrolly container specific
                shipEntry.transform.SetParent(shipFilePanel.transform);
                shipEntry.transform.localScale = new Vector3(1f, 1f, 1f);
                shipEntry.transform.localPosition = new Vector3(0f, 0f, 0f); ;
            }

            // The first stock ship is auto-selected only when the editor has nothing loaded, so a
            // refresh never replaces the current choice.
            if (elop != null && elop.buildShipContainer == null && firstEntry != null) {
                BuildShipItem buildShipItem = firstEntry.GetComponent<BuildShipItem>();
                buildShipItem.Init(firstEntry.data);
                ShipRowClicked(firstEntry);
            }
        } else if (viewMode == VIEWMODE.CUSTOM) {//CUSTOM
            string shipsDir = FileManager.GetShipsDir();
            var directory = new DirectoryInfo(shipsDir);
            // Every .dat file is fully loaded before filtering, so refresh cost grows with the
            // number of saved ships.
            FileInfo[] fileInfos = directory.GetFiles("*.dat");

            shipsViewing.Clear();
            foreach (FileInfo f in fileInfos) {
                BuildShipData data = new BuildShipData();
                data.LoadShip(f.FullName);

                // skip if the ships current data doesn't get through the filters
                bool skip = false;
                // Checked size boxes merge into one span, from the lowest chosen lower bound to
                // the highest chosen upper bound. Small alone gives 0 < size <= 75, and Small plus
                // Large gives 0 < size <= 300. With none checked the bounds stay -1 and
                // int.MaxValue, and every size passes.
                int minFilterSize = -1;
                int maxFilterSize = int.MaxValue;
                if (filterSizeSmall != null && filterSizeSmall.isOn) {
                    minFilterSize = 0;
                    maxFilterSize = 75;
                }
                if (filterSizeMedium != null && filterSizeMedium.isOn) {
                    if (minFilterSize < 0)
                        minFilterSize = 75;
                    maxFilterSize = 150;
                }
                if (filterSizeLarge != null && filterSizeLarge.isOn) {
                    if (minFilterSize < 0)
                        minFilterSize = 150;
                    maxFilterSize = 300;
                }
                if (filterSizeHuge != null && filterSizeHuge.isOn) {
                    if (minFilterSize < 0)
                        minFilterSize = 300;
                    maxFilterSize = int.MaxValue;
                }
                // The lower bound is exclusive and the upper inclusive, so a size of exactly 75
                // belongs to Small and not to Medium.
                int shipSize = data.GetFilterHullCount();
                if (shipSize <= minFilterSize || shipSize > maxFilterSize) {
                    skip = true;
                }
                // Module toggles are combined with AND: a ship must contain every checked module
                // type to stay. With none checked, hasModuleType stays true.
                bool hasModuleType = true;
                if (filterEngine != null && filterEngine.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.ENGINE);
                if (filterLathe != null && filterLathe.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.LATHE);
                if (filterLaser != null && filterLaser.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.PARTICLEBEAM);
                if (filterCannon != null && filterCannon.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.CANNON);
                if (filterMissile != null && filterMissile.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.MISSILELAUNCHER);
                if (filterParticleBeam != null && filterParticleBeam.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.SPACE);
                if (filterTank != null && filterTank.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.TANK);
                if (filterPort != null && filterPort.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.PORT);
                if (filterGuppy != null && filterGuppy.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.CARGODRONE);
                if (filterShield != null && filterShield.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.SHIELD);
                if (filterFighters != null && filterFighters.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.FIGHTERBASE);
                if (filterGrabber != null && filterGrabber.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.PARTICLEGRABBER);
                if (filterMK7 != null && filterMK7.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.MK7);
                if (filterDischarge != null && filterDischarge.isOn)
                    hasModuleType = hasModuleType && data.HasFilterModuleType(ShipPlan.ModuleType.DISCHARGE);
                if (!skip && hasModuleType) {
                    shipsViewing.Add(new Tuple<FileInfo, BuildShipData>(f, data));
                }
            }
            //Sorting FileInfos because they're the easiest (but not likely fastest) to sort
            int sortMethod = GameSettings.sortShipEditor;
            // Time order is newest first because f2 is compared with f1. Name order is ascending
            // and case-insensitive, since both file names are upper-cased.
            if (sortMethod == 0) {//TIME
                shipsViewing.Sort(
                    delegate (Tuple<FileInfo, BuildShipData> f1, Tuple<FileInfo, BuildShipData> f2) {
                        return f2.Item1.LastWriteTime.CompareTo(f1.Item1.LastWriteTime);
                    }
                );
            } else {//NAME (ID is also here, but disregarded for this type of browsing)
                shipsViewing.Sort(
                    delegate (Tuple<FileInfo, BuildShipData> f1, Tuple<FileInfo, BuildShipData> f2) {
                        return f1.Item1.Name.ToUpper().CompareTo(f2.Item1.Name.ToUpper());
                    }
                );
            }

            // A new filter or sort always returns to the first page.
            currentPage = 0;
            ShowShipPage();
        } else if (viewMode == VIEWMODE.ONLINE) {//ONLINE
            // Uses the same size-span rule as custom mode, but stores the result in fields so the
            // coroutine and later page fetches reuse it.
            currentPage = 0;
            minOnlineSize = -1;
            maxOnlineSize = int.MaxValue;
            if (filterSizeSmall != null && filterSizeSmall.isOn) {
                minOnlineSize = 0;
                maxOnlineSize = 75;
            }
            if (filterSizeMedium != null && filterSizeMedium.isOn) {
                if (minOnlineSize < 0)
                    minOnlineSize = 75;
                maxOnlineSize = 150;
            }
            if (filterSizeLarge != null && filterSizeLarge.isOn) {
                if (minOnlineSize < 0)
                    minOnlineSize = 150;
                maxOnlineSize = 300;
            }
            if (filterSizeHuge != null && filterSizeHuge.isOn) {
                if (minOnlineSize < 0)
                    minOnlineSize = 300;
                maxOnlineSize = int.MaxValue;
            }

            // No rows are rebuilt here; they appear after the download finishes.
            RetrieveOnlineShips();
        }
    }

    bool retrievingOnlineShips = false;
    /// <summary>
    /// Calls are ignored while a fetch is in flight, so only one request runs at a time. The paging
    /// buttons also check the flag and do nothing meanwhile.
    /// </summary>
    public void RetrieveOnlineShips() {
        if (retrievingOnlineShips == false) {
            retrievingOnlineShips = true;
            StartCoroutine(RetrieveOnlineShipsCo());
        }
    }

    IEnumerator RetrieveOnlineShipsCo() {
        string url = "http://shipexchange.example/particlefleet/queryShips.php";
        // The request posts the zero-based page, the page size, the ID and text filter boxes, the
        // size bounds and each module toggle as 1 or 0, so the server returns one filtered page.
        WWWForm form = new WWWForm();
        form.AddField("query", "shiplist");
        form.AddField("hash", SimpleMD5.Hash(FileManager.GetKey()));
        form.AddField("page", currentPage);
        form.AddField("pageSize", SHIPS_PER_PAGE);
        form.AddField("idStart", onlineIDFilter.text);
        form.AddField("textFilter", onlineTextFilter.text);
        form.AddField("minSizeFilter", minOnlineSize);
        form.AddField("maxSizeFilter", maxOnlineSize);
        form.AddField("engineFilter", (filterEngine != null && filterEngine.isOn) ? 1 : 0);
        form.AddField("latheFilter", (filterLathe != null && filterLathe.isOn) ? 1 : 0);
        form.AddField("laserFilter", (filterLaser != null && filterLaser.isOn) ? 1 : 0);
        form.AddField("cannonFilter", (filterCannon != null && filterCannon.isOn) ? 1 : 0);
        form.AddField("missileFilter", (filterMissile != null && filterMissile.isOn) ? 1 : 0);
        form.AddField("pbeamFilter", (filterParticleBeam != null && filterParticleBeam.isOn) ? 1 : 0);
        form.AddField("tankFilter", (filterTank != null && filterTank.isOn) ? 1 : 0);
        form.AddField("portFilter", (filterPort != null && filterPort.isOn) ? 1 : 0);
        form.AddField("dischargerFilter", (filterDischarge != null && filterDischarge.isOn) ? 1 : 0);
        form.AddField("guppyFilter", (filterGuppy != null && filterGuppy.isOn) ? 1 : 0);
        form.AddField("shieldFilter", (filterShield != null && filterShield.isOn) ? 1 : 0);
        form.AddField("fightersFilter", (filterFighters != null && filterFighters.isOn) ? 1 : 0);
        form.AddField("grabberFilter", (filterGrabber != null && filterGrabber.isOn) ? 1 : 0);
        form.AddField("mk7Filter", (filterMK7 != null && filterMK7.isOn) ? 1 : 0);
        // The coroutine resumes when the download ends, whether it succeeded or not.
        WWW www = new WWW(url, form);
        yield return www;
        try {
            // The body is gzip-compressed text. A response whose first character is '2' is dropped
            // without parsing and leaves the previous list in place; anything else is parsed as
            // XML.
            string result = Decompress(www.bytes);
            if (result.Length > 0 && result[0] == '2') {
            } else {
                GetShipsFromData(XDocument.Parse(result));
                showOnlineShipPagePending = true;//The next frame will show this (after because xml is being parsed)
            }

        } catch (Exception e) {
            // Any failure here (a failed download, a non-gzip body, malformed XML or a bad number)
            // is only logged. The flag below is still cleared, so the next request can start.
            Debug.Log(e.ToString());
            Debug.Log(e.StackTrace);
        }
        retrievingOnlineShips = false;
    }
    /// <summary>
    /// The old list is cleared first. Each &lt;s&gt; element needs i, t, p and d children: i
    /// becomes the id, t the ts field, p the topic and d the base64 ship data. A child that is
    /// absent or a value that is not numeric throws, and the coroutine's catch handles it.
    /// </summary>
    void GetShipsFromData(XDocument xdoc) {
        onlineShipList.Clear();
        var query = from rec in xdoc.Descendants("s")
                    select new { i = rec.Element("i").Value, t = rec.Element("t").Value, p = rec.Element("p").Value, d = rec.Element("d").Value };
        //then loop that, creating it and adding to the list
        foreach (var rec in query) {
            onlineShipList.Add(new OnlineShip(int.Parse(rec.i), int.Parse(rec.t), int.Parse(rec.p), rec.d));
        }
    }
    /// <summary>
    /// Reads the whole decompressed stream as text using StreamReader's default encoding detection;
    /// input that is not gzip throws.
    /// </summary>
    string Decompress(byte[] gzip) {//We require gzip because this decompressor doesn't ascribe to the BOM 
        MemoryStream originalStream = new MemoryStream(gzip);
        GZipInputStream stream = new GZipInputStream(originalStream);//Using the SharpZipLib product
        StreamReader streamReader = new StreamReader(stream);
        return streamReader.ReadToEnd();
    }
    bool showOnlineShipPagePending = false;
    /// <summary>
    /// Shows all of onlineShipList without slicing, because the server already returned just one
    /// page. Online rows never offer delete.
    /// </summary>
    void ShowOnlineShipPage() {//We don't do GetShipsFromData at all, this goes right to showing what we have now - used because of sequence 
        showOnlineShipPagePending = false;
        ShipEntry[] shipEntries = shipFilePanel.transform.GetComponentsInChildren<ShipEntry>();
        foreach (ShipEntry se in shipEntries) {
            se.DestroyShipEntry();
        }

        ShipEntry firstEntry = null;
        for (int i = 0; i < onlineShipList.Count; i++) {
            GameObject shipEntry = (GameObject)Instantiate(shipEntryPrefab, Vector3.zero, Quaternion.identity);
            ShipEntry entry = shipEntry.GetComponent<ShipEntry>();//Restored to support the map editor call
            // for now we don't have an environment where it would make sense to mass delete online ships!!!
            entry.deleteButton.SetActive(false);
            if (firstEntry == null) {//Just collecting a ref 
                firstEntry = entry;
            }

            // The row label is the ship name, and the second line reads like "#42 [author]", built
            // from the online id and the ship's author. onlineID receives the topic number, not
            // the id.
            entry.data = onlineShipList[i].data;
            entry.text.text = onlineShipList[i].bsd.shipName;
            entry.dateText.text = "#" + onlineShipList[i].id + " [" + onlineShipList[i].bsd.shipAuthor + "]";
            // scrolly container specific
            entry.onlineID = onlineShipList[i].topic;
            shipEntry.transform.SetParent(shipFilePanel.transform);
            shipEntry.transform.localScale = new Vector3(1f, 1f, 1f);
            shipEntry.transform.localPosition = new Vector3(0f, 0f, 0f); ;
        }

        if (elop != null && elop.buildShipContainer == null && firstEntry != null) {
            BuildShipItem buildShipItem = firstEntry.GetComponent<BuildShipItem>();
            buildShipItem.Init(firstEntry.data);
            ShipRowClicked(firstEntry);
        }
    }
    /// <summary>
    /// Builds rows only for the current page's slice of shipsViewing. Page 2 at 5 per page covers
    /// indexes 10 to 14, clamped to the list length, so 12 ships show only indexes 10 and 11. Rows
    /// receive just their FileInfo; only the auto-selected first row is initialised from disk here.
    /// </summary>
    void ShowShipPage() {
        ShipEntry[] shipEntries = shipFilePanel.transform.GetComponentsInChildren<ShipEntry>();
        foreach (ShipEntry se in shipEntries) {
            se.DestroyShipEntry();
        }

        ShipEntry firstEntry = null;
        int first = currentPage * SHIPS_PER_PAGE;
        int last = first + SHIPS_PER_PAGE;
        if (last > shipsViewing.Count)
            last = shipsViewing.Count;
        for (int i = first; i < last; i++) {
            Tuple<FileInfo, BuildShipData> file = shipsViewing[i];

            GameObject shipEntry = (GameObject)Instantiate(shipEntryPrefab, Vector3.zero, Quaternion.identity);
            ShipEntry entry = shipEntry.GetComponent<ShipEntry>();//Restored to support the map editor call
            if (GameSpace.instance != null) {
                entry.deleteButton.SetActive(false);
            }
            if (firstEntry == null) {//Just collecting a ref 
                firstEntry = entry;
            }

            entry.file = file.Item1;
            // scrolly container specific
            shipEntry.transform.SetParent(shipFilePanel.transform);
            shipEntry.transform.localScale = new Vector3(1f, 1f, 1f);
            shipEntry.transform.localPosition = new Vector3(0f, 0f, 0f); ;
        }

        if (elop != null && elop.buildShipContainer == null && firstEntry != null) {
            BuildShipItem buildShipItem = firstEntry.GetComponent<BuildShipItem>();
            buildShipItem.Init(firstEntry.file);
            ShipRowClicked(firstEntry);
        }
    }
    /// <summary>
    /// Custom paging: 12 ships at 5 per page give pageCount 3, so the page advances only while
    /// currentPage is below 2. Online paging cannot know the total, so it advances whenever the
    /// last page came back full and then fetches the new page from the server.
    /// </summary>
    public void IncreasePage() {
        if (viewMode == VIEWMODE.ONLINE && retrievingOnlineShips == true) {//online is being handled let out some logic
            return;
        }
        pageCount = Mathf.CeilToInt((float)shipsViewing.Count / SHIPS_PER_PAGE);
        if (currentPage < (pageCount - 1) || (viewMode == VIEWMODE.ONLINE && onlineShipList.Count >= SHIPS_PER_PAGE)) {
            currentPage++;
            if (viewMode == VIEWMODE.CUSTOM) {
                ShowShipPage();
            } else {
                RetrieveOnlineShips();//we can't be here unless online, don't have to check
            }
        }
    }

    /// <summary>
    /// Never goes below page 0. Online mode fetches the previous page again, since only one page is
    /// kept locally.
    /// </summary>
    public void DecreasePage() {
        if (viewMode == VIEWMODE.ONLINE && retrievingOnlineShips == true) {//online is being handled let out some logic
            return;
        }
        if (currentPage > 0) {
            currentPage--;
            if (viewMode == VIEWMODE.CUSTOM) {
                ShowShipPage();
            } else {
                RetrieveOnlineShips();//we can't be here unless online, don't have to check
            }
        }
    }

    /// <summary>
    /// Both sort buttons save the choice through GameSettings.Write and rebuild the list; 0 means
    /// time order and any other value means name order.
    /// </summary>
    public void TimeSortClicked() {
        GameSettings.sortShipEditor = 0;
        GameSettings.Write();
        RefreshShipList();
    }

    public void NameSortClicked() {
        GameSettings.sortShipEditor = 1;
        GameSettings.Write();
        RefreshShipList();
    }

    /// <summary>
    /// Stock mode refreshes at once, because its list is not paged and needs no size calculation.
    /// </summary>
    public void StockClicked() {
        stockControlPanel.SetActive(true);
        customControlPanel.SetActive(false);
        viewMode = VIEWMODE.STOCK;
        RefreshShipList();
    }

    public void CustomClicked() {
        stockControlPanel.SetActive(false);
        customControlPanel.SetActive(true);
        viewMode = VIEWMODE.CUSTOM;
        //we have to do this after one frame to allow sizes to refresh right
        Invoke("DelayedRefreshShipList", 1f / 30f);
    }

    public void OnlineClicked() {
        stockControlPanel.SetActive(false);
        customControlPanel.SetActive(true);
        viewMode = VIEWMODE.ONLINE;
        // Uses the same short delay as custom mode. DelayedRefreshShipList recomputes the page
        // size before refreshing, so the first online request already uses the fitted size.
        Invoke("DelayedRefreshShipList", 1f / 30f);
    }

    void DelayedRefreshShipList() {
        UpdateShipsPerPage();
        RefreshShipList();
    }
    public enum MODE { OPENINGPANEL, SHIPEDITOR, MAPEDITOR }
    public enum VIEWMODE { STOCK, CUSTOM, ONLINE }

    /// <summary>
    /// One entry of the online listing, decoded eagerly. The constructor turns the base64 text into
    /// bytes and parses them into bsd, so invalid base64 or ship data throws while the list is
    /// being built.
    /// </summary>
    public class OnlineShip {
        public int id;
        public int ts;
        public int topic;
        public byte[] data;
        public BuildShipData bsd;
        public OnlineShip(int id, int ts, int topic, string data64) {
            this.id = id;
            this.ts = ts;
            this.topic = topic;
            this.data = System.Convert.FromBase64String(data64);
            this.bsd = new BuildShipData();
            bsd.LoadShip(data);
        }

    }

}
