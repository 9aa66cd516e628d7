/*
 * Represents one bditem entry in the jabber:iq:businessdistrict namespace. It is built on the Base
 * roster item, which supplies its Jid and Name accessors. The constructors chain from the
 * parameterless one, which sets the tag and namespace, to ones that add the jid and then the name.
 * Subscription and Ask map attributes to enums; every other accessor reads or writes a raw string
 * attribute.
 */
using agsXMPP.protocol.Base;
using agsXMPP.protocol.iq.roster;
using agsXMPP.Xml.Dom;
namespace agsXMPP.protocol.iq.businessdistrict
{
	/// <summary>
	/// The qualified base name matters here. Both the Base and roster namespaces are imported and
	/// each has a RosterItem, so a bare name would be ambiguous and would not compile.
	/// </summary>
	public class BusinessDistrictItem : agsXMPP.protocol.Base.RosterItem
	{
		/// <summary>
		/// Every other constructor chains here, so each item has the bditem tag and its namespace
		/// before any attribute is set.
		/// </summary>
		public BusinessDistrictItem()
		{
			this.Namespace = "jabber:iq:businessdistrict";
			this.TagName = "bditem";
		}

        public BusinessDistrictItem(Jid jid):this()
        {
            this.Jid = jid;
        }

        
        /// <summary>
        /// new BusinessDistrictItem(jid, name) runs the parameterless body first, then sets the
        /// jid, then sets the name, in that order.
        /// </summary>
        public BusinessDistrictItem(Jid jid, string name):this(jid)
        {
            this.Name = name;
        }
        /// <summary>
        /// The getter parses the subscription attribute into SubscriptionType through
        /// GetAttributeEnum. The setter writes the enum member name from ToString, so the stored
        /// text is exactly the member's spelling.
        /// </summary>
        public SubscriptionType Subscription
        {
            get
            {
                return (SubscriptionType)this.GetAttributeEnum("subscription", typeof(SubscriptionType));
            }
            set
            {
                SetAttribute("subscription", value.ToString());
            }
        }
        public AskType Ask
        {
            get
            {
                return (AskType)this.GetAttributeEnum("ask", typeof(AskType));
            }
            set
            {

                // NONE is represented by the absence of the attribute, not by an ask value
                // carrying its name, so setting NONE removes any earlier ask attribute.
                if (value == AskType.NONE)
                    RemoveAttribute("ask");
                else
                    SetAttribute("ask", value.ToString());                
            }
        }
        public string GroupId
        {
            get
            {
                return GetAttribute("groupid");
            }
            set
            {
                SetAttribute("groupid", value);
            }
        }
        public string GroupName
        {
            get
            {
                return GetAttribute("groupname");
            }
            set
            {
                SetAttribute("groupname", value);
            }
        }
        public string GroupNum
        {
            get
            {
                return GetAttribute("groupnum");
            }
            set
            {
                SetAttribute("groupnum", value);
            }
        }
        public string GroupType
        {
            get
            {
                return GetAttribute("grouptype");
            }
            set
            {
                SetAttribute("grouptype", value);
            }
        }
        /// <summary>
        /// Values such as addtime, orderid, online and isshield are kept as untyped strings.
        /// Callers do any conversion to numbers, times or flags themselves.
        /// </summary>
        public string AddTime
        {
            get
            {
                return GetAttribute("addtime");
            }
            set
            {
                SetAttribute("addtime", value);
            }
        }
        public string OrderId
        {
            get
            {
                return GetAttribute("orderid");
            }
            set
            {
                SetAttribute("orderid", value);
            }
        }
        /// <summary>
        /// This attribute name is mixed case, isManage, unlike the lowercase names around it. XML
        /// attribute names are case sensitive, so an attribute spelled ismanage would not be read
        /// here.
        /// </summary>
        public string IsManage
        {
            get
            {
                return GetAttribute("isManage");
            }
            set
            {
                SetAttribute("isManage", value);
            }
        }
        public string Alias
        {
            get
            {
                return GetAttribute("alias");
            }
            set
            {
                SetAttribute("alias", value);
            }
        }
        public string Header
        {
            get
            {
                return GetAttribute("header");
            }
            set
            {
                SetAttribute("header", value);
            }
        }
        public string HeaderNum
        {
            get
            {
                return GetAttribute("headernum");
            }
            set
            {
                SetAttribute("headernum", value);
            }
        }
        public string OnLine
        {
            get
            {
                return GetAttribute("online");
            }
            set
            {
                SetAttribute("online", value);
            }
        }
        public string FId
        {
            get
            {
                return GetAttribute("fid");
            }
            set
            {
                SetAttribute("fid", value);
            }
        }
        public string UserId
        {
            get
            {
                return GetAttribute("userid");
            }
            set
            {
                SetAttribute("userid", value);
            }
        }
        public string FType
        {
            get
            {
                return GetAttribute("ftype");
            }
            set
            {
                SetAttribute("ftype", value);
            }
        }
        public string IsShield
        {
            get
            {
                return GetAttribute("isshield");
            }
            set
            {
                SetAttribute("isshield", value);
            }
        }
        public string IsValidate
        {
            get
            {
                return GetAttribute("isvalidate");
            }
            set
            {
                SetAttribute("isvalidate", value);
            }
        }
        public string UserType
        {
            get
            {
                return GetAttribute("usertype");
            }
            set
            {
                SetAttribute("usertype", value);
            }
        }
        
	}
}
