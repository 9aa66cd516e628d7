/*
 * Values of a roster item's subscription attribute, written as their names.
 */
namespace agsXMPP.protocol.iq.roster
{
    public enum SubscriptionType
    {
        none,
        to,
        from,
        both,
        remove
    }
}
