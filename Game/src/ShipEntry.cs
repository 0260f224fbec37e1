using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the ship browser's list. The panel fills in data (stock and online ships) or file
/// (custom ships); the row then loads its BuildShipItem, names itself after the file and shows the
/// hull icon. Clicks go to the ShipBrowserPanel above it.
/// </summary>
public class ShipEntry : MonoBehaviour {

	public Text text;
	public Text dateText;
	public GameObject deleteButton;
	public Image icon;

	[System.NonSerialized]
	public byte[] data;
	[System.NonSerialized]
	public FileInfo file;
	[System.NonSerialized]
	public int onlineID;
	/// <summary>Set by DestroyShipEntry: the row is going away at the end of the frame.</summary>
	[System.NonSerialized]
	public bool dead;
	[System.NonSerialized]
	public BuildShipItem bsi;

	void Awake() {
		bsi = GetComponent<BuildShipItem>();
	}

	/// <summary>
	/// Runs after the panel has set data or file. A custom row's text is its file name without
	/// ".dat", which DeleteShip turns back into the file's path.
	/// </summary>
	void Start() {
		Button rowButton = GetComponent<Button>();
		if (rowButton != null) {
			rowButton.onClick.AddListener(OnRowClicked);
		}
		if (deleteButton != null && deleteButton.GetComponent<Button>() != null) {
			deleteButton.GetComponent<Button>().onClick.AddListener(OnDeleteClicked);
		}
		if (file != null) {
			text.text = Path.GetFileNameWithoutExtension(file.Name);
			dateText.text = file.LastWriteTime.ToString("yyyy-MM-dd HH:mm");
		}
		LoadItem();
		RefreshIcon();
	}

	/// <summary>
	/// Loads the row's design into its BuildShipItem unless the panel has done so already.
	/// </summary>
	void LoadItem() {
		if (bsi.hullPlan != null) {
			return;
		}
		if (file != null) {
			bsi.Init(file);
		} else if (data != null) {
			bsi.Init(data);
		}
	}

	public void RefreshIcon() {
		int[,] hullPlan = bsi.hullPlan;
		if (hullPlan != null && hullPlan.Length > 0) {
			icon.sprite = BuildShipData.CreateIcon(hullPlan);
		}
	}

	public void OnRowClicked() {
		LoadItem();
		GetPanel().ShipRowClicked(this);
	}

	public void OnDeleteClicked() {
		GetPanel().DeleteShip(this);
	}

	public void DestroyShipEntry() {
		dead = true;
		Destroy(gameObject);
	}

	ShipBrowserPanel GetPanel() {
		for (Transform t = transform.parent; t != null; t = t.parent) {
			ShipBrowserPanel panel = t.GetComponent<ShipBrowserPanel>();
			if (panel != null) {
				return panel;
			}
		}
		return null;
	}
}
