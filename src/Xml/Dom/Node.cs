using System.Text;

namespace agsXMPP.Xml.Dom
{
    /// <summary>
    /// A node of the element tree: an element or a piece of text.
    /// </summary>
    public abstract class Node
    {
        private Element m_Parent;

        /// <summary>
        /// The element that holds this node, null for a root.
        /// </summary>
        public Element Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        /// <summary>
        /// Writes the node as XML text; parentNamespace is the namespace in force around it.
        /// </summary>
        internal abstract void Render(StringBuilder sb, string parentNamespace);

        /// <summary>
        /// The node as standalone XML text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Render(sb, null);
            return sb.ToString();
        }

        internal static string Escape(string text, bool attribute)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append(attribute ? "&quot;" : "\""); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }
    }
}
