/*
 * Handlers for the event raised as SASL authentication starts must have this signature.
 */
namespace agsXMPP.Sasl
{
    public delegate void SaslEventHandler(object sender, SaslEventArgs args);
}
