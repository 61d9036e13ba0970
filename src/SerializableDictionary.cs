/// <summary>
/// Dictionary that XmlSerializer can save: each entry is an item element holding key and value
/// elements, filled by fresh serializers for TKey and TValue. WriteXml writes only items inside the
/// caller's open root, while ReadXml consumes the whole wrapper element.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute("dictionary")]
public class SerializableDictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>, System.Xml.Serialization.IXmlSerializable {
    
    public SerializableDictionary() {
    }
    
    public System.Xml.Schema.XmlSchema GetSchema() {
        return null;
    }
    
    public void ReadXml(System.Xml.XmlReader reader) {
        System.Xml.Serialization.XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(TKey));
        System.Xml.Serialization.XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TValue));
        // An empty element such as <dictionary/> has no end tag, so the flag is read before Read
        // and the method returns without calling ReadEndElement.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();
        if (wasEmpty) {
            return;
        }
        while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
            reader.ReadStartElement("item");
            reader.ReadStartElement("key");
            TKey key = (TKey)keySerializer.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadStartElement("value");
            TValue value = (TValue)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();
            // Add throws on a key already present, so duplicate keys stop the read partway with
            // earlier items already added.
            Add(key, value);
            reader.ReadEndElement();
            // Skips whitespace so the loop test sees the next item or the wrapper's end tag.
            reader.MoveToContent();
        }
        reader.ReadEndElement();
    }
    
    public void WriteXml(System.Xml.XmlWriter writer) {
        System.Xml.Serialization.XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(TKey));
        System.Xml.Serialization.XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TValue));
        foreach (TKey key in Keys) {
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
