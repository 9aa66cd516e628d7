/*
 * Wraps the exception behind a socket failure so that handlers, such as the chat example's, can
 * report its message.
 */
using System;

namespace agsXMPP.LansaRen
{
    public class SocketErrorEventArgs : EventArgs
    {
        private Exception m_Exception;

        public SocketErrorEventArgs(Exception exception)
        {
            m_Exception = exception;
        }

        public Exception Exception
        {
            get { return m_Exception; }
        }
    }
}
