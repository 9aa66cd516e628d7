namespace agsXMPP.protocol.client
{
    /// <summary>
    /// available is a presence with no type attribute.
    /// </summary>
    public enum PresenceType
    {
        available,
        subscribe,
        subscribed,
        unsubscribe,
        unsubscribed,
        unavailable,
        probe,
        error
    }
}
