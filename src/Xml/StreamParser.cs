using System.IO;
using System.Xml;
using agsXMPP.Factory;
using agsXMPP.Xml.Dom;

namespace agsXMPP.Xml
{
    /// <summary>
    /// Reads XML into typed elements, each made by the element factory from its tag and
    /// namespace. The connection reads its stream through ReadElement.
    /// </summary>
    public static class StreamParser
    {
        /// <summary>
        /// Reads the element the reader stands on, with all its children, leaving the reader on
        /// its end.
        /// </summary>
        public static Element ReadElement(XmlReader reader)
        {
            Element e = ElementFactory.GetElement(reader.LocalName, reader.NamespaceURI);
            bool empty = reader.IsEmptyElement;
            while (reader.MoveToNextAttribute())
            {
                if (reader.Prefix != "xmlns" && reader.Name != "xmlns")
                    e.SetAttribute(reader.Name, reader.Value);
            }
            if (empty)
                return e;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        e.AddChild(ReadElement(reader));
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        e.AddChild(new Text(reader.Value));
                        break;
                    case XmlNodeType.EndElement:
                        return e;
                }
            }
            return e;
        }

        /// <summary>
        /// Parses XML text holding one element.
        /// </summary>
        public static Element Parse(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                return ReadElement(reader);
            }
        }
    }
}
