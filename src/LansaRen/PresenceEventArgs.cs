/*
 * Carries a presence stanza together with the connection it came in on, fixed at construction. The
 * chat example reads it by casting the argument of WorkSpace's PresenceChanged event.
 */
using System;
using agsXMPP.protocol.client;

namespace agsXMPP.LansaRen
{
    public class PresenceEventArgs : EventArgs
    {
        private XmppClientConnection m_Connection;
        private Presence m_Presence;

        public PresenceEventArgs(XmppClientConnection connection, Presence presence)
        {
            m_Connection = connection;
            m_Presence = presence;
        }

        public XmppClientConnection Connection
        {
            get { return m_Connection; }
        }

        public Presence Presence
        {
            get { return m_Presence; }
        }
    }
}
