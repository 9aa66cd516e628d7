/*
 * Test helper that records the sender and arguments of the latest raise and lets a test block
 * until the event is raised. Wait fails its assertion after a timeout. Until polls a condition for
 * up to ten seconds.
 */
using System;
using System.Threading;
using Xunit;

namespace agsXMPP.Tests
{
    /// <summary>
    /// Records what an event hands over, and waits until it has been raised.
    /// </summary>
    public class Waiter
    {
        /// <summary>
        /// It is never reset. Once set, later Wait calls return at once, and Sender and Args keep
        /// the last values.
        /// </summary>
        private readonly ManualResetEventSlim m_Raised = new ManualResetEventSlim();

        public object Sender;
        public object Args;

        public void Handler(object sender, EventArgs args)
        {
            Set(sender, args);
        }

        public void Set(object sender, object args = null)
        {
            Sender = sender;
            Args = args;
            m_Raised.Set();
        }

        public bool Raised
        {
            get { return m_Raised.IsSet; }
        }

        public void Wait(int seconds = 10)
        {
            Assert.True(m_Raised.Wait(TimeSpan.FromSeconds(seconds)), "the event was not raised");
        }

        public static void Until(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)), "the condition did not come true");
        }
    }
}
