/*
 * Runs one XMPP client session per opening: Open raises a generation number and starts a
 * background thread. On that thread Run connects the socket and loops ReadStream, which writes a
 * stream header and passes each parsed element to Handle. Handle raises events or moves the login
 * along: stream features lead to registration, SASL PLAIN authentication or, once authenticated,
 * resource binding. The bind, session and roster answers come back as IqGrabber callbacks. State
 * changes go through m_Lock, and Disconnect compares generations so a finished run cannot tear
 * down a newer opening. Close writes the stream end and may wait on m_Ended before disconnecting.
 */
using System;
using System.Text;
using System.Threading;
using System.Xml;
using agsXMPP.Net;
using agsXMPP.Sasl;
using agsXMPP.Xml;
using agsXMPP.Xml.Dom;
using agsXMPP.protocol.client;
using agsXMPP.protocol.extensions.caps;
using agsXMPP.protocol.iq.agent;
using agsXMPP.protocol.iq.disco;
using agsXMPP.protocol.iq.roster;

namespace agsXMPP
{
    /// <summary>
    /// A client's connection to an XMPP server. Open returns at once; the stream runs on a
    /// background thread that registers (when asked), authenticates with SASL PLAIN, binds the
    /// resource, starts the session, fetches the roster and then raises the stanzas it reads as
    /// events. The same object may be opened again after it closed.
    /// </summary>
    public class XmppClientConnection
    {
        public delegate void RosterHandler(object sender, RosterItem item);
        public delegate void AgentHandler(object sender, Agent agent);

        /// <summary>
        /// The one socket reused by every opening; ReadStream parses it as the incoming stream, and
        /// Send locks on this object so that writes from the caller's thread and the reader thread
        /// do not interleave.
        /// </summary>
        private ClientSocket m_ClientSocket = new ClientSocket();
        /// <summary>
        /// HandleIq offers it every result or error iq first; callbacks such as OnBindResult
        /// receive the answer together with the state object that was given to SendIq.
        /// </summary>
        private IqGrabber m_IqGrabber;
        private RosterManager m_RosterManager;
        private PresenceManager m_PresenceManager;
        /// <summary>
        /// The same element instance is added as the child of every disco#info reply sent by
        /// HandleIq.
        /// </summary>
        private DiscoInfo m_DiscoInfo = new DiscoInfo();
        /// <summary>
        /// One shared instance: SendMyPresence overwrites its ver and attaches it to each presence
        /// it builds.
        /// </summary>
        private Capabilities m_Capabilities = new Capabilities();
        /// <summary>
        /// Written under m_Lock by SetState and Disconnect; Close and the XmppConnectionState
        /// property read it without the lock.
        /// </summary>
        private XmppConnectionState m_State = XmppConnectionState.Disconnected;
        private object m_Lock = new object();
        /// <summary>
        /// Raised by each Open; the reader thread keeps its own copy so that Disconnect can tell
        /// whether that run still owns the connection.
        /// </summary>
        private int m_Generation;
        /// <summary>
        /// Set on SASL success, so the features of the restarted stream lead to binding rather than
        /// to another authentication; Open clears it.
        /// </summary>
        private bool m_Authenticated;
        /// <summary>
        /// Copied from RegisterAccount by Open and cleared once registration succeeds, so that the
        /// next step is authentication.
        /// </summary>
        private bool m_Registering;
        /// <summary>
        /// The reader thread of the latest Open; Close compares against it so that the reader never
        /// waits on itself.
        /// </summary>
        private Thread m_Thread;
        /// <summary>
        /// Starts set because nothing is running; Open resets it, and a finished run or a failed
        /// connect sets it again.
        /// </summary>
        private ManualResetEventSlim m_Ended = new ManualResetEventSlim(true);

        public event XmlHandler OnReadXml;
        public event XmlHandler OnWriteXml;
        public event ObjectHandler OnRosterStart;
        public event ObjectHandler OnRosterEnd;
        public event RosterHandler OnRosterItem;
        public event ObjectHandler OnAgentStart;
        public event ObjectHandler OnAgentEnd;
        public event AgentHandler OnAgentItem;
        public event ObjectHandler OnLogin;
        public event ObjectHandler OnClose;
        public event ErrorHandler OnError;
        public event ErrorHandler OnSocketError;
        public event PresenceHandler OnPresence;
        public event MessageHandler OnMessage;
        public event IqHandler OnIq;
        public event XmppElementHandler OnAuthError;
        public event XmppElementHandler OnRegisterError;
        public event XmppElementHandler OnStreamError;
        public event ObjectHandler OnRegistered;
        public event ObjectHandler OnPasswordChanged;
        public event XmppConnectionStateHandler OnXmppConnectionStateChanged;
        public event SaslEventHandler OnSaslStart;

