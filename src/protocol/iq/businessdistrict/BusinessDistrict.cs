/*
 * Models a query element in the jabber:iq:businessdistrict namespace that carries group details as
 * attributes and holds two kinds of child items. Callers build it by adding item elements as
 * children, then read them back as typed arrays. The group fields are plain strings stored on the
 * element itself.
 */
using agsXMPP.protocol.iq.roster;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.businessdistrict
{
    public class BusinessDistrict : Element
    {
        public BusinessDistrict()
        {
            this.TagName = "query";
            this.Namespace = "jabber:iq:businessdistrict";
        }
        
        /// <summary>
        /// Copies the children that SelectElements matches by type into an array sized from the
        /// list count, so the result has no empty slots. With no such children it returns an empty
        /// array.
        /// </summary>
        public BusinessDistrictItem[] GetBusinessDistrict()
        {
            ElementList nl = SelectElements(typeof(BusinessDistrictItem));
            int i = 0;
            BusinessDistrictItem[] items = new BusinessDistrictItem[nl.Count];
            foreach (BusinessDistrictItem item in nl)
            {
                items[i] = item;
                i++;
            }
            return items;
        }
        public void AddBusinessDistrictItem(BusinessDistrictItem r)
        {
            this.ChildNodes.Add(r);
        }
        /// <summary>
        /// Does the same array copy as GetBusinessDistrict, but selects the RosterItem type
        /// imported from the roster namespace.
        /// </summary>
        public RosterItem[] GetRoster()
        {
            ElementList nl = SelectElements(typeof(RosterItem));
            int i = 0;
            RosterItem[] items = new RosterItem[nl.Count];
            foreach (RosterItem item in nl)
            {
                items[i] = item;
                i++;
            }
            return items;
        }
        /// <summary>
        /// Roster items and business district items share one child list, so each of the two
        /// getters filters that list by type.
        /// </summary>
        public void AddRosterItem(RosterItem r)
        {
            this.ChildNodes.Add(r);
        }
        /// <summary>
        /// The group fields are attributes of the query element, read and written as raw strings
        /// with no parsing.
        /// </summary>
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
        public string Descript
        {
            get
            {
                return GetAttribute("descript");
            }
            set
            {
                SetAttribute("descript", value);
            }
        
        }
    }
}
