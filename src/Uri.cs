/*
 * Gathers the namespace strings of XMPP elements as constants, so that the element factory and
 * other code can refer to them by name.
 */
namespace agsXMPP
{
    /// <summary>
    /// The XMPP namespaces the library speaks.
    /// </summary>
    public static class Uri
    {
        /// <summary>
        /// STREAM belongs to the stream wrapper, while CLIENT is the namespace under which the
        /// factory registers iq, message and presence.
        /// </summary>
        public const string STREAM = "http://etherx.jabber.org/streams";
        public const string CLIENT = "jabber:client";
        public const string SASL = "urn:ietf:params:xml:ns:xmpp-sasl";
        public const string BIND = "urn:ietf:params:xml:ns:xmpp-bind";
        public const string SESSION = "urn:ietf:params:xml:ns:xmpp-session";
        public const string IQ_ROSTER = "jabber:iq:roster";
        public const string IQ_REGISTER = "jabber:iq:register";
        public const string IQ_SEARCH = "jabber:iq:search";
        public const string IQ_AGENTS = "jabber:iq:agents";
        public const string VCARD = "vcard-temp";
        public const string DISCO_INFO = "http://jabber.org/protocol/disco#info";
        public const string DISCO_ITEMS = "http://jabber.org/protocol/disco#items";
        /// <summary>
        /// BYTESTREAMS and the MUC namespaces are not registered in ElementFactory's static
        /// constructor, so elements in them parse as plain Element unless added later.
        /// </summary>
        public const string BYTESTREAMS = "http://jabber.org/protocol/bytestreams";
        public const string CAPS = "http://jabber.org/protocol/caps";
        public const string X_DATA = "jabber:x:data";
        public const string MUC = "http://jabber.org/protocol/muc";
        public const string MUC_USER = "http://jabber.org/protocol/muc#user";
        public const string MUC_OWNER = "http://jabber.org/protocol/muc#owner";
        public const string IBB = "http://jabber.org/protocol/ibb";
        public const string SI = "http://jabber.org/protocol/si";
        public const string SI_FILE_TRANSFER = "http://jabber.org/protocol/si/profile/file-transfer";
    }
}
