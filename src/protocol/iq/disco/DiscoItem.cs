using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.disco
{
    /// <summary>
    /// An entity listed by a disco#items answer.
    /// </summary>
    public class DiscoItem : Element
    {
        public DiscoItem()
        {
            this.TagName = "item";
            this.Namespace = Uri.DISCO_ITEMS;
        }

        public Jid Jid
        {
            get
            {
                return GetAttribute("jid");
            }
        }
    }
}
