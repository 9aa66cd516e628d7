/*
 * Message type attribute values, written exactly as named.
 */
namespace agsXMPP.protocol.client
{
    public enum MessageType
    {
        normal,
        error,
        chat,
        groupchat,
        headline
    }
}
