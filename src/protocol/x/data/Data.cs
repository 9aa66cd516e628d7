/*
 * jabber:x:data form element: an x tag whose type attribute reads and writes as XDataFormType,
 * with the enum name as the attribute text.
 */
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.x.data
{
    /// <summary>
    /// A data form (jabber:x:data).
    /// </summary>
    public class Data : Element
    {
        public Data()
        {
            this.TagName = "x";
            this.Namespace = Uri.X_DATA;
        }

        public XDataFormType Type
        {
            get
            {
                return (XDataFormType)GetAttributeEnum("type", typeof(XDataFormType));
            }
            set
            {
                SetAttribute("type", value.ToString());
            }
        }
    }
}
