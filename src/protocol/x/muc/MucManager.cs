using agsXMPP.protocol.client;
using agsXMPP.protocol.x.data;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.x.muc
{
    /// <summary>
    /// Multi-user chat over a connection: joining and leaving rooms, unlocking a new room and
    /// inviting to it.
    /// </summary>
    public class MucManager
    {
        private XmppClientConnection m_Connection;

        public MucManager(XmppClientConnection connection)
        {
            m_Connection = connection;
        }

        /// <summary>
        /// Enters the room as nickname, creating it when it does not exist; disableHistory asks
        /// for no past messages.
        /// </summary>
        public void JoinRoom(Jid room, string nickname, bool disableHistory)
        {
            Presence pres = new Presence();
            pres.To = new Jid(room.User, room.Server, nickname);
            Element x = new Element("x", Uri.MUC);
            if (disableHistory)
            {
                Element history = new Element("history", Uri.MUC);
                history.SetAttribute("maxchars", "0");
                x.AddChild(history);
            }
            pres.AddChild(x);
            m_Connection.Send(pres);
        }

        public void LeaveRoom(Jid room, string nickname)
        {
            Presence pres = new Presence();
            pres.Type = PresenceType.unavailable;
            pres.To = new Jid(room.User, room.Server, nickname);
            m_Connection.Send(pres);
        }

        /// <summary>
        /// The owner submits the default configuration, which unlocks a newly created room.
        /// </summary>
        public void AcceptDefaultConfiguration(Jid room)
        {
            IQ iq = new IQ(IqType.set);
            iq.GenerateId();
            iq.To = room;
            Element query = new Element("query", Uri.MUC_OWNER);
            Data form = new Data();
            form.Type = XDataFormType.submit;
            query.AddChild(form);
            iq.AddChild(query);
            m_Connection.Send(iq);
        }

        /// <summary>
        /// Invites through the room, which passes the invitation on to the invitee.
        /// </summary>
        public void Invite(Jid to, Jid room, string reason)
        {
            Message msg = new Message();
            msg.To = room;
            Element x = new Element("x", Uri.MUC_USER);
            Element invite = new Element("invite", Uri.MUC_USER);
            invite.SetAttribute("to", to.ToString());
            if (reason != null)
                invite.SetTag("reason", reason);
            x.AddChild(invite);
            msg.AddChild(x);
            m_Connection.Send(msg);
        }
    }
}
