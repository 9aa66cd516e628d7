namespace agsXMPP.protocol.client
{
    /// <summary>
    /// NONE is a presence with no show child.
    /// </summary>
    public enum ShowType
    {
        NONE = -1,
        away,
        chat,
        dnd,
        xa
    }
}
