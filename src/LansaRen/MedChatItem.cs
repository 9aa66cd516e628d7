/*
 * Turns one XMPP chat message, or a bare body string plus a send time, into a row object for
 * display. The row holds the sender's parts, a display body, a URL, a short label kept as the file
 * name, and the send time. The first constructor reads the sender from the message's From JID,
 * choosing the fields differently for one-to-one and group chat. It then fills body, URL and label
 * by message kind, parsing JSON bodies for the photo, file, sound, video and regional-teaching
 * kinds. The second constructor handles only text, photo and sound. Only MsgSendTimeIsShow and
 * Sound raise PropertyChanged; the other setters change values silently.
 */
using agsXMPP.protocol.client;
using agsXMPP.protocol.extensions.filetransfer;
using agsXMPP.protocol.extensions.si;
using agsXMPP.protocol.iq.disco;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace agsXMPP.LansaRen
{
    /// <summary>
    /// 简单的聊天行
    /// </summary>
    public class MedChatItem : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        private MedMessageType m_chatType;

        /// <summary>
        /// 聊天类型
        /// </summary>
        private MessageType m_talkType;

        /// <summary>
        /// 消息体
        /// </summary>
        private string m_sMsgBody = "";
        
        /// <summary>
        /// 相对的Url
        /// </summary>
        private string m_sMsgUrl = "";

        /// <summary>
        /// 消息来自的用户
        /// </summary>
        private string m_sMsgFromUser = "";

        /// <summary>
        /// 消息来自的服务器
        /// </summary>
        private string m_sMsgFromServer = "";

        /// <summary>
        /// 消息来自的资源
        /// </summary>
        private string m_sMsgFromResource = "";

        /// <summary>
        /// 消息来自的JID
        /// </summary>
        private string m_MessgaeFromJidBare = "";

        /// <summary>
        /// 本地的图片路径
        /// </summary>
        private string m_LocalFriendPhotoPath;

        /// <summary>
        /// 远程服务器图片路径
        /// </summary>
        private string m_ServerFriendPhotoPath;

        /// <summary>
        /// 文件名
        /// </summary>
        private string m_sFileName = "";
        
        /// <summary>
        /// 文件描述
        /// </summary>
        private string m_sFileDescription = "";

        /// <summary>
        /// 消息方向
        /// </summary>
        private ChatDirection m_direction;

        /// <summary>
        /// 序号
        /// </summary>
        private int m_iID;

        /// <summary>
        /// 是否未读
        /// </summary>
        private bool m_bNew = true;

        /// <summary>
        /// 聊天信息
        /// </summary>
        private Message m_message;

        /// <summary>
        /// 基本消息体
        /// </summary>
        private string m_BaseMessageData = "";

        /// <summary>
        /// 文件的IQ
        /// </summary>
        private IQ m_fileIQ = null;

        /// <summary>
        /// SI元素
        /// </summary>
        private SI m_si = null;

        /// <summary>
        /// File元素
        /// </summary>
        private agsXMPP.protocol.extensions.filetransfer.File m_file = null;

        /// <summary>
        /// 消息发送时间
        /// </summary>
        private string m_sMsgSendTime = "";

        /// <summary>
        /// 消息是否显示发送时间
        /// </summary>
        private bool m_bMsgSendTimeIsShow = false;

        /// <summary>
        /// 好友的照片
        /// </summary>
        private object m_FriendPhoto = null;

        /// <summary>
        /// 自己的照片
        /// </summary>
        private object m_MyPhoto = null;

        /// <summary>
        /// 提示音
        /// </summary>
        private string m_Sound;

        /// <summary>
        /// 属性已改变
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 消息长度
        /// </summary>
        private string m_timelong = "";

        /// <summary>
        /// 本地路径
        /// </summary>
        private string m_LocalPath;

        /// <summary>
        /// 头像格式
        /// </summary>
        public string ImageType { get; set; }

        /// <summary>
        /// 初始化相关参数
        /// </summary>
        /// <param name="direction">方向</param>
        /// <param name="msg">消息</param>
        /// <param name="Type">类型</param>
        public MedChatItem(ChatDirection direction, Message msg, MedMessageType Type, MessageType TalkType)
        {
            //设置头像格式
            this.ImageType = TalkType.ToString();

            //设置聊天类型
            m_talkType = TalkType;
            
            //设置消息类型
            m_chatType = Type;

            //设置方向
            m_direction = direction;

            //消息
            m_message = msg;
            
            //消息发送者的JID
            m_MessgaeFromJidBare = msg.From.Bare;

			//基本的消息体
            m_BaseMessageData = msg.Body;

			//消息的时间
            try
            {
                // A "sendtime" child tag of the message supplies the time when present; when the
                // lookup gives null, the current local time is used in "yyyy-MM-dd HH:mm:ss" form.
                m_sMsgSendTime = msg.GetTag("sendtime");

                if (m_sMsgSendTime == null)
                    m_sMsgSendTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception)
            {
                // Any exception while reading the tag falls back to the current time in the same
                // format, so the item still gets a send time.
                m_sMsgSendTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

			//区分单聊和群聊
            if (TalkType == MessageType.chat)
            {
                // For one-to-one chat, the three sender fields are the user, server and resource
                // parts of the From JID.
                m_sMsgFromUser = msg.From.User;
                m_sMsgFromServer = msg.From.Server;
                m_sMsgFromResource = msg.From.Resource;
            }
            else if (TalkType == MessageType.groupchat)
            {
                // In a group chat, incoming and outgoing messages store the sender differently; a
                // direction value other than IN or OUT leaves the sender fields at their empty
                // defaults.
                switch (direction)
                {
                    case ChatDirection.IN:
                        // In a room the sender's nickname is the From resource; a message from the
                        // room itself has none, and leaves the user empty. If the nickname is a JID,
                        // only the part before the first '@' is kept: "u1@host" gives "u1".
                        if (msg.From.Resource != null && msg.From.Resource.Contains("@")) //type:如果是JID
                        {
                            int n = msg.From.Resource.IndexOf("@");
                            m_sMsgFromUser = msg.From.Resource.Substring(0, n);
                        }
                        else
                        {
                            m_sMsgFromUser = msg.From.Resource;
                        }
                        // For incoming room messages the resource field holds the room's bare JID
                        // rather than a resource, and the server field stays empty.
                        m_sMsgFromResource = msg.From.Bare;
                        break;
                    // Outgoing room messages take the same JID parts as one-to-one chat, so they
                    // show the local user's own name.
                    case ChatDirection.OUT:
                        m_sMsgFromUser = msg.From.User;
                        m_sMsgFromServer = msg.From.Server;
                        m_sMsgFromResource = msg.From.Resource;
                        break;
                }
            }

            // Each message kind decides what the display body, URL and label hold; kinds that only
            // copy the body leave URL and label empty.
            switch (Type)
            {
                //文本消息
                case MedMessageType.MESSAGE:
                    // Text is shown unchanged and the same text doubles as the label.
                    m_sMsgBody = msg.Body;
                    m_sFileName = msg.Body;
                    break;

                //图片消息
                case MedMessageType.PHOTO:
                   try
                    {
                        // A photo body is JSON with "url" and "SuffixName" keys. The body becomes
                        // the URL of the smaller copy, with ".small" inserted before the suffix:
                        // url "a/b.jpg" with suffix ".jpg" gives "a/b.small.jpg". Replace changes
                        // every occurrence of the suffix text in the URL.
                        JObject PhotoobjJson = JObject.Parse(msg.Body);
                        string url = PhotoobjJson.GetValue("url").ToString();
                        string SuffixName = PhotoobjJson.GetValue("SuffixName").ToString();
                        m_sMsgBody = url.Replace(SuffixName, ".small" + SuffixName);
                        m_sFileName = "[图片]";
                    }
                    catch (Exception)
                    {
                        // A body that is not JSON, or that lacks either key (GetValue then gives
                        // null and ToString throws), is kept raw as the body, with the same photo
                        // label.
                        m_sMsgBody = msg.Body;
                        m_sFileName = "[图片]";
                    }
                    break;
                //文件消息
                case MedMessageType.FILE:
                    // File bodies must be JSON with "name" and "url"; unlike the photo case there
                    // is no catch, so a malformed body or a missing key throws out of the
                    // constructor.
                    JObject objJson = JObject.Parse(msg.Body);
                    m_sMsgBody = objJson.GetValue("name").ToString();
                    m_sMsgUrl = objJson.GetValue("url").ToString();
                    m_sFileName = "[文件]";
                    break;
                //声音消息
                case MedMessageType.SOUND:
                    // The sound URL serves as both body and URL; this constructor does not read a
                    // duration, so TimeLong stays empty.
                    JObject objSound = JObject.Parse(msg.Body);
                    m_sMsgBody = objSound.GetValue("url").ToString();
                    m_sMsgUrl = objSound.GetValue("url").ToString();
                    m_sFileName = "[声音消息]";
                    break;
                //SMURL消息
                case MedMessageType.URL:
                    // The URL kind is treated like text: body and label are the raw payload, and
                    // MsgUrl stays empty.
                    m_sMsgBody = msg.Body;
                    m_sFileName = msg.Body;
                    break;
                //视频消息
                case MedMessageType.VIDEO:
                    // Video, like file, shows the name, keeps the URL separately, and also throws
                    // on a malformed body.
                    JObject objVideo = JObject.Parse(msg.Body);
                    m_sMsgBody = objVideo.GetValue("name").ToString();
                    m_sMsgUrl = objVideo.GetValue("url").ToString();
                    m_sFileName = "[视频]";
                    break;
                //远程桌面
                case MedMessageType.RemoteDesktop:
                    // This kind and the command and notice kinds below keep the raw payload as the
                    // body and leave label and URL empty.
                    m_sMsgBody = msg.Body;
                    break;
                //命令
                case MedMessageType.CMD:
                    m_sMsgBody = msg.Body;
                    break;
                //语音
                case MedMessageType.VOICE:
                    m_sMsgBody = msg.Body;
                    break;
                //缩放命令
                case MedMessageType.Zoom:
                    m_sMsgBody = msg.Body;
                    break;
                //系统消息
                case MedMessageType.SYSMESSAGE :
                    m_sMsgBody = msg.Body;
                    break;
                //触摸消息
                case MedMessageType.TOCH :
                    m_sMsgBody = msg.Body;
                    break;
                //嵌入消息
                case MedMessageType.EMEBEDED:
                    m_sMsgBody = msg.Body;
                    break;
                //会诊消息
                case MedMessageType.CSLT:
                    m_sMsgBody = msg.Body;
                    break;
                //关联解除命令
                case MedMessageType.RALATION :
                    m_sMsgBody = msg.Body;
                    break;
                //群组待办命令
                case MedMessageType.GROUP:
                    m_sMsgBody = msg.Body;
                    break;
                //同步直播开始命令
                case MedMessageType.MedLive:
                    m_sMsgBody = msg.Body;
                    break;
                //报告
                case MedMessageType.REPORT:
                    // Report items ignore the payload and show one fixed text as both body and
                    // label.
                    m_sMsgBody = "获取报告";
                    m_sFileName = "获取报告";
                    break;
                //2016-4-11 学习平台 区域-教学 通知
                case MedMessageType.RegionalTeach :
                    m_sMsgBody = msg.Body;
                    break;
                //2016-4-11 学习平台 区域-教学 通知
                case MedMessageType.RegionalTeaching:
                    // The body is JSON; the display text joins name and description with a colon,
                    // so name "A" with description "B" gives "A:B", which is also used as the
                    // label.
                    JObject RegionalTeachingJson = JObject.Parse(msg.Body);
                    m_sMsgBody = RegionalTeachingJson.GetValue("name").ToString() + ":" + RegionalTeachingJson.GetValue("description").ToString();
                    m_sMsgUrl = RegionalTeachingJson.GetValue("url").ToString();
                    m_sFileName = m_sMsgBody;
                    break;
                //学习平台 直播室   开始直播通知
                case MedMessageType.SocketMedLive:
                    m_sMsgBody = msg.Body;
                    break;
                //20161014 病例
                case MedMessageType.CaseDiscussion:
                    m_sMsgBody = msg.Body;
                    break;
                //20161014 会诊通知
                case MedMessageType.LansaRenMessage:
                    m_sMsgBody = msg.Body;
                    break;
                // Unlisted kinds, such as RP, leave the body empty; BaseMessageData still holds
                // the payload.
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds an item from stored text with no XMPP message. Sender fields, direction, talk
        /// type, Message, BaseMessageData and ImageType stay at their defaults, and only the text,
        /// photo and sound kinds fill the body.
        /// </summary>
        public MedChatItem(string Messagebody, MedMessageType Type, string SendTime)
        {
            //设置消息类型
            m_chatType = Type;
            
			//消息的时间
            try
            {
                // A null send time is replaced by the current time; an empty string is kept as is.
                m_sMsgSendTime = SendTime;

                if (m_sMsgSendTime == null)
                    m_sMsgSendTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception)
            {
                m_sMsgSendTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            
            // Kinds other than the three below leave the body empty; the photo case follows the
            // same rules as in the first constructor.
            switch (Type)
            {
                //文本消息
                case MedMessageType.MESSAGE:
                    m_sMsgBody = Messagebody;
                    m_sFileName = Messagebody;
                    break;

                //图片消息
                case MedMessageType.PHOTO:
                    try
                    {
                        JObject PhotoobjJson = JObject.Parse(Messagebody);
                        string url = PhotoobjJson.GetValue("url").ToString();
                        string SuffixName = PhotoobjJson.GetValue("SuffixName").ToString();
                        m_sMsgBody = url.Replace(SuffixName, ".small" + SuffixName);
                        m_sFileName = "[图片]";
                    }
                    catch (Exception)
                    {
                        m_sMsgBody = Messagebody;
                        m_sFileName = "[图片]";
                    }
                    break;
                //声音消息
                case MedMessageType.SOUND:
                    JObject objSound = JObject.Parse(Messagebody);
                    m_sMsgBody = objSound.GetValue("url").ToString();
                    m_sMsgUrl = objSound.GetValue("url").ToString();
                    // Duration comes from an optional "TimeLong" key and gets a ″ mark appended,
                    // so "5" gives "5″"; a missing or empty value leaves TimeLong empty.
                    if (objSound.Property("TimeLong") != null && objSound.GetValue("TimeLong").ToString() != "")
                        m_timelong = objSound.GetValue("TimeLong").ToString() + "″";
                    else
                        m_timelong = "";
                    m_sFileName = "[声音消息]";
                    break;
            }
        }

        /// <summary>
        /// 消息是否显示发送时间
        /// </summary>
        public bool MsgSendTimeIsShow
        {
            get { return m_bMsgSendTimeIsShow; }
            set 
            {

                // The event fires only on a real change, so setting the same value twice raises it
                // once.
                if (m_bMsgSendTimeIsShow != value)
                {
                    m_bMsgSendTimeIsShow = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("MsgSendTimeIsShow"));
                }
            }
        }

        /// <summary>
        /// 消息类型
        /// </summary>
        public string ChatType
        {
            // Returned as the enum member's name, for example "PHOTO"; ChangeMedMessageType can
            // change it after construction.
            get { return m_chatType.ToString(); }
        }
        /// <summary>
        /// 聊天类型
        /// </summary>
        public MessageType TalkType
        {
            get { return m_talkType; }
        }
        /// <summary>
        /// 消息方向
        /// </summary>
        public string Direction
        {
            // Also returned as the enum member's name, for example "IN".
            get { return m_direction.ToString(); }
        }
        /// <summary>
        /// 消息体
        /// </summary>
        public string MessageBody
        {
            get { return m_sMsgBody; }
            // The setter replaces the display body without raising PropertyChanged.
            set { m_sMsgBody = value; }
        }

        /// <summary>
        /// Url
        /// </summary>
        public string MsgUrl
        {
            get { return m_sMsgUrl; }
        }

        /// <summary>
        /// 消息来自的用户
        /// </summary>
        public string MessageFromUser
        {
            get { return m_sMsgFromUser; }
            set { m_sMsgFromUser = value; }
        }

        /// <summary>
        ///  消息来自的服务器
        /// </summary>
        public string MessageFromServer
        {
            get { return m_sMsgFromServer; }
        }

        /// <summary>
        ///  消息来自的资源
        /// </summary>
        public string MessageFromResource
        {
            get { return m_sMsgFromResource; }
        }

        /// <summary>
        /// 消息来自的Jid
        /// </summary>
        public string MessgaeFromJidBare
        {
            // The sender's bare JID, taken from the message's From in the first constructor; it
            // stays empty for items built from stored text.
            get { return m_MessgaeFromJidBare; }
        }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return m_sFileName; }
            set { m_sFileName = value; }
        }

        /// <summary>
        /// 文件描述
        /// </summary>
        public string FileDescription
        {
            get { return m_sFileDescription; }
        }

        /// <summary>
        /// 基本的消息体
        /// </summary>
        public string BaseMessageData
        {
            // The body as it was when the item was built, before any JSON was parsed; for items
            // made by MessageHandle this is the text after the type prefix.
            get { return m_BaseMessageData; }
        }

        /// <summary>
        /// 对应的消息
        /// </summary>
        public Message Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// 文件的IQ
        /// </summary>
        public IQ FileIQ
        {
            get { return m_fileIQ; }
        }

        /// <summary>
        /// File操作
        /// </summary>
        public agsXMPP.protocol.extensions.filetransfer.File File
        {
            get { return m_file; }
        }

        /// <summary>
        /// 是否新消息
        /// </summary>
        public bool IsNew
        {
            // Starts true for every new item.
            get { return m_bNew; }
            set { m_bNew = value; }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public int ID
        {
            get { return m_iID; }
            set { m_iID = value; }
        }

        /// <summary>
        /// 消息发送时间
        /// </summary>
        public string MsgSendTime
        {
            // Holds the string set by a constructor; it is never parsed here.
            get { return m_sMsgSendTime; }
            set { m_sMsgSendTime = value; }
        }

        /// <summary>
        /// 朋友的头像
        /// </summary>
        public object FriendPhoto
        {
            get { return this.m_FriendPhoto; }
            set { m_FriendPhoto = value; }
        }

        /// <summary>
        /// 自己的头像
        /// </summary>
        public object MyPhoto
        {
            get { return this.m_MyPhoto; }
            set { this.m_MyPhoto = value; }
        }

        /// <summary>
        /// 聊天消息长度
        /// </summary>
        public string TimeLong
        {
            // Filled only by the stored-text constructor, for the sound kind.
            get { return this.m_timelong; }
        }

        #region 2016-4-13
        /// <summary>
        /// 本地头像路径
        /// </summary>
        public string LocalFriendPhotoPath
        {
            get { return this.m_LocalFriendPhotoPath; }
            set { this.m_LocalFriendPhotoPath = value; }
        }
        /// <summary>
        /// 远程服务器头像路径
        /// </summary>
        public string ServerFriendPhotoPath
        {
            get { return m_ServerFriendPhotoPath; }
            set { this.m_ServerFriendPhotoPath = value; }
        }

        /// <summary>
        /// 本地文件路径
        /// </summary>
        public string LocalPath
        {
            get { return this.m_LocalPath; }
            set { this.m_LocalPath = value; }
        } 
        #endregion

        public string Sound
        {
            get { return m_Sound; }
            set
            {
                // As with MsgSendTimeIsShow, only a changed value raises PropertyChanged.
                if (m_Sound != value)
                {
                    this.m_Sound = value;
                    if (this.PropertyChanged != null)
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Sound"));
                }
            }
        }

        /// <summary>
        /// 改变消息类型
        /// </summary>
        /// <param name="type"></param>
        public void ChangeMedMessageType(MedMessageType type)
        {
            // Changes only the kind reported by ChatType; the body, URL and label the constructor
            // filled for the old kind stay as they were.
            m_chatType = type;
        }
    }
}
