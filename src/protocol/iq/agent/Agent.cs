using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.agent
{
    /// <summary>
    /// An agent of a jabber:iq:agents answer.
    /// </summary>
    public class Agent : Element
    {
        public Agent()
        {
            this.TagName = "agent";
            this.Namespace = Uri.IQ_AGENTS;
        }
    }
}
