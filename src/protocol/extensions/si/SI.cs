using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.extensions.si
{
    /// <summary>
    /// A stream initiation offer.
    /// </summary>
    public class SI : Element
    {
        public SI()
        {
            this.TagName = "si";
            this.Namespace = Uri.SI;
        }
    }
}
