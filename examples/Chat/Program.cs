/*
 * Drives WorkSpace.Instance from the command line: it hooks console handlers to the singleton's
 * events, starts registration or login, then either sends one message or waits for one. Two events
 * link the handlers to the main thread. loggedIn is set only by LoginSuccess, while done is set by
 * each error handler and by an arriving message. The exit code is 2 for a wrong argument count, 0
 * when login succeeded and 1 otherwise.
 */
using System;
using System.Threading;
using agsXMPP.LansaRen;
using agsXMPP.protocol.client;

namespace Chat
{
    /// <summary>
    /// Uses WorkSpace as a chat UI would, against the local server (server/start.sh).
    /// Chat register|login USER PASSWORD           waits for one message, prints it and closes
    /// Chat register|login USER PASSWORD TO TEXT   sends TEXT to the user TO and closes
    /// </summary>
    public static class Program
    {
        private const string Host = "127.0.0.1";
        private const string Domain = "localhost";

        public static int Main(string[] args)
        {
            // Three arguments mean receive mode and five mean send mode; any other count returns
            // before anything connects.
            if (args.Length != 3 && args.Length != 5)
            {
                Console.WriteLine("usage: Chat register|login USER PASSWORD [TO TEXT]");
                return 2;
            }
            WorkSpace ws = WorkSpace.Instance;
            ManualResetEventSlim loggedIn = new ManualResetEventSlim(), done = new ManualResetEventSlim();
            ws.RegisterOk += (s, e) => Console.WriteLine("registered " + args[1]);
            // Each failure handler sets done, so the WaitAny below returns at once instead of
            // running out its 20 seconds.
            ws.RegisterError += (s, e) => { Console.WriteLine("register error: " + s); done.Set(); };
            ws.AuthError += (s, e) => { Console.WriteLine("wrong user or password"); done.Set(); };
            ws.SocketError += (s, e) => { Console.WriteLine("socket error: " + ((SocketErrorEventArgs)e).Exception.Message); done.Set(); };
            ws.LoginSuccess += (s, e) => { Console.WriteLine("logged in as " + ws.Con.MyJID); loggedIn.Set(); };
            ws.RosterStart += (s, e) => Console.WriteLine("roster:");
            ws.RosterItem += (s, e) => Console.WriteLine("  " + ((agsXMPP.protocol.iq.roster.RosterItem)s).Jid);
            ws.RosterEnd += (s, e) => Console.WriteLine("roster end");
            ws.PresenceChanged += (s, e) =>
            {
                Presence p = ((PresenceEventArgs)e).Presence;
                Console.WriteLine("presence of " + p.From + ": " + p.Type + " " + p.Status);
            };
            ws.MessageArrived += (s, e) =>
            {
                Message msg = ((MessageArrivedEventArgs)e).Message;
                // GetChatItem may give null, and then the raw body is printed instead of the
                // item's type and text.
                MedChatItem item = MessageHandle.GetChatItem(ChatDirection.IN, msg);
                Console.WriteLine("message from " + msg.From + ": " + (item == null ? msg.Body : item.ChatType + " " + item.MessageBody));
                done.Set();
            };

            if (args[0] == "register")
                ws.Register(true, Host, 5222, args[1], args[2], Domain, "chat", "1.0");
            else
                ws.Login(true, Host, 5222, args[1], args[2], Domain, "chat", "1.0");

            // WaitAny gives 0 only when loggedIn was set first; an error (index 1) or the 20000 ms
            // timeout skips both modes and goes straight to closing.
            if (WaitHandle.WaitAny(new[] { loggedIn.WaitHandle, done.WaitHandle }, 20000) == 0)
            {
                if (args.Length == 5)
                {
                    // The recipient is a bare user name joined to Domain, and the text gets a
                    // MESSAGE_ prefix; e.g. args "bob" "hi" send "MESSAGE_hi" to bob@localhost.
                    ws.SendMessage(args[3] + "@" + Domain, "MESSAGE_" + args[4], MessageType.chat);
                    Console.WriteLine("sent to " + args[3] + ": " + args[4]);
                }
                else
                {
                    Console.WriteLine("waiting for a message...");
                    // Returns when a message or a later error sets done, or after two minutes;
                    // either way the connection is closed below.
                    done.Wait(TimeSpan.FromMinutes(2));
                }
            }
            ws.Con.Close();
            // Success rests only on having logged in, not on a message being sent or received.
            return loggedIn.IsSet ? 0 : 1;
        }
    }
}
