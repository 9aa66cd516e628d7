/*
 * Builds an IQ stanza with a Rereplease child element and gives it a generated id when it is
 * constructed.
 */
using agsXMPP;
using agsXMPP.Xml;
using agsXMPP.Xml.Dom;
using agsXMPP.protocol.client;
namespace agsXMPP.protocol.iq.rereplease
{
	/// <summary>
	/// 重登陆IQ
	/// </summary>
	public class RerepleaseIq : IQ
	{
		private Rereplease rereplease = new Rereplease();
        public RerepleaseIq()
		{
			this.GenerateId();
			this.AddChild(rereplease);
		}

		public override Rereplease Rereplease
		{
			get { return rereplease; }
            // ReplaceChild swaps the element in the tree, so the serialized child stays in step
            // with the field.
            set { rereplease = value; ReplaceChild(value); }
		}
	}
}
