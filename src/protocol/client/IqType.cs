/*
 * The four iq type attribute values, written exactly as named.
 */
namespace agsXMPP.protocol.client
{
    public enum IqType
    {
        get,
        set,
        result,
        error
    }
}
