/*
 * Keeps one lazily created client workspace that owns a single XmppClientConnection, built and
 * wired once in Init and reused for every login or account registration. Login and Register copy
 * server, account and transport settings onto that connection, refresh the advertised disco
 * identity and features, then call Open. When the library reports a successful login, the
 * workspace sends its own presence, looks up the server's services and requests its own vcard.
 * Presence, message, roster, error and state events from the connection are filtered and raised
 * again as this class's own EventHandler events, and sent and received traffic is appended to two
 * in-memory log strings. The vcard, message, room and friend-request methods all go through that
 * shared connection, and the vcard setters rely on MyVcard, which is filled only when the vcard
 * reply arrives.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Text;

using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using Newtonsoft.Json.Linq;

using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.agent;
using agsXMPP.protocol.iq.roster;
using agsXMPP.protocol.iq.vcard;
using agsXMPP.Net;
using agsXMPP.Sasl;
using agsXMPP.protocol.iq.disco;
using agsXMPP.Xml.Dom;

namespace agsXMPP.LansaRen
{
    /// <summary>
    /// Shared workspace of the XMPP client
    /// </summary>
    public class WorkSpace : INotifyPropertyChanged
    {

        #region << MyRegion >>
        /// <summary>
        /// The single shared instance. The Instance getter creates it on first read, and Load
        /// replaces it.
        /// </summary>
        private static WorkSpace m_instance;
        #endregion

        #region << EventHandlers >>
        /// <summary>
        /// EventHandler for Socket Errors
        /// </summary>
        public event EventHandler SocketError;

        /// <summary>
        ///  Eventhandler for authentication errors
        /// </summary>
        public event EventHandler AuthError;

        /// <summary>
        /// Eventhandler for Presence
        /// </summary>
        public event EventHandler PresenceSubscribe;

        /// <summary>
        /// Eventhandler for Presence
        /// </summary>
        public event EventHandler PresenceSubscribed;

        /// <summary>
        /// Eventhandler for Presence
        /// </summary>
        public event EventHandler PresenceUnsubscribe;

        /// <summary>
        /// Eventhandler for Presence
        /// </summary>
        public event EventHandler PresenceChanged;

        /// <summary>
        /// Eventhandler for Message
        /// </summary>
        public event EventHandler MessageArrived;

        /// <summary>
        /// Eventhandler for data form Message
        /// </summary>
        public event EventHandler XMessageArrived;

        /// <summary>
        /// Eventhandler for connection closed
        /// </summary>
        public event EventHandler XmppConClosed;

        /// <summary>
        /// Eventhandler for login success
        /// </summary>
        public event EventHandler LoginSuccess;

        /// <summary>
        /// Eventhandler for roster start
        /// </summary>
        public event EventHandler RosterStart;

        /// <summary>
        /// Eventhandler for roster end
        /// </summary>
        public event EventHandler RosterEnd;
        /// <summary>
        /// Eventhandler for roster ITEM
        /// </summary>
        public event EventHandler RosterItem;

        /// <summary>
        /// Eventhandler for Register OK
        /// </summary>
        public event EventHandler RegisterOk;

        /// <summary>
        /// Eventhandler for Register Error
        /// </summary>
        public event EventHandler RegisterError;

        /// <summary>
        /// Eventhandler for password changed
        /// </summary>
        public event EventHandler ChangePasswordSuccessEvent;

        /// <summary>
        /// Eventhandler for account logged in elsewhere
        /// </summary>
        public event EventHandler SendUserConflictErrorEvent;

        /// <summary>
        /// Eventhandler for connection disconnected
        /// </summary>
        public event EventHandler XmppConnectionStateDisconnectedEvent;

        /// <summary>
        /// Eventhandler for own Vcard received
        /// </summary>
        public event EventHandler MyVcardOkEvent;

        /// <summary>
        /// Eventhandler for exceptions
        /// </summary>
        public event EventHandler ExceptionEvent;

        /// <summary>
        /// Eventhandler for friend Vcard received
        /// </summary>
        public event EventHandler FriendVcardEvent;

        #endregion

        /// <summary>
        /// Created once in Init, so every event handler below is attached exactly once, however
        /// many times Login or Register reconfigure and reopen the connection.
        /// </summary>
        private XmppClientConnection m_XmppCon;
        /// <summary>
        /// Set to true directly by RegisterPrivate, which skips the property; the IsFirstLogin
        /// property exposes it.
        /// </summary>
        private bool m_IsFirstLogin;
        /// <summary>
        /// Stays null until MyVcardResult stores a vcard from a result reply. SetMyVCardNickName
        /// and SetMyVCardPhoto write into this object, so they need that reply to have arrived
        /// first.
        /// </summary>
        private agsXMPP.protocol.iq.vcard.Vcard m_MyVcard;
        /// <summary>
        /// Used as the identity name in SetDiscoInfo. Both login paths overwrite it with the
        /// resource before SetDiscoInfo runs, so the advertised name always equals the current
        /// resource.
        /// </summary>
        private string m_sClientName = "MedTalk";
        /// <summary>
        /// Overwritten with the client version passed to Login or Register.
        /// </summary>
        private string m_sClientVerNo = "0.1";

        /// <summary>
        /// Instance of workspace
        /// </summary>
        public static WorkSpace Instance
        {
            // The first read runs the private constructor, which calls Init. The connection and
            // its event wiring therefore exist before any caller can reach Login or Register.
            get                   
            {
                if (m_instance == null)
                {
                    m_instance = new WorkSpace();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// The constructor is private, so code outside the class obtains the workspace through
        /// Instance.
        /// </summary>
        private WorkSpace()
        {
            Init();
        }

        /// <summary>
        /// 登陆用户
        /// </summary>
        public string LoginUser
        {
            get { return m_sLoginUser; }
            set
            {
                // Notifies only on a real change. PropertyChanged starts as an empty delegate, so
                // invoking it without subscribers cannot throw a null reference.
                if (m_sLoginUser != value)
                {
                    m_sLoginUser = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("LoginUser"));
                }
            }
        }


        /// <summary>
        /// 登录资源
        /// </summary>
        public string LoginResource
        {
            get { return m_sLoginResource; }
            set
            {
                if (m_sLoginResource != value)
                {
                    m_sLoginResource = value;

                }
                // Unlike the other notifying properties, this raises PropertyChanged on every
                // assignment, including one that repeats the current value.
                PropertyChanged(this, new PropertyChangedEventArgs("LoginResource"));
            }
        }
        /// <summary>
        /// 客户端Jid
        /// </summary>
        public string SJid
        {
            get { return m_sJid; }
            set
            {
                // Bindings are notified only when the text actually changes.
                if (m_sJid != value)
                {
                    m_sJid = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("SJid"));
                }
            }
        }
        /// <summary>
        /// 是否第一次登录
        /// </summary>
        public bool IsFirstLogin
        {
            get { return m_IsFirstLogin; }
            set
            {
                // No PropertyChanged is raised here. RegisterPrivate also writes the field
                // directly.
                if (m_IsFirstLogin != value)
                {
                    m_IsFirstLogin = value;
                }
            }
        }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName
        {
            get { return m_sNickName; }
            set
            {
                // No change notification. Both MyVcardResult and SetMyVCardNickName assign through
                // this setter.
                if (m_sNickName != value)
                {
                    m_sNickName = value;
                }
            }
        }

        /// <summary>
        /// 自己的VCARD
        /// </summary>
        public agsXMPP.protocol.iq.vcard.Vcard MyVcard
        {
            get { return m_MyVcard; }
            set 
            {
                // The comparison is by reference, and only assignments through this setter notify.
                // MyVcardResult writes the field directly, so listeners learn about a fetched
                // vcard from MyVcardOkEvent instead.
                if (m_MyVcard != value)
                {
                    m_MyVcard = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("MyVcard"));
                }
            }
        }

        /// <summary>
        /// 自己头像
        /// </summary>
        public byte[] MyPhoto;

        /// <summary>
        /// 伺服器名稱
        /// </summary>
        private string m_sChatServer = "";

        /// <summary>
        /// 登陸用戶共享名稱
        /// </summary>
        private string m_sLoginUser = "";
        /// <summary>
        /// 登陸資源名稱
        /// </summary>
        private string m_sLoginResource = "";

        /// <summary>
        /// 客戶端攜帶的標識
        /// </summary>
        private string m_sJid = "";
        private string m_sNickName = "";

        /// <summary>
        /// 更改自己昵称
        /// </summary>
        /// <param name="NickName">昵称</param>
        public void SetMyVCardNickName(string NickName)
        {
            // The nickname is written into the cached vcard object itself, and the whole vcard,
            // including any photo it holds, is sent back as an IQ set. Send registers no reply
            // callback, so the server's answer is not checked here.
            this.NickName = NickName;
            this.MyVcard.Nickname = NickName;
            agsXMPP.protocol.iq.vcard.VcardIq viq = new protocol.iq.vcard.VcardIq(IqType.set);

            viq.Vcard = MyVcard;
            viq.From = m_XmppCon.MyJID;
            m_XmppCon.Send(viq);
            // A presence whose status is VCARD_CHANGED follows the update so that contacts
            // receiving it can tell the vcard changed.
            this.SendMyVcardPrence();
        }

        /// <summary>
        /// 获取自己的VCARD信息
        /// </summary>
        public void GetMyVcard()
        {
            // A get with no To asks for the account's own vcard. The IqGrabber matches the reply
            // and calls MyVcardResult. m_XmppCon_OnLogin calls this after every login.
            VcardIq viq = new VcardIq(IqType.get);//VCARD
            viq.From = m_XmppCon.MyJID;
            m_XmppCon.IqGrabber.SendIq(viq, new IqCB(MyVcardResult), null);
        }
        /// <summary>自己VCRAD数据回调函数
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="iq"></param>
        /// <param name="data"></param>
        private void MyVcardResult(object sender, IQ iq, object data)
        {
            // Error replies are ignored without raising any event, so a listener waiting for
            // MyVcardOkEvent gets nothing in that case.
            if (iq.Type == IqType.result)
            {
                // The nickname and cached vcard change only when the reply carries a vcard.
                // MyVcardOkEvent is still raised below when it carries none.
                if (iq.Vcard != null)
                {
                    this.NickName = iq.Vcard.Nickname;
                    m_MyVcard = iq.Vcard;
                }
                // MyPhoto is replaced only when the vcard contains a photo. Otherwise the
                // previously held bytes stay in place.
                if (iq.Vcard != null && iq.Vcard.Photo != null)
                {
                    this.MyPhoto = iq.Vcard.Photo.Image;
                }
                if (MyVcardOkEvent != null)
                {
                    // The sender is null; subscribers read the result from MyVcard, NickName and
                    // MyPhoto.
                    MyVcardOkEvent(null, new EventArgs());
                }
            }
        }

        /// <summary>
        /// VC卡片信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="iq"></param>
        /// <param name="data"></param>
        private void VcardResult(object sender, IQ iq, object data)
        {
            // Only result replies that carry a vcard are passed on. Error replies and empty
            // results produce no event.
            if (iq.Type == IqType.result)
            {
                if (iq.Vcard != null)
                {
                    if (FriendVcardEvent != null)
                    {
                        // The whole IQ is passed as the sender, so subscribers read the contact
                        // from iq.From and the card from iq.Vcard.
                        FriendVcardEvent(iq, new EventArgs());
                    }
                }
            }
        }
        /// <summary>
        /// 获取对应Jid的Vcard
        /// </summary>
        /// <param name="jid"></param>
        public void GetFriendVcard(Jid jid)
        {
            VcardIq viq = new VcardIq(IqType.get);//VCARD
            viq.From = m_XmppCon.MyJID;
            // Addressing the request to the contact's Jid is what distinguishes it from
            // GetMyVcard. The reply is routed to VcardResult.
            viq.To = jid;
            m_XmppCon.IqGrabber.SendIq(viq, new IqCB(VcardResult), null);
        }

        /// <summary>
        /// 注册用户
        /// </summary>
        /// <param name="IsLan">是否内部</param>
        /// <param name="serverIp">服务器IP地址</param>
        /// <param name="Port">服务器端口</param>
        /// <param name="sUserName">用户名</param>
        /// <param name="sPassword">密码</param>
        /// <param name="sChatServer">服务器名称</param>
        /// <param name="sResource">终端名称</param>
        /// <param name="sClientVer">客户端版本</param>
        public void Register(bool IsLan, string serverIp, int Port, string sUserName, string sPassword
            , string sChatServer, string sResource, string sClientVer, int nPriority = 10)
        {
            // Forwards every argument unchanged, including the default priority of 10.
            RegisterPrivate( IsLan,  serverIp,  Port,  sUserName,  sPassword
                , sChatServer,  sResource,  sClientVer,  nPriority);
        }

        /// <summary>
        /// 注册用户
        /// </summary>
        /// <param name="IsLan">是否内部</param>
        /// <param name="serverIp">服务器IP地址</param>
        /// <param name="Port">服务器端口</param>
        /// <param name="sUserName">用户名</param>
        /// <param name="sPassword">密码</param>
        /// <param name="sChatServer">服务器名称</param>
        /// <param name="sResource">终端名称</param>
        /// <param name="sClientVer">客户端版本</param>
        private void RegisterPrivate(bool IsLan, string serverIp, int Port, string sUserName, string sPassword
            , string sChatServer, string sResource, string sClientVer, int nPriority = 10)
        {
            // The settings match LoginPrivate, with three differences: RegisterAccount is true,
            // LoginUser is not set, and m_IsFirstLogin is raised at the end.
            m_XmppCon.ConnectServer = serverIp;
            m_XmppCon.Server = sChatServer;
            m_XmppCon.Username = sUserName;
            m_XmppCon.Password = sPassword;
            m_XmppCon.Resource = sResource;
            this.m_sClientName = sResource;
            m_XmppCon.Priority = nPriority;
            m_XmppCon.Port = Port;
            // A LAN connection runs without SSL, and any other connection requests SSL, where
            // ClientSocket_OnValidateCertificate decides whether the server certificate is
            // accepted.
            if (IsLan)
            {
                m_XmppCon.UseSSL = false;
            }
            else
            {
                m_XmppCon.UseSSL = true;
            }

            m_XmppCon.AutoResolveConnectServer = true;
            m_XmppCon.UseCompression = false;
            m_XmppCon.RegisterAccount = true;
            m_XmppCon.EnableCapabilities = true;
            m_XmppCon.ClientVersion = sClientVer;
            this.m_sClientVerNo = sClientVer;
            m_XmppCon.Capabilities.Node = "http://www.ag-software.de/miniclient/caps";
            // With automatic presence off, the first presence after login comes from SendMyPrence,
            // which m_XmppCon_OnLogin calls.
            m_XmppCon.AutoPresence = false;
            // This must come after m_sClientName is set above, because SetDiscoInfo uses it as the
            // identity name, and before Open, so the disco data is current when the session
            // starts.
            this.SetDiscoInfo();
            m_XmppCon.Open();
            // The workspace Jid is assigned only after Open is called, from the user name, chat
            // server and resource. SendMessage and m_XmppCon_OnMessage read it.
            Jid = new Jid(sUserName, sChatServer, sResource);

            m_IsFirstLogin = true;
        }

       /// <summary>
       /// 登陆
       /// </summary>
       /// <param name="IsLan">是否内部</param>
       /// <param name="serverIp">服務器IP</param>
       /// <param name="Port">服務器端口號</param>
       /// <param name="sUserName">登陸資源名稱</param>
       /// <param name="sPassword">密碼</param>
       /// <param name="sChatServer">伺服器名稱</param>
       /// <param name="sResource">user名稱</param>
       /// <param name="sClientVer">版本</param>
        public void Login(bool IsLan, string serverIp, int Port, string sUserName, string sPassword
            , string sChatServer, string sResource, string sClientVer, int nPriority = 10)
        {
            // Forwards every argument unchanged, including the default priority of 10.
            LoginPrivate(IsLan, serverIp, Port, sUserName, sPassword
            , sChatServer, sResource, sClientVer, nPriority);
        }

        /// <summary>
        /// 登陆(實際)
        /// </summary>
        /// <param name="IsLan">是否内部</param>
        /// <param name="serverIp">服務器IP</param>
        /// <param name="Port">服務器端口號</param>
        /// <param name="sUserName">登陸資源名稱</param>
        /// <param name="sPassword">密碼</param>
        /// <param name="sChatServer">伺服器名稱</param>
        /// <param name="sResource">user名稱</param>
        /// <param name="sClientVer">版本</param>
        private void LoginPrivate(bool IsLan, string serverIp, int Port, string sUserName, string sPassword
            , string sChatServer, string sResource, string sClientVer, int nPriority = 10)
        {
            // All settings are reapplied on each call to the same connection object, so a second
            // login with other arguments fully replaces the first one's values.
            m_XmppCon.ConnectServer = serverIp;
            m_XmppCon.Server = sChatServer;
            m_XmppCon.Username = sUserName;
            m_XmppCon.Password = sPassword;
            m_XmppCon.Resource = sResource;
            this.m_sClientName = sResource;
            m_XmppCon.Priority = nPriority;

            m_XmppCon.Port = Port;
            // IsLan selects the transport: false turns SSL on, and certificate acceptance then
            // follows ClientSocket_OnValidateCertificate.
            if (IsLan)
            {
                m_XmppCon.UseSSL = false;
            }
            else
            {
                m_XmppCon.UseSSL = true;
            }

            m_XmppCon.AutoResolveConnectServer = true;
            m_XmppCon.UseCompression = false;
            // Turning RegisterAccount off makes Open authenticate the existing account instead of
            // creating one. RegisterPrivate sets it to true.
            m_XmppCon.RegisterAccount = false;
            m_XmppCon.EnableCapabilities = true;
            m_XmppCon.ClientVersion = sClientVer;
            this.m_sClientVerNo = sClientVer;
            m_XmppCon.Capabilities.Node = "http://www.ag-software.de/miniclient/caps";
            m_XmppCon.AutoPresence = false;//当客户端联网、断网、退出时会自动排发通知

            // LoginUser is set before Open, so bound views see the user name even if the
            // connection fails.
            this.LoginUser = sUserName;
            this.SetDiscoInfo();
            m_XmppCon.Open();
            // Set after Open is called. The property raises PropertyChanged only when the new Jid
            // differs from the stored one.
            Jid = new Jid(sUserName, sChatServer, sResource);                   
        }

        /// <summary>
        /// 向服务器发送自己的设备类型和一些硬性的属性
        /// </summary>
        private void SetDiscoInfo()
        {
            // In this constructor the arguments are type, name and category, so the category is
            // client and the type is mobile. What an earlier login added is taken out first.
            m_XmppCon.DiscoInfo.RemoveTag(typeof(DiscoIdentity));
            m_XmppCon.DiscoInfo.RemoveTag(typeof(DiscoFeature));
            // The identity name is the current resource, taken from m_sClientName.
            m_XmppCon.DiscoInfo.AddIdentity(new DiscoIdentity("mobile", this.m_sClientName, "client"));// or softphone or something else
            // Three features are advertised: disco#info, disco#items and multi-user chat.
            m_XmppCon.DiscoInfo.AddFeature(new DiscoFeature("http://jabber.org/protocol/disco#info"));
            m_XmppCon.DiscoInfo.AddFeature(new DiscoFeature("http://jabber.org/protocol/disco#items"));
            m_XmppCon.DiscoInfo.AddFeature(new DiscoFeature("http://jabber.org/protocol/muc"));
        }

        /// <summary>
        /// Exposes the one shared connection. Its object stays the same across logins because Init
        /// runs only once per instance.
        /// </summary>
        public XmppClientConnection Con { get { return m_XmppCon; } }

        /// <summary>
        /// 
        /// </summary>
        public Jid Jid 
        {
            get { return m_jid; }
            set 
            {
                // Notifies bindings only when a different Jid is assigned.
                if (m_jid != value)
                {
                    m_jid = value;
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Jid"));
                }
            }
        }
        /// <summary>
        /// Null until the first Login or Register.
        /// </summary>
        Jid m_jid;
        /// <summary>
        /// Bound to the connection in Init. DiscoServer and OnDiscoServerResult use it to query the
        /// server and each of its items.
        /// </summary>
        DiscoManager discoManager;

        #region<<Private functions>>
        /// <summary>
        /// Init function
        /// </summary>
        private void Init()
        {

            // Runs once per instance from the constructor, so event handlers cannot be attached
            // twice.
            m_XmppCon = new XmppClientConnection();
            // Direct selects the library's plain socket transport for this connection.
            m_XmppCon.SocketConnectionType = SocketConnectionType.Direct;
            m_XmppCon.OnReadXml += new XmlHandler(m_XmppCon_OnReadXml);
            m_XmppCon.OnWriteXml += new XmlHandler(m_XmppCon_OnWriteXml);
            m_XmppCon.OnRosterStart += new ObjectHandler(m_XmppCon_OnRosterStart);
            m_XmppCon.OnRosterEnd += new ObjectHandler(m_XmppCon_OnRosterEnd);
            m_XmppCon.OnRosterItem += new XmppClientConnection.RosterHandler(m_XmppCon_OnRosterItem);
            m_XmppCon.OnAgentStart += new ObjectHandler(m_XmppCon_OnAgentStart);
            m_XmppCon.OnAgentEnd += new ObjectHandler(m_XmppCon_OnAgentEnd);
            m_XmppCon.OnAgentItem += new XmppClientConnection.AgentHandler(m_XmppCon_OnAgentItem);
            m_XmppCon.OnLogin += new ObjectHandler(m_XmppCon_OnLogin);
            m_XmppCon.OnClose += new ObjectHandler(m_XmppCon_OnClose);
            m_XmppCon.OnError += new ErrorHandler(m_XmppCon_OnError);
            m_XmppCon.OnPresence += new PresenceHandler(m_XmppCon_OnPresence);
            m_XmppCon.OnMessage += new MessageHandler(m_XmppCon_OnMessage);
            m_XmppCon.OnIq += new IqHandler(m_XmppCon_OnIq);
            m_XmppCon.OnAuthError += new XmppElementHandler(m_XmppCon_OnAuthError);
            m_XmppCon.OnSocketError += new ErrorHandler(m_XmppCon_OnSocketError);
            m_XmppCon.OnReadSocketData += new BaseSocket.OnSocketDataHandler(ClientSocket_OnReceive);
            m_XmppCon.OnWriteSocketData += new BaseSocket.OnSocketDataHandler(ClientSocket_OnSend);
            // Certificate checks for SSL connections are routed to
            // ClientSocket_OnValidateCertificate.
            m_XmppCon.ClientSocket.OnValidateCertificate += new RemoteCertificateValidationCallback(ClientSocket_OnValidateCertificate);
            m_XmppCon.OnRegistered += new ObjectHandler(m_XmppCon_OnRegistered);
            m_XmppCon.OnRegisterError += new XmppElementHandler(m_XmppCon_OnRegisterError);
            m_XmppCon.OnPasswordChanged += new ObjectHandler(m_XmppCon_OnPasswordChanged);
            m_XmppCon.OnXmppConnectionStateChanged += new XmppConnectionStateHandler(m_XmppCon_OnXmppConnectionStateChanged);
            m_XmppCon.OnSaslStart += new SaslEventHandler(m_XmppCon_OnSaslStart);
            m_XmppCon.OnStreamError += new XmppElementHandler(m_XmppCon_OnStreamError);

            discoManager = new agsXMPP.protocol.iq.disco.DiscoManager(m_XmppCon);
        }

        private void m_XmppCon_OnStreamError(object sender, agsXMPP.Xml.Dom.Element e)
        {
            try
            {

                // The error's inner XML is tested only for the text "conflict". Any other stream
                // error is ignored without an event.
                if (e.InnerXml.Contains("conflict"))
                {
                    // 此账号在其它客户端登录了
                    if (SendUserConflictErrorEvent != null)
                    {
                        SendUserConflictErrorEvent(null, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                if (ExceptionEvent != null)
                {
                    // ExceptionEvent always carries the exception message string as its sender,
                    // with empty EventArgs.
                    ExceptionEvent(ex.Message, new EventArgs());
                }
            }
        }

        private void m_XmppCon_OnPasswordChanged(object sender)
        {
            if (ChangePasswordSuccessEvent != null)
            {
                // The library's notification is re-raised with this workspace as the sender.
                ChangePasswordSuccessEvent(this, new EventArgs());
            }
        }

        private void m_XmppCon_OnRegistered(object sender)
        {
            if (RegisterOk != null)
            {
                // Raised when the library reports that registration succeeded.
                RegisterOk(this, new EventArgs());
            }
        }

        private void m_XmppCon_OnRegisterError(object sender, agsXMPP.Xml.Dom.Element e)
        {
            if (RegisterError != null)
            {
                // The library's error element is passed as the sender, so subscribers can inspect
                // the server's reason.
                RegisterError(e, new EventArgs());
            }
        }

        private void m_XmppCon_OnSaslStart(object sender, SaslEventArgs args)
        {
        }

        private void m_XmppCon_OnXmppConnectionStateChanged(object sender, XmppConnectionState state)
        {
            try
            {
                // Only the transition to Disconnected is forwarded. Every other connection state
                // is dropped.
                if (state == XmppConnectionState.Disconnected)
                {
                    if (XmppConnectionStateDisconnectedEvent != null)
                    {
                        XmppConnectionStateDisconnectedEvent(null, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                if (ExceptionEvent != null)
                {
                    ExceptionEvent(ex.Message, new EventArgs());
                }
            }
        }

        private bool ClientSocket_OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when the validation reports no policy errors. A name
            // mismatch, a chain error or a missing certificate all make this return false.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void ClientSocket_OnSend(object sender, byte[] data, int count)
        {
            StringBuilder strLog = new StringBuilder();
            strLog.Append("SEND: ");
            // The first count bytes are decoded with Encoding.Default, so the logged text depends
            // on the platform's default encoding rather than on the stream's own encoding.
            strLog.Append(System.Text.Encoding.Default.GetString(data, 0, count));
            strLog.Append("\n");

            // Both branches give the same text, because appending to an empty string equals
            // assigning. The log keeps growing for the lifetime of the instance.
            if (m_sDebugSocketInfo == "")
            {
                m_sDebugSocketInfo = strLog.ToString();
            }
            else
            {
                m_sDebugSocketInfo += strLog.ToString();
            }
        }

        private void ClientSocket_OnReceive(object sender, byte[] data, int count)
        {
            StringBuilder strLog = new StringBuilder();
            strLog.Append("RECV: ");
            // Received chunks are logged exactly like sent ones, with a RECV prefix, into the same
            // string.
            strLog.Append(System.Text.Encoding.Default.GetString(data, 0, count));
            strLog.Append("\n");
            if (m_sDebugSocketInfo == "")
            {
                m_sDebugSocketInfo = strLog.ToString();
            }
            else
            {
                m_sDebugSocketInfo += strLog.ToString();
            }
        }

        private void m_XmppCon_OnSocketError(object sender, Exception ex)
        {
            try
            {
                if (SocketError != null)
                {
                    // The exception is wrapped in SocketErrorEventArgs, and the library's sender
                    // is passed on.
                    SocketErrorEventArgs se = new SocketErrorEventArgs(ex);
                    SocketError(sender, se);
                }
                // The console line is written whether or not anyone subscribes. If a SocketError
                // handler throws, this line is skipped and ExceptionEvent is raised instead.
                Console.WriteLine("Socket Error:" + ex.Message + "\n" + ex.InnerException);
                
            }
            catch (Exception error)
            {
                if (ExceptionEvent != null)
                {
                    ExceptionEvent(error.Message, new EventArgs());
                }
            }
        }
     
        private void m_XmppCon_OnAuthError(object sender, agsXMPP.Xml.Dom.Element e)
        {

            try
            {
                // The connection is closed first, unless it is already disconnected, so
                // subscribers to AuthError always see a connection that is being shut down.
                if (m_XmppCon.XmppConnectionState != XmppConnectionState.Disconnected)
                {
                    m_XmppCon.Close();
                }
                if (AuthError != null)
                {
                    AuthError(sender, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                if (ExceptionEvent != null)
                {
                    ExceptionEvent(ex.Message, new EventArgs());
                }
            }
        }

        private void m_XmppCon_OnIq(object sender, IQ iq)
        {
        }

        private void m_XmppCon_OnPresence(object sender, Presence pres)
        {

            try
            {
                // Each presence raises at most one event. The type checks run in order, and each
                // branch returns.
                if (pres.Type == PresenceType.subscribe)
                {
                    if (PresenceSubscribe != null)
                    {
                        PresenceEventArgs pe = new PresenceEventArgs(m_XmppCon, pres);
                        this.PresenceSubscribe(this, pe);
                    }
                    return;
                }

                if (pres.Type == PresenceType.subscribed)
                {
                    if (PresenceSubscribed != null)
                    {
                        PresenceEventArgs pe = new PresenceEventArgs(m_XmppCon, pres);
                        PresenceSubscribed(this, pe);
                    }
                    return;
                }

                // Unsubscribe requests are dropped here without any event.
                if (pres.Type == PresenceType.unsubscribe)
                {
                    return;
                }


                // A PresenceType.unsubscribed presence raises the event named PresenceUnsubscribe.
                if (pres.Type == PresenceType.unsubscribed)
                {
                    if (PresenceUnsubscribe != null)
                    {
                        PresenceEventArgs pe = new PresenceEventArgs(m_XmppCon, pres);
                        PresenceUnsubscribe(this, pe);
                    }
                    return;
                }

                // Every remaining type, such as available, unavailable, probe or error, ends up as
                // PresenceChanged. Exceptions from those handlers only reach the console and do
                // not raise ExceptionEvent.
                try
                {
                    if (PresenceChanged != null)
                    {
                        PresenceEventArgs pe = new PresenceEventArgs(m_XmppCon, pres);
                        PresenceChanged(this, pe);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            catch (Exception ex)
            {

                if (ExceptionEvent != null)
                {
                    ExceptionEvent(ex.Message, new EventArgs());
                }
            }
        }

        private void m_XmppCon_OnMessage(object sender, Message msg)
        {
            try
            {
                // The type is checked first, so every message of type normal is treated as a room
                // invitation from the sender's bare Jid, even one carrying a data form or a body.
                if (msg.Type == MessageType.normal)
                {

                    string sRoomJid = msg.From.Bare;
                    Jid roomJid = new Jid(sRoomJid);

                    agsXMPP.protocol.x.muc.MucManager mucManager = new protocol.x.muc.MucManager(m_XmppCon);

                    // 解析XML
                    Dictionary<string, Dictionary<string, string>> mucInvite = new Dictionary<string, Dictionary<string, string>>();
                    Dictionary<string, string> DictInvite = new Dictionary<string, string>();
                    DictInvite.Add("_text", null);
                    mucInvite.Add("invite", DictInvite);
                    // The reply from XmlHelper.ReadXml is parsed as JSON with an invite array
                    // whose first entry has a _text value. A null reply leaves sInvite empty.
                    string sText = XmlHelper.ReadXml(mucInvite, msg.ToString());
                    string sInvite = "";
                    if (sText != null)
                    {
                        JObject json = JObject.Parse(sText);
                        JArray inviteEle = JArray.Parse(json.GetValue("invite").ToString());
                        sInvite = inviteEle[0]["_text"].ToString();
                    }
                    // Invitation text such as CHECK_abc leads to JoinRoom with true. Empty or
                    // other text leads to false. In both cases the workspace's own bare Jid is
                    // used as the nickname.
                    if (sInvite != null && sInvite.StartsWith("CHECK_"))
                    {
                        mucManager.JoinRoom(roomJid, this.Jid.Bare, true); // 加入房间
                    }
                    else
                    {
                        // 需要弹出菜单
                        mucManager.JoinRoom(roomJid, this.Jid.Bare, false); // 加入房间
                    }
                    return;
                }

                // 如果是智能表格信息直接退出
                if (msg.HasTag(typeof(agsXMPP.protocol.x.data.Data)))
                {
                    agsXMPP.protocol.x.data.Data dataMsg = msg.SelectSingleElement(typeof(agsXMPP.protocol.x.data.Data)) as agsXMPP.protocol.x.data.Data;
                    // Only forms raise XMessageArrived. Data elements of other types are dropped
                    // by the return below.
                    if (dataMsg.Type == protocol.x.data.XDataFormType.form)
                    {
                        if (XMessageArrived != null)
                        {
                            MessageArrivedEventArgs pme = new MessageArrivedEventArgs(m_XmppCon, msg);
                            XMessageArrived(this, pme);
                        }
                    }
                    return;
                }

                // 如果是文件类型的通知消息 直接退出让IbbReceived方法进行处理
                if (msg.HasTag(typeof(agsXMPP.protocol.extensions.ibb.Data)))
                {
                    return;

                }

                // 忽略系统的自己登录消息
                if (msg.Body != null)
                {
                    // Chat messages from one's own bare Jid are ignored, while group chat echoes
                    // of one's own messages pass. Messages without a body and without the tags
                    // above raise no event.
                    if ((msg.Type != protocol.client.MessageType.groupchat) && (msg.From.Bare.Equals(this.Jid.Bare)))
                        return;

                    if (MessageArrived != null)
                    {

                        MessageArrivedEventArgs pme = new MessageArrivedEventArgs(m_XmppCon, msg);
                        MessageArrived(this, pme);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {

                if (ExceptionEvent != null)
                {
                    ExceptionEvent(ex.Message, new EventArgs());
                }
            }
        }

        private void m_XmppCon_OnError(object sender, Exception ex)
        {
            if (ExceptionEvent != null)
            {
                // Errors reported by the library are forwarded through ExceptionEvent.
                ExceptionEvent(ex.Message, new EventArgs());
            }
        }

        private void m_XmppCon_OnClose(object sender)
        {
            if (XmppConClosed != null)
            {
                // Forwarded with the workspace as the sender.
                XmppConClosed(this, new EventArgs());
            }
        }

        private void m_XmppCon_OnLogin(object sender)
        {
            try
            {
                // The order is presence, server discovery, then a request for one's own vcard,
                // with LoginSuccess raised only after all three are sent. Replies arrive later, so
                // MyVcard can still be null when LoginSuccess handlers run. If any step throws,
                // LoginSuccess is not raised and ExceptionEvent is raised instead.
                SendMyPrence();
                this.DiscoServer();
                this.GetMyVcard();
                if (LoginSuccess != null)
                {
                    LoginSuccess(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                if (ExceptionEvent != null)
                {
                    ExceptionEvent(ex.Message, new EventArgs());
                }
            }
        }

        private void m_XmppCon_OnAgentItem(object sender, Agent agent)
        {
        }

        private void m_XmppCon_OnAgentEnd(object sender)
        {
        }

        private void m_XmppCon_OnAgentStart(object sender)
        {
        }

        private void m_XmppCon_OnRosterEnd(object sender)
        {
            if (RosterEnd != null)
            {
                // Raised with the workspace as the sender.
                RosterEnd(this, new EventArgs());

            }
        }

        private void m_XmppCon_OnRosterItem(object sender, RosterItem item)
        {
            if (RosterItem != null)
            {
                // Each roster item is passed as the sender of RosterItem.
                RosterItem(item, new EventArgs());
            }
        }

        private void m_XmppCon_OnRosterStart(object sender)
        {
            if (RosterStart != null)
            {
                // Raised with the workspace as the sender.
                RosterStart(this, new EventArgs());
            }
        }

        #region <<Debug Log>>
        /// <summary>
        /// The XML-level log, fed by OnWriteXml and OnReadXml. m_sDebugSocketInfo holds the
        /// byte-level log.
        /// </summary>
        private string m_sDebugInfo = "";
        private string m_sDebugSocketInfo ="";

        /// <summary>
        /// Each outgoing XML string is appended with a SEND prefix and a newline. Nothing in this
        /// class clears the log.
        /// </summary>
        private void m_XmppCon_OnWriteXml(object sender, string xml)
        {
            StringBuilder strLog = new StringBuilder();
            strLog.Append("SEND: ");
            strLog.Append(xml);
            strLog.Append("\n");
            if (m_sDebugInfo == "")
            {
                m_sDebugInfo = strLog.ToString();
            }
            else
            {
                m_sDebugInfo += strLog.ToString();
            }
        }
        /// <summary>
        /// Incoming XML is appended in the same format with a RECV prefix.
        /// </summary>
        private void m_XmppCon_OnReadXml(object sender, string xml)
        {
            StringBuilder strLog = new StringBuilder();
            strLog.Append("RECV: ");
            strLog.Append(xml);
            strLog.Append("\n");
            if (m_sDebugInfo == "")
            {
                m_sDebugInfo = strLog.ToString();
            }
            else
            {
                m_sDebugInfo += strLog.ToString();
            }
        }
        #endregion
        #endregion
        

        #region<<发送自己的VCARD图片>>
        /// <summary>
        /// 设置自己VCARD里的图片
        /// </summary>
        /// <param name="Photo"></param>
        public void SetMyVCardPhoto(byte[] Photo)
        {

            // The photo is built from the given bytes and written into the cached vcard, which
            // must already be loaded. MyPhoto is not updated, so it keeps the old bytes until the
            // next vcard reply.
            agsXMPP.protocol.iq.vcard.VcardIq viq = new protocol.iq.vcard.VcardIq(IqType.set);
            agsXMPP.protocol.iq.vcard.Photo photo = new protocol.iq.vcard.Photo();
            photo.SetImage(Photo, null);
            this.MyVcard.Photo = photo;
            viq.Vcard = MyVcard;
            viq.From = m_XmppCon.MyJID;
            m_XmppCon.Send(viq);
            // Contacts are told about the change in the same way as in SetMyVCardNickName.
            this.SendMyVcardPrence();

        }

        #endregion
        #region<<发送消息>>
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="ToJid">对方的Jid</param>
        /// <param name="Message">消息文本</param>
        /// <param name="type">消息类型，是群还是好友</param>
        /// <param name="MsgLog">消息记录，存放的值为该条消息的唯一标识</param>
        /// <returns></returns>
        public agsXMPP.protocol.client.Message SendMessage(string ToJid, string Message, MessageType type, string MsgLog = "")
        {

            // From is the Jid stored at the last login, not the bound Jid reported by the
            // connection.
            Jid jid = new Jid(ToJid);
            Message m = new Message();
            m.Type = type;
            m.To = jid;
            m.Body = Message;
            m.From = Jid;
            // Two custom child elements are added: sendtime, the local time in the form yyyy-MM-dd
            // HH:mm:ss, and msglog, which is empty by default. The message is returned so the
            // caller can keep what was sent.
            m.SetTag("sendtime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            m.SetTag("msglog", MsgLog);
            this.Con.Send(m);
            return m;
        }
        #endregion

        #region<<群 MUC>>
        /// <summary>
        /// 加入一个已经创建好的群
        /// </summary>
        /// <param name="RoomJid">房间的Jid</param>
        /// <param name="name">加入的人名称</param>
        /// <param name="disableHistory">是否历史消息</param>
        public void JoinRoom(string RoomJid, string name, bool disableHistory)
        {
            // Each call builds a new MucManager over the shared connection. The
            // default-configuration request and the join are sent twice, in this order.
            Jid roomJid = new Jid(RoomJid);
            agsXMPP.protocol.x.muc.MucManager mucManager = new protocol.x.muc.MucManager(this.Con);
            mucManager.AcceptDefaultConfiguration(roomJid);
            mucManager.JoinRoom(roomJid, name, disableHistory);
            mucManager.AcceptDefaultConfiguration(roomJid);
            mucManager.JoinRoom(roomJid, name, disableHistory);
        }

        /// <summary>
        /// 创建一个新群
        /// </summary>
        /// <param name="RoomJid">要创建的群的Jid</param>
        /// <param name="name">加入创建群的名称</param>
        /// <param name="MemberLists">邀请进群的用户Jid列表</param>
        /// <param name="disableHistory">是否历史消息</param>
        /// <param name="Invite">群里面最内部的描述信息</param>
        /// <param name="reason">对方接受入群邀请时的描述信息</param>
        public void CreateRoom(string RoomJid, string name, System.Collections.ObjectModel.ObservableCollection<string> MemberLists, bool disableHistory, string Invite, string reason)
        {
            agsXMPP.protocol.x.muc.MucManager mucManager = new protocol.x.muc.MucManager(this.Con);
            Jid roomJid = new Jid(RoomJid);
            // Joining a room Jid that does not exist yet is what creates it, and the
            // default-configuration request accepts its initial settings. The pair is sent twice,
            // as in JoinRoom.
            mucManager.AcceptDefaultConfiguration(roomJid);
            mucManager.JoinRoom(roomJid, name, disableHistory);
            mucManager.AcceptDefaultConfiguration(roomJid);
            mucManager.JoinRoom(roomJid, name, disableHistory);
            // A null list sends no invitations. Otherwise each member is invited twice, first with
            // Invite and then with reason as the text. A receiving client running
            // m_XmppCon_OnMessage joins with true only when the invitation text starts with
            // CHECK_.
            if (MemberLists != null)
            {
                foreach (string member in MemberLists)
                {
                    Jid toJid = new Jid(member);
                    mucManager.Invite(toJid, roomJid, Invite);
                }
                foreach (string member in MemberLists)
                {
                    Jid toJid = new Jid(member);
                    mucManager.Invite(toJid, roomJid, reason);
                }
            }
        }

        /// <summary>
        /// 离开一个群
        /// </summary>
        /// <param name="RoomJid">要离开的房间的Jid</param>
        /// <param name="name">离开的人名称</param>
        public void LeaveRoom(string RoomJid, string name)
        {
            Jid roomJid = new Jid(RoomJid);
            agsXMPP.protocol.x.muc.MucManager mucManager = new protocol.x.muc.MucManager(this.Con);
            // Leaves the room under the given nickname, using a new MucManager on the shared
            // connection.
            mucManager.LeaveRoom(roomJid, name);
        }

        #endregion
            #region<<好友请求处理>>
        // 发送加好友申请
        /// <summary>
        /// 发送加好友申请
        /// </summary>
        /// <param name="JidText">好友的Jid</param>
        /// <param name="IsDelete">是否会删除原来好友使用在修改备注时</param>
        public void SendAddFriendMessage(string JidText,bool IsDelete)
        {
            Jid toJid = new Jid(JidText);
            // The removal is sent before the add, so the contact ends up on the roster again as a
            // new entry with a pending subscription.
            if (IsDelete)
            {
                this.m_XmppCon.RosterManager.RemoveRosterItem(toJid);
            }
            this.m_XmppCon.RosterManager.AddRosterItem(toJid);
            // After the roster entry is added, a subscription request is sent to the contact.
            this.m_XmppCon.PresenceManager.Subscribe(toJid);
        }

        /// <summary>
        /// 批准加好友请求
        /// </summary>
        /// <param name="FriendJid">好友的Jid</param>
        public void ApproveSubscription(string FriendJid)
        {
            agsXMPP.protocol.client.PresenceManager presenceManager = new PresenceManager(this.Con);
            // Each call creates a new PresenceManager on the shared connection to send the
            // approval.
            presenceManager.ApproveSubscriptionRequest(FriendJid);
        }

        /// <summary>
        /// 拒绝添加好友请求
        /// </summary>
        /// <param name="FriendJid">好友的Jid</param>
        public void RefuseSubscription(string FriendJid)
        {
            agsXMPP.protocol.client.PresenceManager presenceManager = new PresenceManager(this.Con);
            // Refuses the subscription request in the same way, with a new PresenceManager each
            // time.
            presenceManager.RefuseSubscriptionRequest(FriendJid);
        }
        #endregion

        #region<<每次登陆获取用户信息>>
        /// <summary>
        /// 发送上线通告
        /// </summary>
        public void SendMyPrence()
        {
            // A fixed status text with ShowType.NONE announces plain availability.
            // m_XmppCon_OnLogin calls this because AutoPresence is turned off.
            m_XmppCon.Status = "在线";
            m_XmppCon.Show = ShowType.NONE;
            m_XmppCon.SendMyPresence();
        }

        /// <summary>
        /// 更改VC卡片信息后通知自己的好友
        /// </summary>
        public void SendMyVcardPrence()
        {
            // VCARD_CHANGED stays set as the connection's status after sending, until SendMyPrence
            // replaces it.
            m_XmppCon.Status = "VCARD_CHANGED";
            m_XmppCon.Show = ShowType.NONE;
            m_XmppCon.SendMyPresence();
        }

        /// <summary>
        /// 搜索可用的群服务地址、代理服务、搜索服务等
        /// </summary>
        private void DiscoServer()
        {
            // Discovers the items of the server domain set as Server at login. The reply goes to
            // OnDiscoServerResult.
            discoManager.DiscoverItems(new Jid(this.m_XmppCon.Server), new IqCB(this.OnDiscoServerResult), null);
        }

        private void OnDiscoServerResult(object sender, IQ iq, object data)
        {
            if (iq.Type == IqType.result)
            {

                Xml.Dom.Element query = iq.Query;
                if (query != null)
                {
                    // The check requires the query's exact type to be DiscoItems. Any other query
                    // type is skipped.
                    if (query.GetType() == typeof(DiscoItems))
                    {
                        DiscoItems items = query as DiscoItems;

                        DiscoItem[] i = items.GetDiscoItems();

                        // perform a disco#info on each item
                        // to retrieve features etc...
                        foreach (DiscoItem di in i)
                        {
                            // Items without a Jid cannot be queried and are skipped. The item
                            // itself is passed as the callback's state.
                            if (di.Jid != null)
                               discoManager.DiscoverInformation(di.Jid, new IqCB(this.OnDiscoInfoResult), di);
                        }
                    }
                }
            }
        }

        private void OnDiscoInfoResult(object sender, IQ iq, object data)
        {
            if (iq.Type == IqType.result)
            {
                if (iq.Query is DiscoInfo)
                {
                    DiscoInfo info = iq.Query as DiscoInfo;

                    // A service offering search goes to the Search list. Otherwise, one offering
                    // bytestreams goes to the Proxy list. A service offering both is recorded only
                    // as a search service.
                    if (info.HasFeature(Uri.IQ_SEARCH))
                    {
                        Jid j = iq.From;
                        // The Contains check keeps the lists free of duplicates when discovery
                        // runs again after a later login.
                        if (!Util.Services.Search.Contains(j))
                        {
                            Util.Services.Search.Add(j);
                        }
                    }
                    else if (info.HasFeature(Uri.BYTESTREAMS))
                    {
                        Jid j = iq.From;
                        if (!Util.Services.Proxy.Contains(j))
                        {
                            Util.Services.Proxy.Add(j);
                        }
                    }
                }
            }
        }
           #endregion

        /// <summary>
        /// 程序序列化
        /// </summary>
        /// <param name="sXMLFileName"></param>
        /// <returns></returns>
        public static bool Save(string sXMLFileName)
        {
            // Serializes the current instance to the file, overwriting it. It returns true
            // whenever no exception is thrown; failures surface as exceptions.
            XmlSerializer serializer = new XmlSerializer(typeof(WorkSpace));
            using (TextWriter writer = new StreamWriter(sXMLFileName))
            {
                serializer.Serialize(writer, m_instance);
            }
            return true;
        }

        /// <summary>
        /// 程序反序列化
        /// </summary>
        /// <param name="sXMLFileName"></param>
        /// <returns></returns>
        public static bool Load(string sXMLFileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WorkSpace));
            using (TextReader reader = new StreamReader(sXMLFileName))
            {
                // Replaces the shared instance, so Instance returns the loaded object from then
                // on. Handlers attached to the previous instance's events stay on that old object.
                m_instance = (WorkSpace)serializer.Deserialize(reader);
            }
            return true;
        }
        /// <summary>
        /// PropertyChangedEventHandler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
    }
}
