/*
 * Makes a generic dictionary readable and writable through XmlSerializer. WriteXml emits one item
 * element per entry, each wrapping a key element and a value element written by per-type
 * XmlSerializers, and ReadXml walks that same nesting back, adding each pair to the dictionary.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using App.Security;

namespace Elder.Core.Collections
{
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, System.Xml.Serialization.IXmlSerializable
    {
        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema() { return null; }

        void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            // A self-closed dictionary element has no end tag, so once Read consumes it there is
            // nothing left and the method returns at once.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
            {
                return;
            }

            // The loop stops at the dictionary's own end element; MoveToContent at the end of each
            // pass skips whitespace so this check sees either the next item or that end element.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("dictionaryItem");
                reader.ReadStartElement(StringDecryptor.DecryptString2(8432));
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement(StringDecryptor.DecryptString2(8436));
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // New pairs are added to any entries already present, and a key read twice makes
                // Add throw.
                base.Add(key, value);
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // The caller writes the enclosing element, so only the entries go out here, in the
            // dictionary's enumeration order.
            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement(StringDecryptor.DecryptString2(8440));
                writer.WriteStartElement(StringDecryptor.DecryptString2(8444));
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();
                writer.WriteStartElement(StringDecryptor.DecryptString2(8448));
                TValue value = base[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

    }
}
