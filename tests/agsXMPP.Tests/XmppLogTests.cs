/*
 * Tests XmppLog against the real log directory: one checks that an entry lands in today's Xmpp
 * file under its category and label, the other seeds an oversized day file and Json logs, then
 * asserts one write rolls the file over and prunes only the older Json log.
 */
using System;
using System.IO;
using Xunit;

namespace agsXMPP.Tests
{
    public class XmppLogTests
    {
        private static readonly string Dir = XmppLog.CURRENT_PATH + "log/";
        private static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

        [Fact]
        public void EntryGoesToTheDaysFile()
        {
            string mark = Guid.NewGuid().ToString();
            XmppLog.Write(mark, "why", "Login");
            string text = File.ReadAllText(Dir + "Xmpp/" + Today + ".log");
            Assert.Contains("[Xmpp] [Login] [", text);
            // Stripping "\r" lets the check pass with either CRLF or LF line ends.
            Assert.Contains("why->\n" + mark, text.Replace("\r", ""));
        }

        [Fact]
        public void LargeFileRollsOverAndOldSiblingLogsArePruned()
        {
            string day = Dir + "Xmpp/" + Today;
            Directory.CreateDirectory(Dir + "Xmpp");
            Directory.CreateDirectory(Dir + "Json");
            // Clearing old files keeps a stale "(1)" log from satisfying the rollover assertion.
            foreach (string f in Directory.GetFiles(Dir + "Xmpp"))
                File.Delete(f);
            // 10485761 is 10 × 1,048,576 + 1, one byte over 10 MiB.
            File.WriteAllBytes(day + ".log", new byte[10485761]);
            File.WriteAllText(Dir + "Json/20000101.log", "old");
            File.WriteAllText(Dir + "Json/" + Today + ".log", "new");

            XmppLog.Write("after");

            Assert.Equal(10485761, new FileInfo(day + "(1).log").Length);
            Assert.True(new FileInfo(day + ".log").Length < 1000);
            Assert.False(File.Exists(Dir + "Json/20000101.log"));
            Assert.True(File.Exists(Dir + "Json/" + Today + ".log"));
        }
    }
}
