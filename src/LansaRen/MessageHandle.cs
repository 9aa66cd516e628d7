/*
 * Maps a message body of the form "TYPE_payload" to a MedChatItem. The text before the first
 * underscore picks the kind, and the rest becomes the payload given to the matching MedChatItem
 * constructor. GetChatItem works on live XMPP messages, and GetWorkLogItem works on stored text
 * with a send time. A body without an underscore, or with a prefix no case lists, gives null.
 */
using agsXMPP.protocol.client;
using agsXMPP.protocol.extensions.filetransfer;
using System;
using System.Linq;

namespace agsXMPP.LansaRen
{
    /// <summary>
    /// Holds no state; both methods are static.
    /// </summary>
    public class MessageHandle
    {
        /// <summary>
        /// 根绝不同的消息体，返回不同的行
        /// </summary>
        /// <param name="direction">方向</param>
        /// <param name="msg">消息体</param>
        /// <returns></returns>
        public static MedChatItem GetChatItem(ChatDirection direction, Message msg)
        {
            // Stays null when the body has no underscore or its prefix matches no case, so callers
            // must check the result.
            MedChatItem item = null;
            string strType;
            // The talk type passes through unchanged; in MedChatItem it decides how the sender
            // fields are filled.
            var talkType = msg.Type;
            // The body must not be null; Contains would throw.
            string content = msg.Body;
            if (content.Contains("_"))
            {
                // Only the first underscore splits: "PHOTO_{...}" gives type "PHOTO" and payload
                // "{...}", and "MESSAGE_a_b" gives "MESSAGE" and "a_b".
                strType = content.Substring(0, content.IndexOf("_"));
                // The message's own Body is overwritten with the payload before the item is built,
                // because MedChatItem reads msg.Body. The caller's Message object is changed even
                // when no case matches, and calling this twice on one message strips a second
                // prefix.
                msg.Body = content.Substring(content.IndexOf("_") + 1);
                // Matching is exact and case-sensitive, so "photo" or "Photo" fall through and
                // leave the item null.
                switch (strType)
                {
                    case "MESSAGE":
                        item = new MedChatItem(direction, msg, MedMessageType.MESSAGE, talkType);
                        break;                  
                    case "SYSMESSAGE": //系统消息
                        item = new MedChatItem(direction, msg, MedMessageType.SYSMESSAGE, talkType);
                        break;
                    case "VOICE":
                        item = new MedChatItem(direction, msg, MedMessageType.VOICE, talkType);
                        break;
                    // RP has no branch in MedChatItem's switch, so its item has an empty display
                    // body.
                    case "RP":
                        item = new MedChatItem(direction, msg, MedMessageType.RP, talkType);
                        break;
                    case "TOCH": //触摸推送
                        item = new MedChatItem(direction, msg, MedMessageType.TOCH, talkType);
                        break;
                    case "Zoom":
                        item = new MedChatItem(direction, msg, MedMessageType.Zoom, talkType);
                        break;
                    case "EMEBEDED":
                        item = new MedChatItem(direction, msg, MedMessageType.EMEBEDED, talkType);
                        break;
                    case "RemoteDesktop":
                        item = new MedChatItem(direction, msg, MedMessageType.RemoteDesktop, talkType);
                        break;
                    case "CMD":
                        item = new MedChatItem(direction, msg, MedMessageType.CMD, talkType);
                        break;
                    case "PHOTO":
                        item = new MedChatItem(direction, msg, MedMessageType.PHOTO, talkType);
                        break;
                    case "SOUND":
                        item = new MedChatItem(direction, msg, MedMessageType.SOUND, talkType);
                        break;
                    case "FILE":
                        item = new MedChatItem(direction, msg, MedMessageType.FILE, talkType);
                        break;
                    case "VIDEO":
                        item = new MedChatItem(direction, msg, MedMessageType.VIDEO, talkType);
                        break;

                    case "URL":
                        item = new MedChatItem(direction, msg, MedMessageType.URL, talkType);
                        break;
                    case "CSLT":
                        item = new MedChatItem(direction, msg, MedMessageType.CSLT, talkType);
                        break;
                    case "RALATION":
                        item = new MedChatItem(direction, msg, MedMessageType.RALATION, talkType);
                        break;
                    case "GROUP":
                        item = new MedChatItem(direction, msg, MedMessageType.GROUP, talkType);
                        break;
                    case "MedLive":
                        item = new MedChatItem(direction, msg, MedMessageType.MedLive, talkType);
                        break;

                    // REPORT items show a fixed text whatever the payload is.
                    case "REPORT":
                        item = new MedChatItem(direction, msg, MedMessageType.REPORT, talkType);
                        break;
                    //2016-4-11 学习平台 教学通知
                    case "RegionalTeach":
                        item = new MedChatItem(direction, msg, MedMessageType.RegionalTeach, talkType);
                        break;
                    case "RegionalTeaching":
                        item = new MedChatItem(direction, msg, MedMessageType.RegionalTeaching, talkType);
                        break;
                    //学习平台 直播室   开始直播通知
                    case "SocketMedLive":
                        item = new MedChatItem(direction, msg, MedMessageType.SocketMedLive, talkType);
                        break;
                    //20161014 病例
                    case "CaseDiscussion":
                        item = new MedChatItem(direction, msg, MedMessageType.CaseDiscussion, talkType);
                        break;
                    //20161014 会诊通知
                    case "LansaRenMessage":
                        item = new MedChatItem(direction, msg, MedMessageType.LansaRenMessage, talkType);
                        break;
                }
            }
            return item;
        }

        /// <summary>
        /// 根绝不同的消息体，返回不同的行
        /// </summary>
        /// <param name="WorkLog">消息</param>
        /// <param name="SendTime">发送时间</param>
        /// <returns></returns>
        public static MedChatItem GetWorkLogItem(string WorkLog, string  SendTime)
        {
            MedChatItem item = null;
            string strType;
            string content = WorkLog;
            // Uses the same prefix split as GetChatItem, but on a local copy, so the input string
            // is untouched. Only the text, photo and sound prefixes are recognised, the kinds the
            // stored-text constructor handles.
            if (content.Contains("_"))
            {
                strType = content.Substring(0, content.IndexOf("_"));
                content = content.Substring(content.IndexOf("_") + 1);
                switch (strType)
                {
                    case "MESSAGE":
                        // SendTime is passed through; MedChatItem replaces null with the current
                        // time.
                        item = new MedChatItem(content, MedMessageType.MESSAGE, SendTime);
                        break;
                    case "PHOTO":
                        item = new MedChatItem(content, MedMessageType.PHOTO, SendTime);
                        break;
                    case "SOUND":
                        item = new MedChatItem(content, MedMessageType.SOUND, SendTime);
                        break;
                }
            }
            // Null when no item was built.
            return item;
        }
    }
}
