/*
 * Base of the iq, message and presence stanzas: the constructor fixes the tag name in the client
 * namespace, and To, From and Id map to the attributes of the same names. A Jid is stored as its
 * string form; a null Jid is passed to SetAttribute as null.
 */
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.Base
{
    /// <summary>
    /// What iq, message and presence share: the to, from and id attributes.
    /// </summary>
    public class Stanza : Element
    {
        /// <summary>
        /// Each subclass passes only its tag name, for example "iq", so every stanza lands in
        /// Uri.CLIENT.
        /// </summary>
        public Stanza(string tagName) : base(tagName, Uri.CLIENT)
        {
        }

        public Jid To
        {
            get
            {
                return GetAttribute("to");
            }
            set
            {
                SetAttribute("to", value == null ? null : value.ToString());
            }
        }

        public Jid From
        {
            get
            {
                return GetAttribute("from");
            }
            set
            {
                SetAttribute("from", value == null ? null : value.ToString());
            }
        }

        public string Id
        {
            get
            {
                return GetAttribute("id");
            }
            set
            {
                SetAttribute("id", value);
            }
        }
    }
}
