/*
 * A disco#info query element: AddIdentity and AddFeature append children, and HasFeature searches
 * the feature children. XmppClientConnection answers disco#info requests with one shared instance.
 */
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.disco
{
    /// <summary>
    /// A disco#info query, and its answer of identities and features.
    /// </summary>
    public class DiscoInfo : Element
    {
        public DiscoInfo()
        {
            this.TagName = "query";
            this.Namespace = Uri.DISCO_INFO;
        }

        public void AddIdentity(DiscoIdentity identity)
        {
            AddChild(identity);
        }

        public void AddFeature(DiscoFeature feature)
        {
            AddChild(feature);
        }

        public bool HasFeature(string var)
        {
            // A linear scan using ordinal string equality; with no feature children it returns
            // false, and a duplicate var changes nothing.
            foreach (DiscoFeature feature in SelectElements(typeof(DiscoFeature)))
            {
                if (feature.Var == var)
                    return true;
            }
            return false;
        }
    }
}
