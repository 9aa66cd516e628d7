/*
 * Sends service discovery get queries, for items or for information, to a JID. Both public methods
 * build their query element and pass it to Query. Query wraps it in an iq of type get and sends it
 * through the connection's IqGrabber, together with the callback and the caller's data.
 */
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.disco
{
    /// <summary>
    /// Sends disco queries through the connection's IqGrabber, so the answer reaches the callback.
    /// </summary>
    public class DiscoManager
    {
        private XmppClientConnection m_Connection;

        public DiscoManager(XmppClientConnection connection)
        {
            m_Connection = connection;
        }

        public void DiscoverItems(Jid to, IqCB cb, object data)
        {
            Query(to, new DiscoItems(), cb, data);
        }

        public void DiscoverInformation(Jid to, IqCB cb, object data)
        {
            Query(to, new DiscoInfo(), cb, data);
        }

        private void Query(Jid to, Element query, IqCB cb, object data)
        {
            IQ iq = new IQ(IqType.get);
            iq.To = to;
            iq.AddChild(query);
            m_Connection.IqGrabber.SendIq(iq, cb, data);
        }
    }
}
