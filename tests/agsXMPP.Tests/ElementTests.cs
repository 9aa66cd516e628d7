/*
 * Offline tests of the XML layer: writing and escaping, default enum values for absent attributes,
 * child replacement, JID parsing, and XmlHelper's extraction of named elements into JSON. They
 * also round-trip the business district, Rereplease and user detail queries through StreamParser.
 * No server is used; each test builds elements, writes them with ToString, and often parses the
 * text back.
 */
using System.Collections.Generic;
using agsXMPP.LansaRen;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.businessdistrict;
using agsXMPP.protocol.iq.rereplease;
using agsXMPP.protocol.iq.roster;
using agsXMPP.protocol.iq.UserInfo;
using agsXMPP.protocol.iq.vcard;
using agsXMPP.Xml;
using agsXMPP.Xml.Dom;
using Xunit;

namespace agsXMPP.Tests
{
    public class ElementTests
    {
        [Fact]
        public void ElementWritesEscapedXmlWithNamespacesWhereTheyChange()
        {
            Message m = new Message();
            m.To = "bob@localhost";
            m.Body = "a<b&\"c";
            m.AddChild(new Element("x", "urn:test"));
            m.SetAttribute("note", "\"<");
            // Attribute text escapes both the quote and less-than, while element text escapes
            // less-than and the ampersand but leaves the double quote. xmlns appears on the root,
            // and again only on a child whose namespace differs.
            Assert.Equal("<message xmlns=\"jabber:client\" to=\"bob@localhost\" note=\"&quot;&lt;\"><body>a&lt;b&amp;\"c</body><x xmlns=\"urn:test\"/></message>", m.ToString());
            // Parsing the written text back must restore the original, unescaped body.
            Assert.Equal("a<b&\"c", ((Message)StreamParser.Parse(m.ToString())).Body);
        }

        [Fact]
        public void AbsentAttributesReadAsTheirDefaults()
        {
            Message m = new Message();
            Presence p = new Presence();
            Assert.Equal(MessageType.normal, m.Type);
            Assert.Equal(PresenceType.available, p.Type);
            Assert.Equal(ShowType.NONE, p.Show);
            // An absent or unrecognized attribute value reads as -1 from GetAttributeEnum, the
            // same value as AskType.NONE.
            Assert.Equal(-1, (int)(IqType)new IQ().GetAttributeEnum("type", typeof(IqType)));
            m.SetAttribute("type", "bogus");
            Assert.Equal(-1, (int)m.GetAttributeEnum("type", typeof(MessageType)));
            // Setting Show back to NONE removes the show child instead of writing it.
            p.Show = ShowType.away;
            p.Show = ShowType.NONE;
            Assert.False(p.HasTag("show"));
        }

        [Fact]
        public void ReplaceChildSwapsTheChildOfTheSameType()
        {
            IQ iq = new IQ();
            Vcard first = new Vcard();
            // Assigning a second Vcard leaves exactly one Vcard child, and it is the new one.
            iq.Vcard = first;
            iq.Vcard = new Vcard();
            Assert.Single(iq.SelectElements(typeof(Vcard)));
            Assert.NotSame(first, iq.Vcard);
        }

        [Fact]
        public void BusinessDistrictReadsBackTyped()
        {
            BusinessDistrict bd = new BusinessDistrict();
            bd.GroupId = "g1";
            BusinessDistrictItem item = new BusinessDistrictItem(new Jid("a@localhost"), "A");
            item.Subscription = SubscriptionType.both;
            item.Ask = AskType.subscribe;
            // Setting Ask to NONE after subscribe is expected to drop the attribute, so it reads
            // back as NONE.
            item.Ask = AskType.NONE;
            item.IsManage = "1";
            bd.AddBusinessDistrictItem(item);
            // A plain roster item can sit beside business district items, and each getter returns
            // only its own kind.
            bd.AddRosterItem(new RosterItem(new Jid("b@localhost")));
            IQ iq = new IQ(IqType.result);
            iq.AddChild(bd);

            // The parser is expected to map the query back to the BusinessDistrict type, which is
            // why the cast holds.
            BusinessDistrict back = (BusinessDistrict)((IQ)StreamParser.Parse(iq.ToString())).Query;
            Assert.Equal("g1", back.GroupId);
            BusinessDistrictItem backItem = Assert.Single(back.GetBusinessDistrict());
            Assert.Equal(new Jid("a@localhost"), backItem.Jid);
            Assert.Equal("A", backItem.Name);
            Assert.Equal(SubscriptionType.both, backItem.Subscription);
            Assert.Equal(AskType.NONE, backItem.Ask);
            Assert.Equal("1", backItem.IsManage);
            Assert.Equal("b@localhost", Assert.Single(back.GetRoster()).Jid.ToString());
        }

        [Fact]
        public void RerepleaseAndUserDetailReadBackTyped()
        {
            RerepleaseIq iq = new RerepleaseIq();
            iq.Rereplease.Total = "5";
            iq.Rereplease.NoRotal = "2";
            IQ back = (IQ)StreamParser.Parse(iq.ToString());
            // The id generated when the RerepleaseIq was built survives the round trip.
            Assert.Equal(iq.Id, back.Id);
            Assert.Equal("5", back.Rereplease.Total);
            Assert.Equal("2", back.Rereplease.NoRotal);
            // After a new Rereplease is assigned, setting Sale must show up in the serialized iq,
            // so the property returns the replacement.
            iq.Rereplease = new Rereplease();
            iq.Rereplease.Sale = "7";
            Assert.Equal("7", ((IQ)StreamParser.Parse(iq.ToString())).Rereplease.Sale);

            IQ detail = new IQ(IqType.get);
            detail.AddChild(new UserDetail());
            // A user detail query inside a get iq is expected to parse back as UserDetail.
            Assert.IsType<UserDetail>(((IQ)StreamParser.Parse(detail.ToString())).Query);
        }

        [Fact]
        public void JidKeepsEverythingAfterTheFirstSlashAsResource()
        {
            Jid jid = "room@conference.localhost/alice@localhost/x";
            Assert.Equal("room", jid.User);
            Assert.Equal("conference.localhost", jid.Server);
            // Only the first slash splits off the resource, so a resource containing its own @ and
            // / stays whole.
            Assert.Equal("alice@localhost/x", jid.Resource);
            Assert.Equal("room@conference.localhost", jid.Bare);
            Assert.Equal(new Jid("room", "conference.localhost", "alice@localhost/x"), jid);
            // A JID made of only a domain has that domain as its bare form.
            Assert.Equal("localhost", new Jid("localhost").Bare);
        }

        [Fact]
        public void XmlHelperListsTheNamedElements()
        {
            Dictionary<string, Dictionary<string, string>> schema = new Dictionary<string, Dictionary<string, string>>();
            // The schema names the element to collect, with a default for each field. _text is
            // expected to gather the invite's text, CHECK_1 from its reason child, and the missing
            // from attribute takes the default nobody.
            schema.Add("invite", new Dictionary<string, string> { { "_text", null }, { "from", "nobody" } });
            string xml = "<message xmlns='jabber:client'><x xmlns='http://jabber.org/protocol/muc#user'><invite><reason>CHECK_1</reason></invite></x></message>";
            // A document with no invite element gives null instead of an empty result.
            Assert.Equal("{\"invite\":[{\"_text\":\"CHECK_1\",\"from\":\"nobody\"}]}", XmlHelper.ReadXml(schema, xml));
            Assert.Null(XmlHelper.ReadXml(schema, "<message/>"));
        }
    }
}
