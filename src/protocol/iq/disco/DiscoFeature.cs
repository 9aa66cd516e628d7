using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.disco
{
    /// <summary>
    /// A feature of a disco#info answer, named by its var attribute.
    /// </summary>
    public class DiscoFeature : Element
    {
        public DiscoFeature()
        {
            this.TagName = "feature";
            this.Namespace = Uri.DISCO_INFO;
        }

        public DiscoFeature(string var) : this()
        {
            this.Var = var;
        }

        public string Var
        {
            get
            {
                return GetAttribute("var");
            }
            set
            {
                SetAttribute("var", value);
            }
        }
    }
}
