using System.IO;
using System.Xml;

namespace ralmeVio.Web
{
    /// <summary>
    /// Reads a dictionary back from its serialized item list.
    /// </summary>
    public static class SerializableDictionary
    {
        /// <summary>
        /// Accepts a fragment of item elements with no root element of its own.
        /// </summary>
        public static global::SerializableDictionary<TKey, TValue> DeserializeXml<TKey, TValue>(this string serializedXml)
        {
            global::SerializableDictionary<TKey, TValue> dictionary = new global::SerializableDictionary<TKey, TValue>();

            // The items root wraps the fragment so the reader sees one document element. An empty
            // input gives "<items></items>".
            TextReader textRdr = new StringReader(string.Format("<items>{0}</items>", serializedXml));

            // Create an XmlReader
            XmlReader reader = XmlReader.Create(textRdr);

            // read to data
            dictionary.ReadXml(reader);

            return dictionary;
        }
    }
}
