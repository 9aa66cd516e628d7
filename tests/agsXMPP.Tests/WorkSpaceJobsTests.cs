/*
 * Integration tests that pair WorkSpace.Instance, logged in as a freshly registered user, with a
 * second library connection for a fresh peer user. xUnit builds a new class instance per test, so
 * the constructor logs both in before each test and Dispose closes both after it. PeerPresence and
 * PeerMessage attach a filtered handler to the peer and return its Waiter, so they must be called
 * before the action whose stanza they wait for. The tests cover messages in both directions,
 * ignored stanzas, subscriptions, vCards, group chat, discovery and a custom iq.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Text;
using agsXMPP.LansaRen;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.disco;
using agsXMPP.protocol.iq.rereplease;
using agsXMPP.protocol.iq.vcard;
using agsXMPP.protocol.x.data;
using agsXMPP.protocol.x.muc;
using Xunit;

namespace agsXMPP.Tests
{
    /// <summary>
    /// The workspace against a peer connection of the library, both logged in to the local server.
    /// </summary>
    [Collection("WorkSpace")]
    public class WorkSpaceJobsTests : IDisposable
    {
        private readonly WorkSpace m_Ws;
        private readonly string m_User;
        /// <summary>
        /// This field initializer runs before the constructor body, so the peer's account name is
        /// ready when Peer registers it.
        /// </summary>
        private readonly string m_PeerUser = Server.NewUser();
        private readonly XmppClientConnection m_Peer;

        public WorkSpaceJobsTests()
        {
            // The workspace logs in first, then the peer registers and logs in; m_Ws is read after
            // the workspace login.
            m_User = Server.LoginWorkSpace();
            m_Ws = WorkSpace.Instance;
            m_Peer = Server.Peer(m_PeerUser);
        }

        public void Dispose()
        {
            m_Peer.Close();
            m_Ws.Con.Close();
        }

        private string Me
        {
            get { return m_User + "@localhost"; }
        }

        private string PeerJid
        {
            get { return m_PeerUser + "@localhost"; }
        }

        private Waiter PeerPresence(Func<Presence, bool> which)
        {
            Waiter w = new Waiter();
            // The handler stays attached for the peer's lifetime. Only stanzas that pass the
            // filter set the Waiter, so an earlier unrelated presence does not satisfy the wait.
            m_Peer.OnPresence += (s, p) => { if (which(p)) w.Set(s, p); };
            return w;
        }

        private Waiter PeerMessage(Func<Message, bool> which)
        {
            Waiter w = new Waiter();
            m_Peer.OnMessage += (s, m) => { if (which(m)) w.Set(s, m); };
            return w;
        }

        [Fact]
        public void MessagesBothWays()
        {
            Waiter atPeer = PeerMessage(m => m.Body != null);
            // The fourth argument is expected to travel as a msglog child, and WorkSpace adds a
            // sendtime child of its own.
            m_Ws.SendMessage(PeerJid, "MESSAGE_hi", MessageType.chat, "log1");
            atPeer.Wait();
            Message sent = (Message)atPeer.Args;
            Assert.Equal("MESSAGE_hi", sent.Body);
            Assert.Equal("log1", sent.GetTag("msglog"));
            Assert.NotNull(sent.GetTag("sendtime"));

            // Both handlers are attached before the peer sends, because the reply can arrive at
            // once.
            Waiter arrived = new Waiter(), form = new Waiter();
            m_Ws.MessageArrived += arrived.Handler;
            m_Ws.XMessageArrived += form.Handler;
            Message reply = new Message();
            reply.Type = MessageType.chat;
            reply.To = m_Ws.Con.MyJID;
            reply.Body = "MESSAGE_back";
            reply.SetTag("sendtime", "2026-01-02 03:04:05");
            m_Peer.Send(reply);
            arrived.Wait();
            // The received message is turned into a row as in ChatRowTests. The row must keep the
            // sendtime the peer set and name the peer user as sender.
            MedChatItem row = MessageHandle.GetChatItem(ChatDirection.IN, ((MessageArrivedEventArgs)arrived.Args).Message);
            Assert.Equal("back", row.MessageBody);
            Assert.Equal("2026-01-02 03:04:05", row.MsgSendTime);
            Assert.Equal(m_PeerUser, row.MessageFromUser);

            // A message that carries only a data form, with no body, is expected to raise
            // XMessageArrived.
            Message withForm = new Message();
            withForm.Type = MessageType.chat;
            withForm.To = m_Ws.Con.MyJID;
            Data data = new Data();
            data.Type = XDataFormType.form;
            withForm.AddChild(data);
            m_Peer.Send(withForm);
            form.Wait();
        }

        [Fact]
        public void OwnResourcesAndBytestreamDataAreLeftAlone()
        {
            // Handlers can run on the connection's thread, so the list is locked both where it is
            // filled and where it is read.
            System.Collections.Generic.List<string> bodies = new System.Collections.Generic.List<string>();
            m_Ws.MessageArrived += (s, e) => { lock (bodies) bodies.Add(((MessageArrivedEventArgs)e).Message.Body); };
            // A second session of the workspace's own user, with resource other, sends to the
            // workspace.
            XmppClientConnection other = Server.Peer(m_User, false, "other");
            // Of the two messages from the own account, only the groupchat one is expected to
            // reach MessageArrived; the chat one is dropped.
            foreach (MessageType type in new[] { MessageType.chat, MessageType.groupchat })
            {
                Message own = new Message();
                own.Type = type;
                own.To = m_Ws.Con.MyJID;
                own.Body = "MESSAGE_" + type;
                other.Send(own);
            }
            for (int i = 0; i < 2; i++)
            {
                Message fromPeer = new Message();
                fromPeer.Type = MessageType.chat;
                fromPeer.To = m_Ws.Con.MyJID;
                fromPeer.Body = "MESSAGE_" + i;
                // The first peer message carries an in-band bytestream data child and is expected
                // to be dropped, so MESSAGE_1 is the only one that arrives from the peer.
                if (i == 0)
                    fromPeer.AddChild(new agsXMPP.protocol.extensions.ibb.Data());
                m_Peer.Send(fromPeer);
            }
            // Waits until two bodies have arrived; sorting them makes the comparison independent
            // of arrival order.
            Waiter.Until(() => { lock (bodies) return bodies.Count == 2; });
            other.Close();
            Assert.Equal(new[] { "MESSAGE_1", "MESSAGE_groupchat" }, bodies.OrderBy(b => b));
        }

        [Fact]
        public void FriendRequestsAndPresence()
        {
            // All waiters and handlers are set up before SendAddFriendMessage, since the answers
            // can come back quickly.
            Waiter subscribeAtPeer = PeerPresence(p => p.Type == PresenceType.subscribe);
            Waiter push = new Waiter(), subscribed = new Waiter(), changed = new Waiter(), subscribe = new Waiter(), unsubscribe = new Waiter();
            m_Ws.RosterItem += push.Handler;
            m_Ws.PresenceSubscribed += subscribed.Handler;
            m_Ws.PresenceChanged += (s, e) => { if (((PresenceEventArgs)e).Presence.From.Bare == PeerJid) changed.Set(s, e); };
            m_Ws.PresenceSubscribe += subscribe.Handler;
            m_Ws.PresenceUnsubscribe += unsubscribe.Handler;

            // Adding a friend is expected both to send a subscribe presence to the peer and to
            // cause a roster push whose sender is the peer's RosterItem.
            m_Ws.SendAddFriendMessage(PeerJid, false);
            subscribeAtPeer.Wait();
            push.Wait();
            Assert.Equal(PeerJid, ((agsXMPP.protocol.iq.roster.RosterItem)push.Sender).Jid.ToString());
            // When the peer approves, the workspace sees subscribed and then the peer's presence.
            // The PresenceChanged filter checks the bare JID because other presences pass through
            // that event too.
            m_Peer.PresenceManager.ApproveSubscriptionRequest(Me);
            subscribed.Wait();
            changed.Wait();

            Waiter subscribedAtPeer = PeerPresence(p => p.Type == PresenceType.subscribed);
            // The reverse direction: the peer asks, the workspace approves, and the peer receives
            // subscribed.
            m_Peer.PresenceManager.Subscribe(Me);
            subscribe.Wait();
            m_Ws.ApproveSubscription(PeerJid);
            subscribedAtPeer.Wait();

            // A refusal from the peer reaches PresenceUnsubscribe, and RefuseSubscription from the
            // workspace sends unsubscribed to the peer.
            m_Peer.PresenceManager.RefuseSubscriptionRequest(Me);
            unsubscribe.Wait();
            Waiter refusedAtPeer = PeerPresence(p => p.Type == PresenceType.unsubscribed);
            m_Ws.RefuseSubscription(PeerJid);
            refusedAtPeer.Wait();
        }

        [Fact]
        public void VcardsAreStoredAndAnnounced()
        {
            Waiter subscribedAtPeer = PeerPresence(p => p.Type == PresenceType.subscribed);
            m_Peer.PresenceManager.Subscribe(Me);
            // The approval is sent only after the workspace session has started, so the peer is
            // subscribed before the vCard changes.
            Waiter.Until(() => m_Ws.Con.XmppConnectionState == XmppConnectionState.SessionStarted);
            m_Ws.ApproveSubscription(PeerJid);
            subscribedAtPeer.Wait();

            int changes = 0;
            // Each vCard change is expected to reach subscribers as a presence with status
            // VCARD_CHANGED: one for the nickname and one for the photo, two in all.
            m_Peer.OnPresence += (s, p) => { if (p.Status == "VCARD_CHANGED") changes++; };
            m_Ws.SetMyVCardNickName("Nick");
            m_Ws.SetMyVCardPhoto(new byte[] { 1, 2, 3 });
            Waiter.Until(() => changes == 2);

            Waiter card = new Waiter();
            // The peer fetches the workspace user's vCard through IqGrabber, which routes the
            // result iq to the callback, then checks both stored fields.
            VcardIq get = new VcardIq(IqType.get);
            get.To = Me;
            m_Peer.IqGrabber.SendIq(get, (s, iq, d) => card.Set(s, iq), null);
            card.Wait();
            Vcard vcard = ((IQ)card.Args).Vcard;
            Assert.Equal("Nick", vcard.Nickname);
            Assert.Equal(new byte[] { 1, 2, 3 }, vcard.Photo.Image);

            // The peer stores its own vCard with a set iq that has no To. GetFriendVcard is then
            // expected to raise FriendVcardEvent with the result iq as its sender.
            VcardIq set = new VcardIq(IqType.set);
            set.Vcard.Nickname = "Peer";
            m_Peer.Send(set);
            Waiter friend = new Waiter();
            m_Ws.FriendVcardEvent += friend.Handler;
            m_Ws.GetFriendVcard(PeerJid);
            friend.Wait();
            Assert.Equal("Peer", ((IQ)friend.Sender).Vcard.Nickname);
        }

        [Fact]
        public void GroupChat()
        {
            // A random room name keeps the test from reusing an existing room.
            string room = "r" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@conference.localhost";
            // CreateRoom is expected to invite the listed peer, who sees the invitation as a
            // normal message that contains an invite.
            Waiter invited = PeerMessage(m => m.Type == MessageType.normal && m.ToString().Contains("invite"));
            m_Ws.CreateRoom(room, "owner", new ObservableCollection<string> { PeerJid }, false, "come", "please");
            invited.Wait();
            Waiter joined = PeerPresence(p => p.From.ToString() == room + "/bee" && p.Type == PresenceType.available);
            MucManager peerMuc = new MucManager(m_Peer);
            // The peer joins as bee with history disabled, and the test waits for that nickname's
            // available presence from the room.
            peerMuc.JoinRoom(room, "bee", true);
            joined.Wait();

            Waiter arrived = new Waiter();
            // Only groupchat messages set this waiter, since other messages can also arrive.
            m_Ws.MessageArrived += (s, e) => { if (((MessageArrivedEventArgs)e).Message.Type == MessageType.groupchat) arrived.Set(s, e); };
            Message msg = new Message();
            msg.Type = MessageType.groupchat;
            msg.To = room;
            msg.Body = "MESSAGE_hello room";
            m_Peer.Send(msg);
            arrived.Wait();
            // The sender of a room message is the nickname in the resource.
            Assert.Equal("bee", MessageHandle.GetChatItem(ChatDirection.IN, ((MessageArrivedEventArgs)arrived.Args).Message).MessageFromUser);

            // Leaving and rejoining as owner are checked from the peer's side, through the room's
            // unavailable and available presences for that nickname.
            Waiter left = PeerPresence(p => p.From.ToString() == room + "/owner" && p.Type == PresenceType.unavailable);
            m_Ws.LeaveRoom(room, "owner");
            left.Wait();
            Waiter back = PeerPresence(p => p.From.ToString() == room + "/owner" && p.Type == PresenceType.available);
            m_Ws.JoinRoom(room, "owner", false);
            back.Wait();

            StringBuilder written = new StringBuilder();
            // Everything the workspace writes is recorded, so the join it makes in answer to the
            // invitation can be inspected.
            m_Ws.Con.OnWriteXml += (s, xml) => { lock (written) written.Append(xml); };
            Waiter selfJoined = PeerPresence(p => p.From.ToString() == room + "/" + Me && p.Type == PresenceType.available);
            // An invitation whose reason is CHECK_1 is expected to make the workspace join by
            // itself with its bare JID as nickname, asking for no history through maxchars 0.
            peerMuc.Invite(Me, room, "CHECK_1");
            selfJoined.Wait();
            lock (written)
                Assert.Contains("maxchars=\"0\"", written.ToString());
        }

        [Fact]
        public void DiscoveryAndCustomIq()
        {
            // The workspace is expected to list the server's proxy.localhost component among its
            // proxy services after login; the test waits until it appears.
            Waiter.Until(() => agsXMPP.LansaRen.Util.Services.Proxy.Contains(new Jid("proxy.localhost")));

            Waiter info = new Waiter();
            // The peer asks the workspace client for disco info. The answer must list the MUC
            // feature and both disco features, plus an identity of category client, type mobile
            // and name pc.
            new DiscoManager(m_Peer).DiscoverInformation(m_Ws.Con.MyJID, (s, iq, d) => info.Set(s, iq), null);
            info.Wait();
            DiscoInfo answer = (DiscoInfo)((IQ)info.Args).Query;
            Assert.True(answer.HasFeature(Uri.MUC) && answer.HasFeature(Uri.DISCO_INFO) && answer.HasFeature(Uri.DISCO_ITEMS));
            Xml.Dom.Element identity = answer.SelectSingleElement(typeof(DiscoIdentity));
            Assert.Equal("client mobile pc", identity.GetAttribute("category") + " " + identity.GetAttribute("type") + " " + identity.GetAttribute("name"));

            Waiter custom = new Waiter();
            // Only iqs that carry a Rereplease query set this waiter.
            m_Ws.Con.OnIq += (s, iq) => { if (iq.Rereplease != null) custom.Set(s, iq); };
            RerepleaseIq req = new RerepleaseIq();
            req.Type = IqType.set;
            req.To = m_Ws.Con.MyJID;
            req.Rereplease.Sale = "7";
            // A set iq with this custom query, sent by the peer, must reach the workspace's OnIq
            // with its Sale value intact.
            m_Peer.Send(req);
            custom.Wait();
            Assert.Equal("7", ((IQ)custom.Args).Rereplease.Sale);
        }
    }
}
