/*
 * Carries a received message together with the connection it came in on, fixed at construction.
 * The chat example reads it by casting the argument of WorkSpace's MessageArrived event.
 */
using System;
using agsXMPP.protocol.client;

namespace agsXMPP.LansaRen
{
    public class MessageArrivedEventArgs : EventArgs
    {
        private XmppClientConnection m_Connection;
        private Message m_Message;

        public MessageArrivedEventArgs(XmppClientConnection connection, Message message)
        {
            m_Connection = connection;
            m_Message = message;
        }

        public XmppClientConnection Connection
        {
            get { return m_Connection; }
        }

        public Message Message
        {
            get { return m_Message; }
        }
    }
}
