/*
 * Roster item element in the jabber:iq:roster namespace: an item tag with an optional JID. Its
 * subscription attribute reads and writes as SubscriptionType, and its ask attribute is read-only.
 */
namespace agsXMPP.protocol.iq.roster
{
    /// <summary>
    /// A contact of the roster (jabber:iq:roster).
    /// </summary>
    public class RosterItem : agsXMPP.protocol.Base.RosterItem
    {
        public RosterItem()
        {
            this.TagName = "item";
            this.Namespace = Uri.IQ_ROSTER;
        }

        public RosterItem(Jid jid) : this()
        {
            this.Jid = jid;
        }

        public SubscriptionType Subscription
        {
            get
            {
                return (SubscriptionType)GetAttributeEnum("subscription", typeof(SubscriptionType));
            }
            set
            {
                SetAttribute("subscription", value.ToString());
            }
        }

        public AskType Ask
        {
            get
            {
                // An item without an ask attribute reads as NONE, because GetAttributeEnum returns
                // -1 for an absent attribute, and -1 is the value of NONE.
                return (AskType)GetAttributeEnum("ask", typeof(AskType));
            }
        }
    }
}
