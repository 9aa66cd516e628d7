using System;

namespace agsXMPP.Sasl
{
    /// <summary>
    /// Raised as SASL authentication starts.
    /// </summary>
    public class SaslEventArgs : EventArgs
    {
    }
}
