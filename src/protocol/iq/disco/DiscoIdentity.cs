using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.disco
{
    /// <summary>
    /// An identity of a disco#info answer: category, type and name.
    /// </summary>
    public class DiscoIdentity : Element
    {
        public DiscoIdentity()
        {
            this.TagName = "identity";
            this.Namespace = Uri.DISCO_INFO;
        }

        public DiscoIdentity(string type, string name, string category) : this()
        {
            SetAttribute("category", category);
            SetAttribute("type", type);
            SetAttribute("name", name);
        }
    }
}
