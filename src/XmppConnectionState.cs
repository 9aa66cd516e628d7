/*
 * Connection steps in the order login reaches them; Disconnected ends every opening.
 */
namespace agsXMPP
{
    public enum XmppConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Registering,
        Authenticating,
        Authenticated,
        Binding,
        SessionStarted
    }
}
