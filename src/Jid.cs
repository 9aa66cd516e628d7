/*
 * Holds an XMPP address as user, server and resource parts, parsed from text or given separately,
 * and rebuilds the text from those parts. Equality and hashing both go through ToString, so two
 * Jids match exactly when their rebuilt texts do. A string converts implicitly to a Jid.
 */
namespace agsXMPP
{
    /// <summary>
    /// An XMPP address, user@server/resource. Two Jids are equal when their full texts are.
    /// </summary>
    public class Jid
    {
        private string m_User;
        private string m_Server;
        private string m_Resource;

        /// <summary>
        /// For XmlSerializer.
        /// </summary>
        private Jid()
        {
        }

        /// <summary>
        /// Parses "user@server/resource"; the resource is all after the first '/'.
        /// </summary>
        public Jid(string jid)
        {
            // The resource is cut off first so that an '@' inside it does not split off a user;
            // e.g. "a@b/c@d" gives user "a", server "b" and resource "c@d".
            int slash = jid.IndexOf('/');
            if (slash >= 0)
            {
                m_Resource = jid.Substring(slash + 1);
                jid = jid.Substring(0, slash);
            }
            // Without an '@' the user stays null and the rest is the server; e.g. "localhost"
            // fills only the server.
            int at = jid.IndexOf('@');
            if (at >= 0)
            {
                m_User = jid.Substring(0, at);
                jid = jid.Substring(at + 1);
            }
            m_Server = jid;
        }

        public Jid(string user, string server, string resource)
        {
            m_User = user;
            m_Server = server;
            m_Resource = resource;
        }

        public string User
        {
            get { return m_User; }
            set { m_User = value; }
        }

        public string Server
        {
            get { return m_Server; }
            set { m_Server = value; }
        }

        public string Resource
        {
            get { return m_Resource; }
            set { m_Resource = value; }
        }

        /// <summary>
        /// user@server, without the resource.
        /// </summary>
        public string Bare
        {
            // A null or empty user gives the server alone, so no leading '@' appears.
            get { return string.IsNullOrEmpty(m_User) ? m_Server : m_User + "@" + m_Server; }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(m_Resource) ? Bare : Bare + "/" + m_Resource;
        }

        public override bool Equals(object obj)
        {
            // The full text, resource included, is compared, so a bare Jid never equals the same
            // address with a resource.
            return obj is Jid && obj.ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static implicit operator Jid(string jid)
        {
            // Null stays null instead of reaching the constructor, whose IndexOf call would throw
            // on it.
            return jid == null ? null : new Jid(jid);
        }
    }
}
