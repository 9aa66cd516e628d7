/*
 * Round trip of the shared WorkSpace through a file. Fields are set on WorkSpace.Instance, Save
 * writes them, and Load is expected to replace Instance with a new object holding equal values,
 * including the vCard nickname and the photo bytes.
 */
using System.IO;
using agsXMPP.LansaRen;
using agsXMPP.protocol.iq.vcard;
using Xunit;

namespace agsXMPP.Tests
{
    [Collection("WorkSpace")]
    public class SaveLoadTests
    {
        [Fact]
        public void SaveThenLoadRestoresTheWorkSpace()
        {
            WorkSpace ws = WorkSpace.Instance;
            ws.LoginUser = "alice";
            ws.NickName = "Al";
            ws.Jid = new Jid("alice", "localhost", "pc");
            Vcard card = new Vcard();
            card.Nickname = "Al";
            Photo photo = new Photo();
            photo.SetImage(new byte[] { 1, 2 }, "image/png");
            card.Photo = photo;
            ws.MyVcard = card;
            ws.MyPhoto = new byte[] { 1, 2 };
            string file = Path.GetTempFileName();
            Assert.True(WorkSpace.Save(file));

            Assert.True(WorkSpace.Load(file));
            WorkSpace back = WorkSpace.Instance;
            // Load builds a new workspace instead of refilling the old one, so the checks compare
            // two different objects.
            Assert.NotSame(ws, back);
            Assert.Equal("alice", back.LoginUser);
            Assert.Equal("Al", back.NickName);
            Assert.Equal(ws.Jid, back.Jid);
            Assert.Equal("Al", back.MyVcard.Nickname);
            Assert.Equal(new byte[] { 1, 2 }, back.MyVcard.Photo.Image);
            Assert.Equal(new byte[] { 1, 2 }, back.MyPhoto);
        }
    }
}
