using System.Collections.Generic;

namespace agsXMPP.Xml.Dom
{
    /// <summary>
    /// Elements picked out of a tree, in document order.
    /// </summary>
    public class ElementList : List<Element>
    {
    }
}
