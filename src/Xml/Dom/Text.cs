/*
 * Holds a run of character data as a tree node; when rendered, it is escaped, and a null value is
 * written as nothing.
 */
using System.Text;

namespace agsXMPP.Xml.Dom
{
    /// <summary>
    /// Character data inside an element.
    /// </summary>
    public class Text : Node
    {
        private string m_Value;

        public Text(string value)
        {
            m_Value = value;
        }

        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        internal override void Render(StringBuilder sb, string parentNamespace)
        {
            // Escape gets false here, so double quotes in text stay as they are and only &, < and
            // > become entities.
            sb.Append(Escape(m_Value ?? "", false));
        }
    }
}
