/*
 * Defines an empty query element in the jabber:iq:details namespace, with no accessors.
 */
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.UserInfo
{
    public class UserDetail : Element
    {
        public UserDetail()
        {
            this.TagName = "query";
            this.Namespace = "jabber:iq:details";
        }
    }
}
