using System;
using agsXMPP.LansaRen;
using Xunit;

namespace agsXMPP.Tests
{
    [Collection("WorkSpace")]
    public class ConnectionTests
    {
        [Fact]
        public void RegisterThenLogin()
        {
            WorkSpace ws = WorkSpace.Instance;
            Waiter ok = new Waiter(), login = new Waiter(), error = new Waiter();
            ws.RegisterOk += ok.Handler;
            ws.LoginSuccess += login.Handler;
            string user = Server.LoginWorkSpace();
            ws.RegisterOk -= ok.Handler;
            ws.LoginSuccess -= login.Handler;
            Assert.True(ok.Raised && login.Raised);
            Assert.Equal(user + "@localhost/pc", ws.Con.MyJID.ToString());
            ws.Con.Close();

            ws.RegisterError += error.Handler;
            ws.Register(true, Server.Host, Server.PlainPort, user, Server.Password, Server.Domain, "pc", "1.0");
            error.Wait();
            ws.RegisterError -= error.Handler;
            Assert.Contains("conflict", error.Sender.ToString());
        }
    }
}
