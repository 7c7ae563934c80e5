// Stand-in for the Office core types (Microsoft.Office.Core) that the add-in calls: the ribbon
// interfaces, the custom XML parts kept inside a workbook, and the task pane dock enums.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    public enum MsoCTPDockPosition { msoCTPDockPositionRight = 2 }
    public enum MsoCTPDockPositionRestrict { msoCTPDockPositionRestrictNoChange = 1 }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public class CustomXMLParts
    {
        private readonly List<CustomXMLPart> _store;
        private readonly List<CustomXMLPart> _items;

        public CustomXMLParts()
        {
            _store = _items = new List<CustomXMLPart>();
        }

        private CustomXMLParts(List<CustomXMLPart> store, List<CustomXMLPart> items)
        {
            _store = store;
            _items = items;
        }

        public int Count => _items.Count;

        /// <summary>
        /// 1-based.
        /// </summary>
        public CustomXMLPart this[object Index] => _items[System.Convert.ToInt32(Index) - 1];

        public CustomXMLPart Add(string XML)
        {
            var part = new CustomXMLPart(_store, XML);
            _store.Add(part);
            return part;
        }

        /// <summary>
        /// The parts whose root element is in the given namespace.
        /// </summary>
        public CustomXMLParts SelectByNamespace(string NamespaceURI) =>
            new CustomXMLParts(_store, _store.Where(p => XDocument.Parse(p.XML).Root.Name.NamespaceName == NamespaceURI).ToList());
    }

    public class CustomXMLPart
    {
        private readonly List<CustomXMLPart> _store;

        internal CustomXMLPart(List<CustomXMLPart> store, string xml)
        {
            _store = store;
            XML = xml;
        }

        public string XML { get; }

        public void Delete() => _store.Remove(this);
    }
}
