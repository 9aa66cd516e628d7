using System.Collections.Generic;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace agsXMPP.LansaRen
{
    public static class XmlHelper
    {
        /// <summary>
        /// For each element name of the schema, turns every such element of the XML into an
        /// object of the listed keys: "_text" is the element's text, any other key an attribute,
        /// the listed value the default when it is absent. Gives JSON such as
        /// {"invite":[{"_text":"..."}]}, or null when none of the names occurs.
        /// </summary>
        public static string ReadXml(Dictionary<string, Dictionary<string, string>> schema, string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            JObject result = new JObject();
            foreach (KeyValuePair<string, Dictionary<string, string>> element in schema)
            {
                JArray found = new JArray();
                foreach (XmlElement e in doc.SelectNodes("//*[local-name()='" + element.Key + "']"))
                {
                    JObject item = new JObject();
                    foreach (KeyValuePair<string, string> key in element.Value)
                    {
                        string value = key.Key == "_text" ? e.InnerText : (e.HasAttribute(key.Key) ? e.GetAttribute(key.Key) : null);
                        item[key.Key] = value ?? key.Value;
                    }
                    found.Add(item);
                }
                if (found.Count > 0)
                    result[element.Key] = found;
            }
            return result.Count == 0 ? null : result.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
