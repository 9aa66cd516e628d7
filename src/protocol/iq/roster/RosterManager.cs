/*
 * Adds or removes contacts on the server roster. Each call wraps one RosterItem in a Roster query
 * inside an iq set with a generated id, and sends it with no callback. Removal sends the same item
 * with its subscription set to remove.
 */
using agsXMPP.protocol.client;

namespace agsXMPP.protocol.iq.roster
{
    /// <summary>
    /// Changes the server-side roster of a connection with roster sets.
    /// </summary>
    public class RosterManager
    {
        private XmppClientConnection m_Connection;

        public RosterManager(XmppClientConnection connection)
        {
            m_Connection = connection;
        }

        public void AddRosterItem(Jid jid)
        {
            Set(new RosterItem(jid));
        }

        public void RemoveRosterItem(Jid jid)
        {
            RosterItem item = new RosterItem(jid);
            item.Subscription = SubscriptionType.remove;
            Set(item);
        }

        private void Set(RosterItem item)
        {
            IQ iq = new IQ(IqType.set);
            iq.GenerateId();
            Roster roster = new Roster();
            roster.AddChild(item);
            iq.AddChild(roster);
            m_Connection.Send(iq);
        }
    }
}
