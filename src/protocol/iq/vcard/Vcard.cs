/*
 * vcard-temp vCard element. Its nickname is the text of the NICKNAME child, and its photo is the
 * single Photo child; setting the photo replaces that child instead of adding a second one.
 */
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.vcard
{
    /// <summary>
    /// A vCard (vcard-temp) with its nickname and photo.
    /// </summary>
    public class Vcard : Element
    {
        public Vcard()
        {
            this.TagName = "vCard";
            this.Namespace = Uri.VCARD;
        }

        public string Nickname
        {
            get
            {
                return GetTag("NICKNAME");
            }
            set
            {
                SetTag("NICKNAME", value);
            }
        }

        public Photo Photo
        {
            get { return SelectSingleElement(typeof(Photo)) as Photo; }
            set { ReplaceChild(value); }
        }
    }
}