        /// <summary>
        /// The managers receive this connection so they can send through it; the defaults are port
        /// 5222, automatic presence after login and no show value.
        /// </summary>
        public XmppClientConnection()
        {
            m_IqGrabber = new IqGrabber(this);
            m_RosterManager = new RosterManager(this);
            m_PresenceManager = new PresenceManager(this);
            Port = 5222;
            AutoPresence = true;
            Show = ShowType.NONE;
        }

        /// <summary>
        /// The server's domain, the part after the @ of the account.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// The host to connect to; empty means Server.
        /// </summary>
        public string ConnectServer { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Resource { get; set; }
        public int Priority { get; set; }

        /// <summary>
        /// TLS from the first byte, to the Server name.
        /// </summary>
        public bool UseSSL { get; set; }
        public bool AutoResolveConnectServer { get; set; }
        public bool UseCompression { get; set; }

        /// <summary>
        /// Open first creates the account with in-band registration, then logs in with it.
        /// </summary>
        public bool RegisterAccount { get; set; }

        /// <summary>
        /// The presences sent carry Capabilities with ClientVersion.
        /// </summary>
        public bool EnableCapabilities { get; set; }
        public string ClientVersion { get; set; }

        /// <summary>
        /// Sends the presence by itself after login.
        /// </summary>
        public bool AutoPresence { get; set; }
        public string Status { get; set; }
        public ShowType Show { get; set; }
        public SocketConnectionType SocketConnectionType { get; set; }

        /// <summary>
        /// The full JID the server bound.
        /// </summary>
        public Jid MyJID { get; private set; }

        public Capabilities Capabilities
        {
            get { return m_Capabilities; }
        }

        /// <summary>
        /// What the client answers to a disco#info query.
        /// </summary>
        public DiscoInfo DiscoInfo
        {
            get { return m_DiscoInfo; }
        }

        public ClientSocket ClientSocket
        {
            get { return m_ClientSocket; }
        }

        public IqGrabber IqGrabber
        {
            get { return m_IqGrabber; }
        }

        public RosterManager RosterManager
        {
            get { return m_RosterManager; }
        }

        public PresenceManager PresenceManager
        {
            get { return m_PresenceManager; }
        }

        public XmppConnectionState XmppConnectionState
        {
            get { return m_State; }
        }

        /// <summary>
        /// Handlers go straight to the socket's OnReceive; because the socket object is reused,
        /// they stay attached across openings.
        /// </summary>
        public event BaseSocket.OnSocketDataHandler OnReadSocketData
        {
            add { m_ClientSocket.OnReceive += value; }
            remove { m_ClientSocket.OnReceive -= value; }
        }

        public event BaseSocket.OnSocketDataHandler OnWriteSocketData
        {
            add { m_ClientSocket.OnSend += value; }
            remove { m_ClientSocket.OnSend -= value; }
        }

        /// <summary>
        /// Connects anew, closing first a connection that is still open.
        /// </summary>
        public void Open()
        {
            // Ends any previous run first, tearing it down under the old generation number.
            Close();
            int generation;
            // Incrementing before the thread starts makes any later Disconnect from the old run a
            // no-op: for example, the first Open takes 1 and a second takes 2, after which the
            // thread of 1 can no longer close the socket.
            lock (m_Lock)
                generation = ++m_Generation;
            m_Authenticated = false;
            m_Registering = RegisterAccount;
            // Reset before the thread exists, so a Close that races the start waits for this run.
            m_Ended.Reset();
            SetState(XmppConnectionState.Connecting);
            // The lambda captures the local generation, not the field, so the thread keeps the
            // number of its own opening.
            m_Thread = new Thread(() => Run(generation));
            m_Thread.IsBackground = true;
            m_Thread.Start();
        }

        /// <summary>
        /// Ends the stream, waiting a little for the server to end its own so that nothing sent
        /// before is lost, then the socket; raises OnClose.
        /// </summary>
        public void Close()
        {
            // A Disconnected connection has no stream to end, so it goes straight to the
            // Disconnect below, which then returns at once.
            if (m_State != XmppConnectionState.Disconnected)
            {
                try
                {
                    // Any failure is ignored, since the socket may already be broken and teardown
                    // follows anyway.
                    Send("</stream:stream>");
                }
                catch (Exception)
                {
                }
                // On the reader thread (for example, when Handle closes after a stream error),
                // waiting would stall until the timeout, because only that thread sets m_Ended.
                if (Thread.CurrentThread != m_Thread)
                    m_Ended.Wait(TimeSpan.FromSeconds(2));
            }
            // Uses the current generation; whichever of Close and the reader's Run gets here first
            // does the teardown, and the other returns.
            Disconnect(m_Generation);
        }

        public void Send(Element e)
        {
            Send(e.ToString());
        }

        /// <summary>
        /// OnWriteXml sees the text before it is encoded, even if the write then throws.
        /// </summary>
        public void Send(string xml)
        {
            if (OnWriteXml != null)
                OnWriteXml(this, xml);
            byte[] data = Encoding.UTF8.GetBytes(xml);
            lock (m_ClientSocket)
                m_ClientSocket.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Sends the presence made of Show, Status and Priority.
        /// </summary>
        public void SendMyPresence()
        {
            // Show NONE leaves out the show child, a null Status leaves out the status child, and
            // Priority is always written (0 unless set).
            Presence pres = new Presence();
            pres.Show = Show;
            if (Status != null)
                pres.Status = Status;
            pres.Priority = Priority;
            if (EnableCapabilities)
            {
                // The shared instance gets the current ClientVersion every time before it is
                // attached to the new presence.
                m_Capabilities.Version = ClientVersion;
                pres.AddChild(m_Capabilities);
            }
            Send(pres);
        }

        /// <summary>
        /// Sets a new password for the account; OnPasswordChanged follows the server's consent.
        /// </summary>
        public void ChangePassword(string newPassword)
        {
            // Reuses the registration query with the current Username; only a result answer
            // updates Password and raises OnPasswordChanged, while an error answer raises nothing
            // here.
            SendRegistration(newPassword, (sender, iq, data) =>
            {
                if (iq.Type == IqType.result)
                {
                    Password = newPassword;
                    if (OnPasswordChanged != null)
                        OnPasswordChanged(this);
                }
            });
        }

        private void Run(int generation)
        {
            try
            {
                // Dials ConnectServer, or Server when ConnectServer is null or empty; the TLS host
                // name is passed only when UseSSL is set, and it is always Server.
                m_ClientSocket.Connect(string.IsNullOrEmpty(ConnectServer) ? Server : ConnectServer, Port, UseSSL ? Server : null);
            }
            catch (Exception ex)
            {
                // A failed connect sets the state directly instead of going through Disconnect, so
                // OnClose is not raised; m_Ended is still set so that Close does not wait.
                SetState(XmppConnectionState.Disconnected);
                if (OnSocketError != null)
                    OnSocketError(this, ex);
                m_Ended.Set();
                return;
            }
            SetState(XmppConnectionState.Connected);
            try
            {
                // ReadStream returns true after SASL success, and the loop then opens a fresh
                // stream on the same socket; an exception (such as the socket being closed by
                // Close) also ends the loop.
                while (ReadStream())
                {
                }
            }
            catch (Exception)
            {
                // The socket was closed or the stream broke off.
            }
            // Does nothing if Close or a newer Open has already torn down this run's opening.
            Disconnect(generation);
        }

        /// <summary>
        /// Opens a stream and reads it; true when it must start anew (after SASL success).
        /// </summary>
        private bool ReadStream()
        {
            // Called again for each stream, because after SASL success the client must send a new
            // header.
            Send("<?xml version='1.0'?><stream:stream to='" + Server + "' xmlns='" + Uri.CLIENT
                + "' xmlns:stream='" + Uri.STREAM + "' version='1.0'>");
            XmlReaderSettings settings = new XmlReaderSettings();
            // The reader must not close the socket when it is dropped, since the next stream after
            // SASL success reads from the same socket.
            settings.CloseInput = false;
            XmlReader reader = XmlReader.Create(m_ClientSocket, settings);
            // Positions the reader on the server's stream root, so each Read below steps through
            // that root's children.
            reader.MoveToContent();
            while (reader.Read())
            {
                // An end element reaching this loop is taken as the close of the server's stream,
                // which ends the run.
                if (reader.NodeType == XmlNodeType.EndElement)
                    return false;
                // Handle returns true only for SASL success, which restarts the stream.
                if (reader.NodeType == XmlNodeType.Element && Handle(StreamParser.ReadElement(reader)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Raises OnReadXml with the serialized element, then dispatches by stanza type or stream
        /// and SASL element; an exception from any handler or callback goes to OnError and reading
        /// continues.
        /// </summary>
        private bool Handle(Element el)
        {
            if (OnReadXml != null)
                OnReadXml(this, el.ToString());
            try
            {
                if (el is IQ)
                    HandleIq((IQ)el);
                else if (el is Message)
                {
                    if (OnMessage != null)
                        OnMessage(this, (Message)el);
                }
                else if (el is Presence)
                {
                    if (OnPresence != null)
                        OnPresence(this, (Presence)el);
                }
                else if (el.Namespace == Uri.STREAM && el.TagName == "features")
                    HandleFeatures(el);
                else if (el.Namespace == Uri.SASL && el.TagName == "success")
                {
                    // Must be set before the stream restarts, so that HandleFeatures on the new
                    // stream binds.
                    m_Authenticated = true;
                    SetState(XmppConnectionState.Authenticated);
                    return true;
                }
                else if (el.Namespace == Uri.SASL && el.TagName == "failure")
                {
                    // A failure is only reported; the stream stays open and no other attempt is
                    // made.
                    if (OnAuthError != null)
                        OnAuthError(this, el);
                }
                else if (el.Namespace == Uri.STREAM && el.TagName == "error")
                {
                    if (OnStreamError != null)
                        OnStreamError(this, el);
                    Close();
                }
            }
            catch (Exception ex)
            {
                if (OnError != null)
                    OnError(this, ex);
            }
            return false;
        }

        /// <summary>
        /// For example, with RegisterAccount set, the first features start registration, the
        /// register result starts authentication, success restarts the stream, and those new
        /// features lead here to binding.
        /// </summary>
        private void HandleFeatures(Element features)
        {
            if (m_Authenticated)
            {
                SetState(XmppConnectionState.Binding);
                IQ iq = new IQ(IqType.set);
                Element bind = new Element("bind", Uri.BIND);
                bind.SetTag("resource", Resource);
                iq.AddChild(bind);
                // Whether the features offer a session becomes the state object of OnBindResult
                // and decides whether a session iq follows.
                m_IqGrabber.SendIq(iq, OnBindResult, features.HasTag("session"));
            }
            else if (m_Registering)
            {
                SetState(XmppConnectionState.Registering);
                SendRegistration(Password, OnRegisterResult);
            }
            else
                Authenticate();
        }

        /// <summary>
        /// Serves both account creation and ChangePassword; only the callback differs.
        /// </summary>
        private void SendRegistration(string password, IqCB cb)
        {
            IQ iq = new IQ(IqType.set);
            iq.To = Server;
            Element query = new Element("query", Uri.IQ_REGISTER);
            query.SetTag("username", Username);
            query.SetTag("password", password);
            iq.AddChild(query);
            m_IqGrabber.SendIq(iq, cb, null);
        }

        /// <summary>
        /// On a result, authentication starts on the same stream without waiting for new features;
        /// any other answer passes its error child to OnRegisterError and closes the connection.
        /// </summary>
        private void OnRegisterResult(object sender, IQ iq, object data)
        {
            if (iq.Type == IqType.result)
            {
                m_Registering = false;
                if (OnRegistered != null)
                    OnRegistered(this);
                Authenticate();
            }
            else
            {
                if (OnRegisterError != null)
                    OnRegisterError(this, iq.SelectSingleElement("error"));
                Close();
            }
        }

        private void Authenticate()
        {
            SetState(XmppConnectionState.Authenticating);
            if (OnSaslStart != null)
                OnSaslStart(this, new SaslEventArgs());
            Element auth = new Element("auth", Uri.SASL);
            auth.SetAttribute("mechanism", "PLAIN");
            // The PLAIN message is an empty authorization id, a NUL, the username, a NUL and the
            // password, in UTF-8 and Base64; for example, Username "a" and Password "b" give the
            // bytes 00 61 00 62, which encode as "AGEAYg==".
            auth.Value = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + Username + "\0" + Password));
            Send(auth);
        }

        private void OnBindResult(object sender, IQ iq, object sessionOffered)
        {
            // The bound full JID is read from the bind child of the answer.
            MyJID = new Jid(iq.SelectSingleElement("bind").GetTag("jid"));
            // sessionOffered is the boxed bool from HandleFeatures; without a session, the login
            // goes straight on, passing the bind answer along.
            if ((bool)sessionOffered)
            {
                IQ session = new IQ(IqType.set);
                session.AddChild(new Element("session", Uri.SESSION));
                m_IqGrabber.SendIq(session, OnSessionStarted, null);
            }
            else
                OnSessionStarted(this, iq, null);
        }

        private void OnSessionStarted(object sender, IQ iq, object data)
        {
            // OnLogin is raised right after the roster request is sent, so it comes before
            // OnRosterStart and the roster items.
            SetState(XmppConnectionState.SessionStarted);
            IQ rosterIq = new IQ(IqType.get);
            rosterIq.AddChild(new Roster());
            m_IqGrabber.SendIq(rosterIq, OnRosterResult, null);
            if (AutoPresence)
                SendMyPresence();
            if (OnLogin != null)
                OnLogin(this);
        }

        private void OnRosterResult(object sender, IQ iq, object data)
        {
            // Start and end are raised even when the answer has no roster query, giving a bracket
            // with zero items between them.
            if (OnRosterStart != null)
                OnRosterStart(this);
            Roster roster = iq.Query as Roster;
            if (roster != null)
                RaiseRosterItems(roster);
            if (OnRosterEnd != null)
                OnRosterEnd(this);
        }

        private void RaiseRosterItems(Roster roster)
        {
            foreach (RosterItem item in roster.GetRoster())
            {
                if (OnRosterItem != null)
                    OnRosterItem(this, item);
            }
        }

        private void HandleIq(IQ iq)
        {
            // A result or error that IqGrabber claims goes nowhere else; one it does not claim
            // falls through to the checks below.
            if ((iq.Type == IqType.result || iq.Type == IqType.error) && m_IqGrabber.Handle(iq))
                return;
            // A roster push from the server raises its items like a roster answer and is
            // acknowledged with an empty result.
            if (iq.Type == IqType.set && iq.Query is Roster)
            {
                RaiseRosterItems((Roster)iq.Query);
                Send(Reply(iq));
            }
            else if (iq.Type == IqType.get && iq.Query is DiscoInfo)
            {
                IQ reply = Reply(iq);
                reply.AddChild(m_DiscoInfo);
                Send(reply);
            }
            else if (OnIq != null)
                OnIq(this, iq);
        }

        /// <summary>
        /// The reply carries the request's id so that the requester can match it, and is addressed
        /// to the requester.
        /// </summary>
        private static IQ Reply(IQ iq)
        {
            IQ reply = new IQ(IqType.result);
            reply.Id = iq.Id;
            reply.To = iq.From;
            return reply;
        }

        private void SetState(XmppConnectionState state)
        {
            lock (m_Lock)
                m_State = state;
            // Raised after the lock is released, so handlers never run while m_Lock is held.
            if (OnXmppConnectionStateChanged != null)
                OnXmppConnectionStateChanged(this, state);
        }

        /// <summary>
        /// Closes the socket of that opening, once, unless a later Open has taken over.
        /// </summary>
        private void Disconnect(int generation)
        {
            // Checking and setting in one locked step lets only the first caller for the current
            // generation proceed; a later caller, or a caller with an older generation, returns.
            lock (m_Lock)
            {
                if (generation != m_Generation || m_State == XmppConnectionState.Disconnected)
                    return;
                m_State = XmppConnectionState.Disconnected;
            }
            // Closing the socket makes a blocked read fail, which ends a reader that is still
            // running.
            m_ClientSocket.Disconnect();
            if (OnXmppConnectionStateChanged != null)
                OnXmppConnectionStateChanged(this, XmppConnectionState.Disconnected);
            if (OnClose != null)
                OnClose(this);
            // Set last, so a Close that is waiting resumes only after OnClose handlers have run.
            m_Ended.Set();
        }
    }
}
