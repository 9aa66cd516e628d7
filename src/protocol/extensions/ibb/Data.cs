using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.extensions.ibb
{
    /// <summary>
    /// A chunk of an in-band bytestream.
    /// </summary>
    public class Data : Element
    {
        public Data()
        {
            this.TagName = "data";
            this.Namespace = Uri.IBB;
        }
    }
}
