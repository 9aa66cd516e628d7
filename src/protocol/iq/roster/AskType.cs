namespace agsXMPP.protocol.iq.roster
{
    /// <summary>
    /// NONE is an item with no ask attribute.
    /// </summary>
    public enum AskType
    {
        NONE = -1,
        subscribe,
        unsubscribe
    }
}
