using System.Collections.Generic;

namespace agsXMPP.LansaRen.Util
{
    /// <summary>
    /// The server's services found by discovery after login.
    /// </summary>
    public static class Services
    {
        public static List<Jid> Search = new List<Jid>();
        public static List<Jid> Proxy = new List<Jid>();
    }
}
