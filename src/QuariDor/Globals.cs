/*
 * Holds the add-in's process-wide objects as static members. The VSTO runtime sets them. ThisAddIn
 * and Factory can each be assigned once, and a second assignment throws NotSupportedException.
 * Ribbons is built lazily from Factory on its first read.
 */
namespace QuariDor {
    
    
    /// <summary>
    ///   Provides access to the globally scoped objects defined by your project, such as ThisAddIn and ThisWorkbook.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "18.0.0.0")]
    internal sealed partial class Globals {
        
        /// <summary>
        /// The constructor is private and every member is static, so no instance is ever created.
        /// </summary>
        private Globals() {
        }
        
        private static ThisAddIn _ThisAddIn;
        
        private static global::Microsoft.Office.Tools.Excel.ApplicationFactory _factory;
        
        private static global::QuariDor.ThisRibbonCollection _ThisRibbonCollection;
        
        internal static ThisAddIn ThisAddIn {
            get {
                return _ThisAddIn;
            }
            set {
                // This is a write-once guard: the first non-null value sticks for the life of the
                // process.
                if ((_ThisAddIn == null)) {
                    _ThisAddIn = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        internal static global::Microsoft.Office.Tools.Excel.ApplicationFactory Factory {
            get {
                return _factory;
            }
            set {
                if ((_factory == null)) {
                    _factory = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        internal static global::QuariDor.ThisRibbonCollection Ribbons {
            get {
                // The collection is built on first access from _factory, so Factory must be set
                // before Ribbons is read. There is no lock around this check.
                if ((_ThisRibbonCollection == null)) {
                    _ThisRibbonCollection = new global::QuariDor.ThisRibbonCollection(_factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }
    }
}
