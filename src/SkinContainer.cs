/*
 * Reads skin entries from an XML text asset in Resources into SkinContainer.skins through
 * XmlSerializer, following the element and attribute names declared below.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class Skin
{
	[XmlAttribute("name")]
	public string _name;
	
	[XmlElement("fullname")]
	public string fullname;
	
	[XmlElement("type")]
	public string Type;

	[XmlElement("quality")]
	public string quality;
}

[XmlRoot("ItemCollection")]
public class SkinContainer
{
	[XmlArray("Items"), XmlArrayItem("Item")]
	public List<Skin> skins = new List<Skin>();

	public static SkinContainer Load(string path)
	{
		// path is a Resources path, and the XML root has to be ItemCollection with Item entries
		// under Items.
		TextAsset _xml = Resources.Load<TextAsset>(path);
		XmlSerializer serializer = new XmlSerializer(typeof(SkinContainer));
		StringReader reader = new StringReader(_xml.text);
		SkinContainer config = serializer.Deserialize(reader) as SkinContainer;
		reader.Close();
		return config;
	}
}
