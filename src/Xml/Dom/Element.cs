using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace agsXMPP.Xml.Dom
{
    /// <summary>
    /// An XML element with its attributes and children. Typed elements derive from it and set
    /// their tag and namespace in their constructors. As an XmlSerializer member it is written as
    /// its own XML and read back through the element factory.
    /// </summary>
    public class Element : Node, IXmlSerializable
    {
        private string m_TagName;
        private string m_Namespace;
        private Dictionary<string, string> m_Attributes = new Dictionary<string, string>();
        private NodeList m_ChildNodes;

        public Element()
        {
            m_ChildNodes = new NodeList(this);
        }

        public Element(string tagName) : this()
        {
            m_TagName = tagName;
        }

        public Element(string tagName, string ns) : this(tagName)
        {
            m_Namespace = ns;
        }

        public string TagName
        {
            get { return m_TagName; }
            set { m_TagName = value; }
        }

        public string Namespace
        {
            get { return m_Namespace; }
            set { m_Namespace = value; }
        }

        public NodeList ChildNodes
        {
            get { return m_ChildNodes; }
        }

        /// <summary>
        /// The text of the element and all its descendants; setting it replaces the children
        /// with that text.
        /// </summary>
        public string Value
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Node n in m_ChildNodes)
                    sb.Append(n is Text ? ((Text)n).Value : ((Element)n).Value);
                return sb.ToString();
            }
            set
            {
                m_ChildNodes.Clear();
                if (value != null)
                    m_ChildNodes.Add(new Text(value));
            }
        }

        public string GetAttribute(string name)
        {
            string value;
            return m_Attributes.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// A null value removes the attribute.
        /// </summary>
        public void SetAttribute(string name, string value)
        {
            if (value == null)
                m_Attributes.Remove(name);
            else
                m_Attributes[name] = value;
        }

        public void RemoveAttribute(string name)
        {
            m_Attributes.Remove(name);
        }

        /// <summary>
        /// The enum member the attribute names, or -1 when it is absent or names no member.
        /// </summary>
        public object GetAttributeEnum(string name, Type enumType)
        {
            string value = GetAttribute(name);
            if (value != null && Enum.GetNames(enumType).Contains(value))
                return Enum.Parse(enumType, value);
            return Enum.ToObject(enumType, -1);
        }

        public Element SelectSingleElement(string tagName)
        {
            return m_ChildNodes.OfType<Element>().FirstOrDefault(e => e.TagName == tagName);
        }

        /// <summary>
        /// The first child whose type is exactly the given type.
        /// </summary>
        public Element SelectSingleElement(Type type)
        {
            return m_ChildNodes.OfType<Element>().FirstOrDefault(e => e.GetType() == type);
        }

        /// <summary>
        /// The children whose type is exactly the given type.
        /// </summary>
        public ElementList SelectElements(Type type)
        {
            ElementList list = new ElementList();
            list.AddRange(m_ChildNodes.OfType<Element>().Where(e => e.GetType() == type));
            return list;
        }

        public bool HasTag(Type type)
        {
            return SelectSingleElement(type) != null;
        }

        public bool HasTag(string tagName)
        {
            return SelectSingleElement(tagName) != null;
        }

        public void AddChild(Node node)
        {
            m_ChildNodes.Add(node);
        }

        /// <summary>
        /// Replaces the child of the same type as the new one, or adds it.
        /// </summary>
        public void ReplaceChild(Element element)
        {
            RemoveTag(element.GetType());
            AddChild(element);
        }

        public void RemoveTag(Type type)
        {
            foreach (Element e in SelectElements(type))
                m_ChildNodes.Remove(e);
        }

        public void RemoveTag(string tagName)
        {
            Element e = SelectSingleElement(tagName);
            if (e != null)
                m_ChildNodes.Remove(e);
        }

        /// <summary>
        /// The text of the child with that tag, null when there is none.
        /// </summary>
        public string GetTag(string tagName)
        {
            Element e = SelectSingleElement(tagName);
            return e == null ? null : e.Value;
        }

        /// <summary>
        /// Sets the text of the child with that tag, adding the child in this element's namespace.
        /// </summary>
        public void SetTag(string tagName, string text)
        {
            Element e = SelectSingleElement(tagName);
            if (e == null)
            {
                e = new Element(tagName, m_Namespace);
                AddChild(e);
            }
            e.Value = text;
        }

        /// <summary>
        /// The children as XML text.
        /// </summary>
        public string InnerXml
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Node n in m_ChildNodes)
                    n.Render(sb, m_Namespace);
                return sb.ToString();
            }
        }

        internal override void Render(StringBuilder sb, string parentNamespace)
        {
            sb.Append('<').Append(m_TagName);
            if (m_Namespace != null && m_Namespace != parentNamespace)
                sb.Append(" xmlns=\"").Append(Escape(m_Namespace, true)).Append('"');
            foreach (KeyValuePair<string, string> a in m_Attributes)
                sb.Append(' ').Append(a.Key).Append("=\"").Append(Escape(a.Value, true)).Append('"');
            if (m_ChildNodes.Count == 0)
            {
                sb.Append("/>");
                return;
            }
            sb.Append('>').Append(InnerXml).Append("</").Append(m_TagName).Append('>');
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            string xml = reader.ReadInnerXml().Trim();
            if (xml.Length == 0)
                return;
            Element e = StreamParser.Parse(xml);
            m_TagName = e.TagName;
            m_Namespace = e.Namespace;
            foreach (KeyValuePair<string, string> a in e.m_Attributes)
                SetAttribute(a.Key, a.Value);
            foreach (Node n in e.ChildNodes.ToArray())
                AddChild(n);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteRaw(ToString());
        }
    }
}
