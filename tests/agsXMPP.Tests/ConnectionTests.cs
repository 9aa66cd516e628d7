/*
 * Integration tests of WorkSpace against a local XMPP server reached through the Server constants.
 * They cover registration, plain and TLS logins with roster delivery, failures on a wrong
 * password, an unused port and a wrong server name, closing, a resource conflict and a password
 * change. The WorkSpace collection keeps these from running in parallel with other tests that use
 * the shared WorkSpace.Instance. Each test attaches its Waiter handlers before starting the action
 * it waits for.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using agsXMPP.LansaRen;
using agsXMPP.protocol.iq.roster;
using Xunit;

namespace agsXMPP.Tests
{
    [Collection("WorkSpace")]
    public class ConnectionTests
    {
        [Fact]
        public void RegisterThenLoginAndATakenName()
        {
            WorkSpace ws = WorkSpace.Instance;
            // All handlers are attached before Register so that no quickly raised event is missed.
            // Waiting on RosterEnd lets RegisterOk and LoginSuccess be checked through Raised
            // alone.
            Waiter ok = new Waiter(), login = new Waiter(), rosterEnd = new Waiter(), error = new Waiter();
            ws.RegisterOk += ok.Handler;
            ws.LoginSuccess += login.Handler;
            ws.RosterEnd += rosterEnd.Handler;
            string user = Server.LoginWorkSpace();
            rosterEnd.Wait();
            Assert.True(ok.Raised && login.Raised);
            Assert.Equal(user + "@localhost/pc", ws.Con.MyJID.ToString());
            Assert.NotNull(ws.MyVcard);
            ws.Con.Close();

            ws.RegisterError += error.Handler;
            // Registering the same name a second time is expected to fail with an error whose
            // sender text contains conflict.
            ws.Register(true, Server.Host, Server.PlainPort, user, Server.Password, Server.Domain, "pc", "1.0");
            error.Wait();
            Assert.Contains("conflict", error.Sender.ToString());
        }

        [Fact]
        public void TlsLoginDeliversTheRoster()
        {
            string user = Server.NewUser();
            // A library connection first adds friend to the new user's roster and waits for the
            // roster push, so the item exists before WorkSpace logs in.
            XmppClientConnection setup = Server.Peer(user);
            Waiter pushed = new Waiter();
            setup.OnRosterItem += (s, item) => pushed.Set(s, item);
            setup.RosterManager.AddRosterItem(Server.JidOf("friend"));
            pushed.Wait();
            setup.Close();

            WorkSpace ws = WorkSpace.Instance;
            Waiter login = new Waiter(), start = new Waiter(), end = new Waiter();
            List<RosterItem> items = new List<RosterItem>();
            ws.LoginSuccess += login.Handler;
            ws.RosterStart += start.Handler;
            ws.RosterItem += (s, e) => items.Add((RosterItem)s);
            ws.RosterEnd += end.Handler;
            // Login is given false and TlsPort here, while the plain logins in these tests pass
            // true and PlainPort.
            ws.Login(false, Server.Host, Server.TlsPort, user, Server.Password, Server.Domain, "pc", "1.0");
            end.Wait();
            Assert.True(login.Raised && start.Raised);
            // The delivered roster must hold exactly one item: the friend, as a bare JID.
            Assert.Equal("friend@localhost", Assert.Single(items).Jid.ToString());
            Assert.Equal(user, ws.LoginUser);
            ws.Con.Close();
        }

        [Fact]
        public void FailedLoginsRaiseTheirErrors()
        {
            string user = Server.NewUser();
            // The account is created by a peer connection that logs in and closes, so that only
            // the password can be wrong.
            Server.Peer(user).Close();
            WorkSpace ws = WorkSpace.Instance;
            Waiter auth = new Waiter(), refused = new Waiter(), badCertificate = new Waiter();
            ws.AuthError += auth.Handler;
            ws.Login(true, Server.Host, Server.PlainPort, user, "wrong", Server.Domain, "pc", "1.0");
            auth.Wait();
            // After the authentication error, the connection is expected to be back in
            // Disconnected.
            Assert.Equal(XmppConnectionState.Disconnected, ws.Con.XmppConnectionState);

            ws.SocketError += refused.Handler;
            // Port 5299 is not one of the Server ports; the connection is expected to fail with a
            // SocketException carried in the SocketError arguments.
            ws.Login(true, Server.Host, 5299, user, Server.Password, Server.Domain, "pc", "1.0");
            refused.Wait();
            Assert.IsType<SocketException>(((SocketErrorEventArgs)refused.Args).Exception);

            ws.SocketError += badCertificate.Handler;
            ws.Login(false, Server.Host, Server.TlsPort, user, Server.Password, "127.0.0.1", "pc", "1.0");
            badCertificate.Wait();
        }

        [Fact]
        public void CloseRaisesClosedAndDisconnected()
        {
            Server.LoginWorkSpace();
            WorkSpace ws = WorkSpace.Instance;
            Waiter closed = new Waiter(), disconnected = new Waiter();
            ws.XmppConClosed += closed.Handler;
            ws.XmppConnectionStateDisconnectedEvent += disconnected.Handler;
            ws.Con.Close();
            // Close is expected to raise both events before it returns, since Raised is checked
            // without waiting.
            Assert.True(closed.Raised && disconnected.Raised);
        }

        [Fact]
        public void SameResourceElsewhereRaisesConflict()
        {
            string user = Server.LoginWorkSpace();
            WorkSpace ws = WorkSpace.Instance;
            Waiter conflict = new Waiter(), closed = new Waiter();
            ws.SendUserConflictErrorEvent += conflict.Handler;
            ws.XmppConClosed += closed.Handler;
            // A second connection logs in as the same user with the same resource, pc. WorkSpace
            // is expected to report the conflict and then close.
            XmppClientConnection other = Server.Peer(user, false, "pc");
            conflict.Wait();
            closed.Wait();
            other.Close();
        }

        [Fact]
        public void ChangedPasswordLogsIn()
        {
            string user = Server.LoginWorkSpace();
            WorkSpace ws = WorkSpace.Instance;
            Waiter changed = new Waiter(), login = new Waiter();
            ws.ChangePasswordSuccessEvent += changed.Handler;
            // After success, the connection's stored password is the new one, and a fresh login
            // with it must succeed.
            ws.Con.ChangePassword("changed");
            changed.Wait();
            Assert.Equal("changed", ws.Con.Password);
            ws.Con.Close();

            ws.LoginSuccess += login.Handler;
            ws.Login(true, Server.Host, Server.PlainPort, user, "changed", Server.Domain, "pc", "1.0");
            login.Wait();
            ws.Con.Close();
        }
    }
}
