/*
 * A presence stanza whose accessors turn absent or unusable XML into defaults: no type attribute
 * reads as available, a missing or unknown show reads as NONE, and a missing or non-numeric
 * priority reads as 0. In the other direction, setting NONE removes the show child.
 */
using System;
using agsXMPP.protocol.Base;

namespace agsXMPP.protocol.client
{
    /// <summary>
    /// A presence stanza: availability with show, status and priority, or a subscription request
    /// or answer.
    /// </summary>
    public class Presence : Stanza
    {
        public Presence() : base("presence")
        {
        }

        public PresenceType Type
        {
            get
            {
                if (GetAttribute("type") == null)
                    return PresenceType.available;
                return (PresenceType)GetAttributeEnum("type", typeof(PresenceType));
            }
            set
            {
                // For available, null is passed instead of the text "available".
                SetAttribute("type", value == PresenceType.available ? null : value.ToString());
            }
        }

        public ShowType Show
        {
            get
            {
                string show = GetTag("show");
                // IsDefined guards Parse, which would throw on text such as "busy"; such text
                // reads as NONE.
                if (show == null || !Enum.IsDefined(typeof(ShowType), show))
                    return ShowType.NONE;
                return (ShowType)Enum.Parse(typeof(ShowType), show);
            }
            set
            {
                if (value == ShowType.NONE)
                    RemoveTag("show");
                else
                    SetTag("show", value.ToString());
            }
        }

        public string Status
        {
            get
            {
                return GetTag("status");
            }
            set
            {
                SetTag("status", value);
            }
        }

        public int Priority
        {
            get
            {
                int priority;
                // For example, "5" gives 5, while a missing tag, "" or "high" gives 0.
                return int.TryParse(GetTag("priority"), out priority) ? priority : 0;
            }
            set
            {
                SetTag("priority", value.ToString());
            }
        }
    }
}
