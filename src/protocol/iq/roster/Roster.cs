using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.roster
{
    /// <summary>
    /// The roster query: the contact list, or a change to it.
    /// </summary>
    public class Roster : Element
    {
        public Roster()
        {
            this.TagName = "query";
            this.Namespace = Uri.IQ_ROSTER;
        }

        public RosterItem[] GetRoster()
        {
            return SelectElements(typeof(RosterItem)).ConvertAll(e => (RosterItem)e).ToArray();
        }
    }
}
