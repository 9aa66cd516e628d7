/*
 * Base for server connections, exposed as a Stream that reads and writes but cannot seek.
 * Subclasses call FireOnReceive and FireOnSend after moving bytes, and listeners get a fresh copy
 * of only the bytes moved. Length, Position, Seek and SetLength all throw NotSupportedException.
 */
using System;
using System.IO;

namespace agsXMPP.Net
{
    /// <summary>
    /// A connection to the server, read and written as a stream; every chunk read or written is
    /// reported with its bytes and count.
    /// </summary>
    public abstract class BaseSocket : Stream
    {
        public delegate void OnSocketDataHandler(object sender, byte[] data, int count);

        public event OnSocketDataHandler OnReceive;
        public event OnSocketDataHandler OnSend;

        protected void FireOnReceive(byte[] buffer, int offset, int count)
        {
            Fire(OnReceive, buffer, offset, count);
        }

        protected void FireOnSend(byte[] buffer, int offset, int count)
        {
            Fire(OnSend, buffer, offset, count);
        }

        private void Fire(OnSocketDataHandler handler, byte[] buffer, int offset, int count)
        {
            // Nothing is raised when no listener is attached or the count is zero or less, such as
            // a read that returns 0 at the end of the stream.
            if (handler == null || count <= 0)
                return;
            // The copy starts at index 0 and holds exactly count bytes, so listeners never see the
            // caller's offset or any later reuse of its buffer.
            byte[] data = new byte[count];
            Array.Copy(buffer, offset, data, 0, count);
            handler(this, data, count);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
