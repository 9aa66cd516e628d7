/*
 * Builds a presence of a single subscription type addressed to a contact and writes it through the
 * owning connection's Send: subscribe asks, subscribed approves and unsubscribed refuses.
 */
namespace agsXMPP.protocol.client
{
    /// <summary>
    /// Sends the subscription presences of a connection.
    /// </summary>
    public class PresenceManager
    {
        private XmppClientConnection m_Connection;

        public PresenceManager(XmppClientConnection connection)
        {
            m_Connection = connection;
        }

        public void Subscribe(Jid to)
        {
            Send(to, PresenceType.subscribe);
        }

        public void ApproveSubscriptionRequest(Jid to)
        {
            Send(to, PresenceType.subscribed);
        }

        public void RefuseSubscriptionRequest(Jid to)
        {
            Send(to, PresenceType.unsubscribed);
        }

        /// <summary>
        /// The presence has only type and to; there are no show, status or priority children.
        /// </summary>
        private void Send(Jid to, PresenceType type)
        {
            Presence pres = new Presence();
            pres.Type = type;
            pres.To = to;
            m_Connection.Send(pres);
        }
    }
}
