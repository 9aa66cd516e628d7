/*
 * Gives a roster item's jid and name attributes as properties; a null Jid is passed to
 * SetAttribute as null rather than as text.
 */
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.Base
{
    /// <summary>
    /// An item naming a contact: its jid and name attributes.
    /// </summary>
    public class RosterItem : Element
    {
        public Jid Jid
        {
            get
            {
                return GetAttribute("jid");
            }
            set
            {
                SetAttribute("jid", value == null ? null : value.ToString());
            }
        }

        public string Name
        {
            get
            {
                return GetAttribute("name");
            }
            set
            {
                SetAttribute("name", value);
            }
        }
    }
}
