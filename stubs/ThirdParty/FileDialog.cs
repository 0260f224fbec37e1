// Stands in for a native "open file" dialog (a platform file-browser plugin): there is no desktop
// here, so the host sets the path the player would pick.

/// <summary>An open-file dialog whose answer the host sets beforehand.</summary>
public class FileDialog {
	/// <summary>The path the next dialog returns; null or empty means the player cancelled.</summary>
	public static string path;

	public static string OpenFilePanel(string title, string extension) {
		return path;
	}
}
