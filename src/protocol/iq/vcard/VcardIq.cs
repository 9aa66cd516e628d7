using agsXMPP.protocol.client;

namespace agsXMPP.protocol.iq.vcard
{
    /// <summary>
    /// An iq carrying a vCard: a get asks for one, a set stores it.
    /// </summary>
    public class VcardIq : IQ
    {
        private Vcard m_Vcard = new Vcard();

        public VcardIq(IqType type) : base(type)
        {
            this.GenerateId();
            this.AddChild(m_Vcard);
        }

        public override Vcard Vcard
        {
            get { return m_Vcard; }
            set
            {
                ReplaceChild(value);
                m_Vcard = value;
            }
        }
    }
}
