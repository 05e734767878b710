using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Turns data into XML text and back, so it can be kept as a PlayerPrefs string.
/// </summary>
public class XMLSerializer {

	public static string Serialize<T>(T data)
	{
		StringWriter writer = new StringWriter();
		new XmlSerializer(typeof(T)).Serialize(writer, data);
		return writer.ToString();
	}

	public static T Deserialize<T>(string content)
	{
		return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(content));
	}
}
