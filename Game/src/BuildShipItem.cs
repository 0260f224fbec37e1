using System.IO;

/// <summary>
/// The design on a ship-list row: loaded from a ship file (custom ships) or from NBT bytes (stock
/// and online ships). A file-backed item keeps its file so the editor can save back to it.
/// </summary>
public class BuildShipItem : BuildShipContainer {

	[System.NonSerialized]
	public FileInfo file;

	/// <summary>
	/// An empty or unreadable file (a ship just created) gives the default design.
	/// </summary>
	public void Init(FileInfo file) {
		this.file = file;
		BuildShipData data = new BuildShipData();
		if (!data.LoadShip(file.FullName)) {
			data.DefaultData();
		}
		AssignBuildShipData(data);
	}

	public void Init(byte[] data) {
		file = null;
		BuildShipData bsd = new BuildShipData();
		if (!bsd.LoadShip(data)) {
			bsd.DefaultData();
		}
		AssignBuildShipData(bsd);
	}
}
