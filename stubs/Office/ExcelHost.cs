// Stand-in for Excel as the add-in's host: loads an add-in in Excel's order, reads the ribbon XML
// that the add-in hands over and calls the callbacks that the XML names, as Excel does on a click.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Excel;

namespace OfficeStandIn
{
    public sealed class ExcelHost
    {
        private readonly CustomTaskPaneCollection _customTaskPanes = new CustomTaskPaneCollection();
        private AddInBase _addIn;

        public Application Application { get; } = new Application();
        public RibbonUI Ribbon { get; } = new RibbonUI();
        public XDocument RibbonXml { get; private set; }

        /// <summary>
        /// What the add-in's CreateRibbonExtensibilityObject gave.
        /// </summary>
        public object RibbonObject { get; private set; }

        /// <summary>
        /// Constructs the add-in with its factory, initialises it, takes its automation object and
        /// its ribbon object, raises Startup, then loads the ribbon XML and calls its onLoad callback.
        /// </summary>
        public void Load(Func<ApplicationFactory, AddInBase> createAddIn)
        {
            _addIn = createAddIn(new ApplicationFactory(this));
            _addIn.HostInitialize();
            AutomationObject = _addIn.HostRequestAutomation();
            RibbonObject = _addIn.HostCreateRibbon();
            _addIn.RaiseStartup();

            RibbonXml = XDocument.Parse(((IRibbonExtensibility)RibbonObject).GetCustomUI("Microsoft.Excel.Workbook"));
            Call((string)RibbonXml.Root.Attribute("onLoad"), Ribbon);
        }

        /// <summary>
        /// What a macro gets as the add-in's COM object, asked of the add-in once, at load.
        /// </summary>
        public object AutomationObject { get; private set; }

        /// <summary>
        /// The ids of the controls that carry an onAction callback.
        /// </summary>
        public IEnumerable<string> ControlIds => RibbonXml.Descendants().Where(e => e.Attribute("onAction") != null).Select(e => (string)e.Attribute("id"));

        public void Click(string id) => Call(Callback(id, "onAction"), new RibbonControl(id));

        public void Toggle(string id, bool pressed) => Call(Callback(id, "onAction"), new RibbonControl(id), pressed);

        public bool IsPressed(string id) => (bool)Call(Callback(id, "getPressed"), new RibbonControl(id));

        public object GetImage(string id) => Call(Callback(id, "getImage"), new RibbonControl(id));

        public void Unload() => _addIn.RaiseShutdown();

        internal object GetHostItem(string name) => name == "Application" ? Application : name == "CustomTaskPanes" ? _customTaskPanes
            : throw new ArgumentException("The host has no item " + name + ".", nameof(name));

        private string Callback(string id, string attribute)
        {
            XElement control = RibbonXml.Descendants().Single(e => (string)e.Attribute("id") == id);
            return (string)control.Attribute(attribute) ?? throw new InvalidOperationException("Control " + id + " has no " + attribute + ".");
        }

        /// <summary>
        /// Calls the ribbon object's public method of that name; a name it lacks fails here.
        /// </summary>
        private object Call(string methodName, params object[] arguments)
        {
            MethodInfo method = RibbonObject.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance)
                ?? throw new MissingMethodException(RibbonObject.GetType().Name, methodName);
            try
            {
                return method.Invoke(RibbonObject, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private sealed class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id) => Id = id;

            public string Id { get; }
        }
    }

    /// <summary>
    /// Records what the add-in invalidates: a control id, or "*" for the whole ribbon.
    /// </summary>
    public sealed class RibbonUI : IRibbonUI
    {
        public List<string> Invalidated { get; } = new List<string>();

        public void Invalidate() => Invalidated.Add("*");

        public void InvalidateControl(string ControlID) => Invalidated.Add(ControlID);
    }
}
