/*
 * Keeps a table from namespace and tag name to element class, filled in the static constructor and
 * extendable through AddElementType. GetElement looks up the pair and creates an instance of the
 * class it finds, or a plain Element when there is none. It then stamps the requested tag and
 * namespace on the result. The table is shared by all callers, and every access to it takes a
 * lock.
 */
using System;
using System.Collections.Generic;
using agsXMPP.protocol.client;
using agsXMPP.protocol.extensions.caps;
using agsXMPP.protocol.iq.agent;
using agsXMPP.protocol.iq.businessdistrict;
using agsXMPP.protocol.iq.disco;
using agsXMPP.protocol.iq.rereplease;
using agsXMPP.protocol.iq.roster;
using agsXMPP.protocol.iq.UserInfo;
using agsXMPP.protocol.iq.vcard;
using agsXMPP.Xml.Dom;

namespace agsXMPP.Factory
{
    /// <summary>
    /// Maps a tag and namespace to the element class that stands for it, so that parsed XML
    /// comes out typed. Anything not listed becomes a plain Element.
    /// </summary>
    public static class ElementFactory
    {
        /// <summary>
        /// Keys are the namespace, a space and the tag, e.g. "jabber:iq:roster query", so the same
        /// tag in different namespaces maps to different classes.
        /// </summary>
        private static Dictionary<string, Type> m_Types = new Dictionary<string, Type>();

        static ElementFactory()
        {
            AddElementType("iq", Uri.CLIENT, typeof(IQ));
            AddElementType("message", Uri.CLIENT, typeof(Message));
            AddElementType("presence", Uri.CLIENT, typeof(Presence));
            AddElementType("query", Uri.IQ_ROSTER, typeof(Roster));
            AddElementType("item", Uri.IQ_ROSTER, typeof(RosterItem));
            AddElementType("vCard", Uri.VCARD, typeof(Vcard));
            AddElementType("PHOTO", Uri.VCARD, typeof(Photo));
            AddElementType("query", Uri.DISCO_INFO, typeof(DiscoInfo));
            AddElementType("identity", Uri.DISCO_INFO, typeof(DiscoIdentity));
            AddElementType("feature", Uri.DISCO_INFO, typeof(DiscoFeature));
            AddElementType("query", Uri.DISCO_ITEMS, typeof(DiscoItems));
            AddElementType("item", Uri.DISCO_ITEMS, typeof(DiscoItem));
            AddElementType("agent", Uri.IQ_AGENTS, typeof(Agent));
            AddElementType("c", Uri.CAPS, typeof(Capabilities));
            AddElementType("x", Uri.X_DATA, typeof(agsXMPP.protocol.x.data.Data));
            AddElementType("data", Uri.IBB, typeof(agsXMPP.protocol.extensions.ibb.Data));
            AddElementType("si", Uri.SI, typeof(agsXMPP.protocol.extensions.si.SI));
            AddElementType("file", Uri.SI_FILE_TRANSFER, typeof(agsXMPP.protocol.extensions.filetransfer.File));
            // These last entries use literal namespace strings rather than Uri constants.
            AddElementType("query", "jabber:iq:businessdistrict", typeof(BusinessDistrict));
            AddElementType("bditem", "jabber:iq:businessdistrict", typeof(BusinessDistrictItem));
            AddElementType("reReplease", "replease-temp", typeof(Rereplease));
            AddElementType("query", "jabber:iq:details", typeof(UserDetail));
        }

        /// <summary>
        /// Registers a class, which needs a parameterless constructor, for a tag and namespace.
        /// </summary>
        public static void AddElementType(string tagName, string ns, Type type)
        {
            // Assigning through the indexer replaces an existing entry for the same pair instead
            // of throwing, so a later registration wins.
            lock (m_Types)
                m_Types[ns + " " + tagName] = type;
        }

        public static Element GetElement(string tagName, string ns)
        {
            Type type;
            lock (m_Types)
                m_Types.TryGetValue(ns + " " + tagName, out type);
            // Activator.CreateInstance needs a public parameterless constructor, so a registered
            // class without one makes this call throw.
            Element e = type == null ? new Element() : (Element)Activator.CreateInstance(type);
            // Tag and namespace are set after construction, so they override whatever the class's
            // constructor set.
            e.TagName = tagName;
            e.Namespace = ns;
            return e;
        }
    }
}
