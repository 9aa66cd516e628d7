using System.Collections.Generic;
using agsXMPP.protocol.client;

namespace agsXMPP
{
    /// <summary>
    /// Sends IQs and hands each answer to the callback registered for its id.
    /// </summary>
    public class IqGrabber
    {
        private XmppClientConnection m_Connection;
        private Dictionary<string, KeyValuePair<IqCB, object>> m_Grabbing = new Dictionary<string, KeyValuePair<IqCB, object>>();

        public IqGrabber(XmppClientConnection connection)
        {
            m_Connection = connection;
        }

        public void SendIq(IQ iq, IqCB cb, object data)
        {
            if (iq.Id == null)
                iq.GenerateId();
            lock (m_Grabbing)
                m_Grabbing[iq.Id] = new KeyValuePair<IqCB, object>(cb, data);
            m_Connection.Send(iq);
        }

        /// <summary>
        /// Passes an answer to its callback; false when none waits for it.
        /// </summary>
        internal bool Handle(IQ iq)
        {
            KeyValuePair<IqCB, object> grab;
            lock (m_Grabbing)
            {
                if (iq.Id == null || !m_Grabbing.TryGetValue(iq.Id, out grab))
                    return false;
                m_Grabbing.Remove(iq.Id);
            }
            grab.Key(m_Connection, iq, grab.Value);
            return true;
        }
    }
}
