/// <summary>
/// Checks corporate-name (CN) keys. The key scheme is not in these files and must not be made up, so
/// CheckKey refuses every key: the CN panel then answers "Invalid Key" and submits nothing.
/// </summary>
public class CNEncoder {

	public static bool CheckKey(string key, out uint msgId, out uint msgInfo) {
		msgId = 0;
		msgInfo = 0;
		return false;
	}
}
