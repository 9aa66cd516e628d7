/*
 * Offline tests of small helper types: the byte layout and parsing of the ImageMsg packet,
 * ProxyConnection's text form and flags, WindowsIdentity.GetCurrent, and StringprepException's
 * message.
 */
using System;
using System.IO;
using Drarolor.JabberICQ;
using agsXMPP.Idn;
using agsXMPP.image;
using Xunit;

namespace agsXMPP.Tests
{
    public class PartsTests
    {
        [Fact]
        public void ImagePacketRoundTrips()
        {
            ImageMsg msg = new ImageMsg();
            msg.SendId = "alice";
            msg.ReceverId = "bob";
            msg.MsgHeader = "IMG";
            msg.FileName = "png";
            msg.Length = 3;
            msg.MsgImage = new byte[] { 1, 2, 3 };
            byte[] packet = msg.msgBytes;
            // A 3-byte image gives a 143-byte packet, so the fixed header fields take 140 bytes.
            Assert.Equal(143, packet.Length);

            ImageMsg back = new ImageMsg(packet);
            Assert.Equal("alice", back.SendId);
            Assert.Equal("bob", back.ReceverId);
            Assert.Equal("IMG", back.MsgHeader);
            Assert.Equal("png", back.FileName);
            Assert.Equal(3, back.Length);
            Assert.Equal(new byte[] { 1, 2, 3 }, back.MsgImage);
        }

        [Fact]
        public void ImagePacketShorterThanItsHeaderIsIgnored()
        {
            // 139 bytes is one short of the 140-byte header, so the packet is expected to be
            // ignored, and the image buffer keeps its size of 1024 * 200 bytes.
            ImageMsg msg = new ImageMsg(new byte[139]);
            Assert.Equal(1024 * 200, msg.MsgImage.Length);
        }

        [Fact]
        public void SmallHolders()
        {
            // A default ProxyConnection prints as an empty host with port 0.
            Assert.Equal(":0", new ProxyConnection().ToString());
            ProxyConnection proxy = new ProxyConnection(1, "proxy", 8080);
            proxy.SetAuth("u", "p");
            Assert.True(proxy.Use && proxy.Auth);
            Assert.Equal("proxy:8080", proxy.ToString());
            // Each GetCurrent call is expected to return a new instance.
            Assert.NotSame(WindowsIdentity.GetCurrent(), WindowsIdentity.GetCurrent());
            // The exception's message is the constant it was built with.
            Assert.Equal(StringprepException.CONTAINS_PROHIBITED, new StringprepException(StringprepException.CONTAINS_PROHIBITED).Message);
        }
    }
}
