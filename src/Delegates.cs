using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace agsXMPP
{
    public delegate void ObjectHandler(object sender);
    public delegate void XmlHandler(object sender, string xml);
    public delegate void ErrorHandler(object sender, System.Exception ex);
    public delegate void PresenceHandler(object sender, Presence pres);
    public delegate void MessageHandler(object sender, Message msg);
    public delegate void IqHandler(object sender, IQ iq);
    public delegate void XmppElementHandler(object sender, Element e);
    public delegate void XmppConnectionStateHandler(object sender, XmppConnectionState state);

    /// <summary>
    /// Called with the reply to an IQ sent through IqGrabber, and the data given with it.
    /// </summary>
    public delegate void IqCB(object sender, IQ iq, object data);
}
