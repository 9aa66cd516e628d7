/*
 * A message stanza with a typed type attribute and a body child whose text Body reads and writes.
 */
using agsXMPP.protocol.Base;

namespace agsXMPP.protocol.client
{
    /// <summary>
    /// A message stanza; a message with no type attribute is normal.
    /// </summary>
    public class Message : Stanza
    {
        public Message() : base("message")
        {
        }

        public MessageType Type
        {
            get
            {
                // So a message built without setting Type reads as normal, although its XML has no
                // type attribute.
                if (GetAttribute("type") == null)
                    return MessageType.normal;
                return (MessageType)GetAttributeEnum("type", typeof(MessageType));
            }
            set
            {
                SetAttribute("type", value.ToString());
            }
        }

        public string Body
        {
            get
            {
                return GetTag("body");
            }
            set
            {
                SetTag("body", value);
            }
        }
    }
}
