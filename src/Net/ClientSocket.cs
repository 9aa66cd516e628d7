using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace agsXMPP.Net
{
    /// <summary>
    /// A TCP connection, optionally TLS from the first byte. The server's certificate is judged
    /// by the handlers of OnValidateCertificate, or by the default check when there are none.
    /// </summary>
    public class ClientSocket : BaseSocket
    {
        private TcpClient m_Client;
        private Stream m_Stream;

        public event RemoteCertificateValidationCallback OnValidateCertificate;

        /// <summary>
        /// Connects to host:port; with a TLS target host the connection is TLS to that name.
        /// </summary>
        public void Connect(string host, int port, string tlsTargetHost)
        {
            TcpClient client = new TcpClient();
            client.Connect(host, port);
            Stream stream = client.GetStream();
            if (tlsTargetHost != null)
            {
                SslStream ssl = new SslStream(stream, false, ValidateCertificate);
                ssl.AuthenticateAsClient(tlsTargetHost);
                stream = ssl;
            }
            m_Client = client;
            m_Stream = stream;
        }

        private bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (OnValidateCertificate == null)
                return errors == SslPolicyErrors.None;
            return OnValidateCertificate(sender, certificate, chain, errors);
        }

        public void Disconnect()
        {
            if (m_Client != null)
                m_Client.Close();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = m_Stream.Read(buffer, offset, count);
            FireOnReceive(buffer, offset, read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_Stream.Write(buffer, offset, count);
            m_Stream.Flush();
            FireOnSend(buffer, offset, count);
        }

        public override void Flush()
        {
        }
    }
}
