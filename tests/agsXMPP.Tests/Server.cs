using System;
using agsXMPP;
using agsXMPP.LansaRen;

namespace agsXMPP.Tests
{
    /// <summary>
    /// The local Prosody that server/start.sh starts, fresh account names, and waiting for events.
    /// </summary>
    public static class Server
    {
        public const string Host = "127.0.0.1";
        public const string Domain = "localhost";
        public const int PlainPort = 5222;
        public const int TlsPort = 5223;
        public const string Password = "secret";

        public static string NewUser()
        {
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// A peer connection of the library, logged in; registers the account first when asked.
        /// </summary>
        public static XmppClientConnection Peer(string user, bool register = true, string resource = "peer")
        {
            XmppClientConnection con = new XmppClientConnection();
            con.ConnectServer = Host;
            con.Server = Domain;
            con.Port = PlainPort;
            con.Username = user;
            con.Password = Password;
            con.Resource = resource;
            con.RegisterAccount = register;
            Waiter login = new Waiter();
            con.OnLogin += s => login.Set(s);
            con.Open();
            login.Wait();
            return con;
        }

        /// <summary>
        /// Registers a new account through WorkSpace and waits for its login and its own vCard.
        /// </summary>
        public static string LoginWorkSpace()
        {
            string user = NewUser();
            WorkSpace ws = WorkSpace.Instance;
            Waiter vcard = new Waiter();
            ws.MyVcardOkEvent += vcard.Handler;
            ws.Register(true, Host, PlainPort, user, Password, Domain, "pc", "1.0");
            vcard.Wait();
            ws.MyVcardOkEvent -= vcard.Handler;
            return user;
        }

        public static Jid JidOf(string user, string resource = null)
        {
            return new Jid(user, Domain, resource);
        }
    }
}
