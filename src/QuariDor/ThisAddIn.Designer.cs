namespace QuariDor {

    /// <summary>
    /// The host-facing half of the add-in: the host constructs it, initialises it and asks it for
    /// its ribbon before raising Startup.
    /// </summary>
    public partial class ThisAddIn : global::Microsoft.Office.Tools.AddInBase {

        internal global::Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;

        internal global::Microsoft.Office.Interop.Excel.Application Application;

        public ThisAddIn(global::Microsoft.Office.Tools.Excel.ApplicationFactory factory) : base(factory) {
            Globals.Factory = factory;
        }

        protected override void Initialize() {
            base.Initialize();
            this.Application = this.GetHostItem<global::Microsoft.Office.Interop.Excel.Application>("Application");
            this.CustomTaskPanes = this.GetHostItem<global::Microsoft.Office.Tools.CustomTaskPaneCollection>("CustomTaskPanes");
            Globals.ThisAddIn = this;
            this.InternalStartup();
        }

        protected override global::Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject() {
            return new global::QuariDor.Ribbon.JudgmentRibbon();
        }
    }

    /// <summary>
    /// The ribbons of the add-in, as the host loaded them.
    /// </summary>
    internal sealed partial class ThisRibbonCollection : global::Microsoft.Office.Tools.Ribbon.RibbonCollectionBase {

        internal ThisRibbonCollection(global::Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : base(factory) {
        }
    }
}
