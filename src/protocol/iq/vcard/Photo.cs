using System;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.vcard
{
    /// <summary>
    /// The PHOTO of a vCard: the picture as base64 in BINVAL, its media type in TYPE.
    /// </summary>
    public class Photo : Element
    {
        public Photo()
        {
            this.TagName = "PHOTO";
            this.Namespace = Uri.VCARD;
        }

        /// <summary>
        /// The picture's bytes, null when the photo holds none.
        /// </summary>
        public byte[] Image
        {
            get
            {
                string binval = GetTag("BINVAL");
                return binval == null ? null : Convert.FromBase64String(binval);
            }
        }

        /// <summary>
        /// Stores the picture; a null type leaves TYPE out.
        /// </summary>
        public void SetImage(byte[] data, string type)
        {
            if (type != null)
                SetTag("TYPE", type);
            SetTag("BINVAL", Convert.ToBase64String(data));
        }
    }
}
