/*
 * Describes a reReplease element in the replease-temp namespace whose data lives entirely in
 * string attributes: totals for sale and buy, paging values for each side, and a sale id. Every
 * property is a thin pass-through to GetAttribute or SetAttribute. Nothing is validated, converted
 * or kept outside the element's own attributes.
 */
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.rereplease
{
    public class Rereplease : agsXMPP.Xml.Dom.Element
    {
        /// <summary>
        /// The tag name and namespace are set on construction, so every instance carries them
        /// before any attribute is assigned.
        /// </summary>
        public Rereplease()
        {
            this.TagName = "reReplease";
            this.Namespace = "replease-temp";
        }
        public string Total
        {
            get
            {
                return GetAttribute("total");
            }
            set
            {
                SetAttribute("total", value);
            }
        }
        public string Sale
        {
            get
            {
                return GetAttribute("sale");
            }
            set
            {
                SetAttribute("sale", value);
            }
        }
        public string Buy
        {
            get
            {
                return GetAttribute("buy");
            }
            set
            {
                SetAttribute("buy", value);
            }
        }
        public string NoRotal
        {
            get
            {
                return GetAttribute("norotal");
            }
            set
            {
                SetAttribute("norotal", value);
            }
        }
        /// <summary>
        /// Paging values are strings. A caller storing page 2 with size 10 sets SalePage to "2" and
        /// SalePageSize to "10", and must parse them back into numbers when reading.
        /// </summary>
        public string SalePage
        {
            get
            {
                return GetAttribute("salepage");
            }
            set
            {
                SetAttribute("salepage", value);
            }
        }
        public string BuyPage
        {
            get
            {
                return GetAttribute("buypage");
            }
            set
            {
                SetAttribute("buypage", value);
            }
        }
        public string SalePageSize
        {
            get
            {
                return GetAttribute("salepagesize");
            }
            set
            {
                SetAttribute("salepagesize", value);
            }
        }
        public string BuyPageSize
        {
            get
            {
                return GetAttribute("buypagesize");
            }
            set
            {
                SetAttribute("buypagesize", value);
            }
        }
        public string SaleId
        {
            get
            {
                return GetAttribute("saleid");
            }
            set
            {
                SetAttribute("saleid", value);
            }
        }
    }
}
