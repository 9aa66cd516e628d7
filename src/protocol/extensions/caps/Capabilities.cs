/*
 * The entity capabilities element c in the caps namespace, with node and ver attributes.
 * XmppClientConnection keeps one instance, sets ver to ClientVersion and attaches it to each
 * presence it sends when EnableCapabilities is on; nothing there sets Node.
 */
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.extensions.caps
{
    /// <summary>
    /// The entity capabilities a presence carries: the client's node and version.
    /// </summary>
    public class Capabilities : Element
    {
        public Capabilities()
        {
            this.TagName = "c";
            this.Namespace = Uri.CAPS;
        }

        public string Node
        {
            get
            {
                return GetAttribute("node");
            }
            set
            {
                SetAttribute("node", value);
            }
        }

        public string Version
        {
            get
            {
                return GetAttribute("ver");
            }
            set
            {
                SetAttribute("ver", value);
            }
        }
    }
}
