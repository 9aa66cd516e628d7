using System.Threading;
using agsXMPP.protocol.Base;
using agsXMPP.protocol.iq.rereplease;
using agsXMPP.protocol.iq.vcard;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.client
{
    /// <summary>
    /// An iq stanza: a request (get, set) or its answer (result, error), matched by id.
    /// </summary>
    public class IQ : Stanza
    {
        private static int m_LastId;

        public IQ() : base("iq")
        {
        }

        public IQ(IqType type) : this()
        {
            this.Type = type;
        }

        public IqType Type
        {
            get
            {
                return (IqType)GetAttributeEnum("type", typeof(IqType));
            }
            set
            {
                SetAttribute("type", value.ToString());
            }
        }

        /// <summary>
        /// The child named query.
        /// </summary>
        public Element Query
        {
            get { return SelectSingleElement("query"); }
        }

        /// <summary>
        /// Gives the iq an id no other iq of this process has.
        /// </summary>
        public void GenerateId()
        {
            this.Id = "ags" + Interlocked.Increment(ref m_LastId);
        }

        public virtual Vcard Vcard
        {
            get { return SelectSingleElement(typeof(Vcard)) as Vcard; }
            set { ReplaceChild(value); }
        }

        public virtual Rereplease Rereplease
        {
            get { return SelectSingleElement(typeof(Rereplease)) as Rereplease; }
            set { ReplaceChild(value); }
        }
    }
}
