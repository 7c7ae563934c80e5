using System.Collections.Generic;
using QuariDor.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace QuariDor.Master.Context.Frozen
{
    /// <summary>
    /// A window's workbook, sheet and selection as they were at capture, so one action works on
    /// the same place throughout.
    /// </summary>
    public interface IFrozenContext
    {
        Excel.Application App { get; }

        /// <summary>
        /// The selection's first row; null when the selection is not a range.
        /// </summary>
        int? SelectedSourceRow { get; }

        /// <summary>
        /// The selection's 1-based column indexes; empty when the selection is not a range.
        /// </summary>
        List<int> SelectedHeaderColumns { get; }

        /// <summary>
        /// The window's own toggle state, not a copy.
        /// </summary>
        HiddenBandsRibbonState HiddenRibbonState { get; }

        Excel.Workbook GetActiveWorkbook();
        Excel.Worksheet GetActiveWorksheet();
    }

    public sealed class FrozenContext : IFrozenContext
    {
        private readonly Excel.Workbook _activeWorkbook;
        private readonly Excel.Worksheet _activeWorksheet;

        public FrozenContext(Excel.Application app, HiddenBandsRibbonState hiddenRibbonState)
        {
            App = app;
            HiddenRibbonState = hiddenRibbonState;
            _activeWorkbook = app.ActiveWorkbook;
            _activeWorksheet = app.ActiveSheet as Excel.Worksheet;

            if (app.Selection is Excel.Range selection)
            {
                SelectedSourceRow = selection.Row;

                for (int offset = 0; offset < selection.Columns.Count; offset++)
                {
                    SelectedHeaderColumns.Add(selection.Column + offset);
                }
            }
        }

        public Excel.Application App { get; }
        public int? SelectedSourceRow { get; }
        public List<int> SelectedHeaderColumns { get; } = new List<int>();
        public HiddenBandsRibbonState HiddenRibbonState { get; }

        public Excel.Workbook GetActiveWorkbook()
        {
            return _activeWorkbook;
        }

        public Excel.Worksheet GetActiveWorksheet()
        {
            return _activeWorksheet;
        }
    }
}
