using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.disco
{
    /// <summary>
    /// A disco#items query, and its answer listing items.
    /// </summary>
    public class DiscoItems : Element
    {
        public DiscoItems()
        {
            this.TagName = "query";
            this.Namespace = Uri.DISCO_ITEMS;
        }

        public DiscoItem[] GetDiscoItems()
        {
            return SelectElements(typeof(DiscoItem)).ConvertAll(e => (DiscoItem)e).ToArray();
        }
    }
}
