/*
 * A Dictionary that reads and writes itself as XML through IXmlSerializable. Each entry is an
 * "item" element holding "key" and "value" elements, and each of those wraps the XmlSerializer
 * output of the key or value. ReadXml adds to whatever the dictionary already holds and also
 * accepts an optional "items" wrapper, which WriteXml never writes. XmlToString renders the
 * WriteXml output as a string, and ToFormattedString produces an HTML list of bolded keys.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.IO;



/// <summary>
/// A dictionary object that is serializable using XML, mostly used for {Key} & {Value} pairs
/// </summary>
/// <typeparam name="TKey">Key type</typeparam>
/// <typeparam name="TValue">Value type</typeparam>
[XmlRoot("dictionary")]
public class SerializableDictionary<TKey, TValue>
		: Dictionary<TKey, TValue>, IXmlSerializable
{
    /// <summary>
    /// No schema is provided
    /// </summary>
    /// <returns></returns>
    public XmlSchema GetSchema() { return null; }

    /// <summary>
    /// Append values to an existing serializable dictionary instance
    /// </summary>
    /// <param name="reader"></param>
    public void ReadXml(XmlReader reader)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // This is read before moving past the start element, because an empty element such as
        // <dictionary/> has no content or end tag to consume.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();

        if (wasEmpty)
            return;

        try
        {
            bool hasItems = reader.IsStartElement("items");
            if (hasItems)
                reader.ReadStartElement("items");
            // Items are read until the closing tag of the wrapper or root is reached. Add throws
            // on a duplicate key, and that throw ends the loop.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add keeps existing entries, so reading into a filled dictionary merges the two,
                // and a key already present stops the read.
                Add(key, value);

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Any exception is swallowed, so the pairs added before the failure stay in the
            // dictionary.
            reader.ReadEndElement();
        }
        catch
        {
            //Do Nothing
        }
    }

    /// <summary>
    /// Generate an XML representation
    /// </summary>
    /// <param name="writer">the output stream to write XML contents</param>
    public void WriteXml(System.Xml.XmlWriter writer)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // No root or "items" element is written here; the caller's enclosing element serves as the
        // wrapper.
        foreach (TKey key in this.Keys)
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

    /// <summary>
    /// Generate an XML representation
    /// </summary>
    public string XmlToString()
    {
        TextWriter tw = new StringWriter();
        // The output is an XML fragment of item elements with no enclosing root.
        XmlTextWriter xw = new XmlTextWriter(tw);
        WriteXml(xw);
        xw.Close();
        tw.Close();

        tw.Dispose();

        return tw.ToString();
    }

    public string ToFormattedString()
    {
        return ToFormattedString(": ", "<br />");
    }

    public string ToFormattedString(string keyValueSeparator, string itemsSeparator)
    {
        string formattedString = string.Empty;
        foreach (TKey key in this.Keys)
        {
            if (!string.IsNullOrEmpty(formattedString)) formattedString += string.Format("{0}", itemsSeparator);
            // The separator sits inside the bold tag. For {"Beds": 3, "Baths": 2} with the
            // defaults, the output is "<b>Beds: </b>3<br /><b>Baths: </b>2".
            formattedString += string.Format("<b>{0}{1}</b>{2}", key, keyValueSeparator, this[key]);
        }

        return formattedString;
    }
}
