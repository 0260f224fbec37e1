using UnityEngine;
using System.Globalization;
using System.Xml;

/// <summary>
/// Small XML helpers for the settings file and the server replies. Each WriteNode appends
/// &lt;name&gt;text&lt;/name&gt; under parent, in the text the matching read expects: bools as
/// "True"/"False", numbers in the current culture (as int.Parse and float.Parse read them), int arrays
/// as "3,7", and colours as r, g, b and a child elements that ReadColorNode reads.
/// </summary>
public class XMLHelper {

	public static void WriteNode(XmlElement parent, string name, bool value) {
		WriteNode(parent, name, value ? "True" : "False");
	}

	public static void WriteNode(XmlElement parent, string name, int value) {
		WriteNode(parent, name, value.ToString());
	}

	public static void WriteNode(XmlElement parent, string name, float value) {
		WriteNode(parent, name, value.ToString());
	}

	/// <summary>A null string is written as an empty element.</summary>
	public static void WriteNode(XmlElement parent, string name, string value) {
		XmlElement node = parent.OwnerDocument.CreateElement(name);
		if (!string.IsNullOrEmpty(value)) {
			node.InnerText = value;
		}
		parent.AppendChild(node);
	}

	public static void WriteNode(XmlElement parent, string name, int[] value) {
		WriteNode(parent, name, string.Join(",", value));
	}

	/// <summary>The channels go in the invariant culture, so a comma decimal never mixes them up.</summary>
	public static void WriteNode(XmlElement parent, string name, Color value) {
		XmlElement node = parent.OwnerDocument.CreateElement(name);
		parent.AppendChild(node);
		WriteNode(node, "r", value.r.ToString(CultureInfo.InvariantCulture));
		WriteNode(node, "g", value.g.ToString(CultureInfo.InvariantCulture));
		WriteNode(node, "b", value.b.ToString(CultureInfo.InvariantCulture));
		WriteNode(node, "a", value.a.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>The text of the child element; throws when there is none.</summary>
	public static string ReadStringNode(XmlNode node, string name) {
		return node.SelectSingleNode(name).InnerText;
	}

	public static int ReadIntNode(XmlNode node, string name) {
		return int.Parse(ReadStringNode(node, name));
	}

	public static Color ReadColorNode(XmlNode node, string name) {
		XmlNode colorNode = node.SelectSingleNode(name);
		return new Color(
			float.Parse(ReadStringNode(colorNode, "r"), CultureInfo.InvariantCulture),
			float.Parse(ReadStringNode(colorNode, "g"), CultureInfo.InvariantCulture),
			float.Parse(ReadStringNode(colorNode, "b"), CultureInfo.InvariantCulture),
			float.Parse(ReadStringNode(colorNode, "a"), CultureInfo.InvariantCulture));
	}

	public static bool NodeExists(XmlNode node, string name) {
		return node.SelectSingleNode(name) != null;
	}

	/// <summary>"3,7" gives [3, 7], an empty text an empty array; a bad number throws.</summary>
	public static int[] GetIntArrayFromCSV(string csv) {
		if (csv.Trim().Length == 0) {
			return new int[0];
		}
		string[] parts = csv.Split(',');
		int[] values = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++) {
			values[i] = int.Parse(parts[i].Trim());
		}
		return values;
	}
}
