/*
 * Dictionary that XmlSerializer can read and write. Each entry is an item element holding a key
 * element and a value element, and each of these is filled by an XmlSerializer for its type.
 * WriteXml writes only the entries; the serializer writes the enclosing element.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

[XmlRoot("dictionary")]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
{
	public SerializableDictionary() : base()
	{
	}

	public XmlSchema GetSchema()
	{
		return null;
	}
	public void ReadXml(XmlReader reader)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		// An empty element has no entries, so reading past it leaves the reader after the
		// dictionary.
		bool wasEmpty = reader.IsEmptyElement;
		reader.Read();

		if (wasEmpty)
			return;

		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");

			reader.ReadStartElement("key");
			TKey key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();

			reader.ReadStartElement("value");
			TValue value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();

			// Add throws on a duplicate key in the XML.
			this.Add(key, value);
			reader.ReadEndElement();
			// Skips whitespace so the loop test sees the next item or the closing tag.
			reader.MoveToContent();
		}
		// Consumes the dictionary's closing tag.
		reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		foreach (TKey key in Keys)
		{
			writer.WriteStartElement("item");

			writer.WriteStartElement("key");
			keySerializer.Serialize(writer, key);
			writer.WriteEndElement();

			writer.WriteStartElement("value");
			TValue value = this[key];
			valueSerializer.Serialize(writer, value);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}
	}
}
