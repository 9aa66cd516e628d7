using System.Collections.ObjectModel;

namespace agsXMPP.Xml.Dom
{
    /// <summary>
    /// The children of an element. A node added here leaves the element that held it before.
    /// </summary>
    public class NodeList : Collection<Node>
    {
        private Element m_Owner;

        public NodeList(Element owner)
        {
            m_Owner = owner;
        }

        protected override void InsertItem(int index, Node item)
        {
            if (item.Parent != null)
                item.Parent.ChildNodes.Remove(item);
            item.Parent = m_Owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }
    }
}
