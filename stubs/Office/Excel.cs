// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel). Excel can't run here and no
// package serves these types, so workbooks, sheets, cells, names, windows and events live in memory,
// with only the members that the add-in, its example and its tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFindLookIn { xlFormulas = -4123 }
    public enum XlLookAt { xlPart = 2 }
    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }
    public enum XlPattern { xlPatternNone = -4142, xlPatternSolid = 1 }

    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);

    public class Application
    {
        private int _nextHwnd = 0x10000;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public event AppEvents_WindowActivateEventHandler WindowActivate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;

        public Workbooks Workbooks { get; }
        public Window ActiveWindow { get; internal set; }
        public Workbook ActiveWorkbook => ActiveWindow?.Workbook;
        public object ActiveSheet => ActiveWindow?.ActiveSheet;
        public object Selection => ActiveWindow?.Selection;
        public bool ScreenUpdating { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;

        /// <summary>
        /// A string shows a message; false hands the bar back to Excel.
        /// </summary>
        public object StatusBar { get; set; } = false;

        /// <summary>
        /// No keyboard here: the keys go nowhere.
        /// </summary>
        public void SendKeys(object Keys, object Wait = null)
        {
        }

        internal int NextHwnd() => _nextHwnd++;

        internal void RaiseWindowActivate(Workbook workbook, Window window) => WindowActivate?.Invoke(workbook, window);

        internal bool RaiseWorkbookBeforeClose(Workbook workbook)
        {
            bool cancel = false;
            WorkbookBeforeClose?.Invoke(workbook, ref cancel);
            return cancel;
        }
    }

    public class Workbooks
    {
        private readonly Application _application;
        internal readonly List<Workbook> Items = new List<Workbook>();

        internal Workbooks(Application application) => _application = application;

        /// <summary>
        /// A new workbook holds one sheet and one window, which is activated.
        /// </summary>
        public Workbook Add()
        {
            var workbook = new Workbook(_application, "Book" + (Items.Count + 1));
            Items.Add(workbook);
            workbook.Worksheets.Add();
            workbook.NewWindow();
            return workbook;
        }
    }

    public class Workbook
    {
        internal readonly Application Application;
        internal readonly List<Window> WindowList = new List<Window>();

        internal Workbook(Application application, string name)
        {
            Application = application;
            Name = name;
            Worksheets = new Sheets(this);
        }

        public string Name { get; }
        public Sheets Worksheets { get; }
        public Names Names { get; } = new Names();
        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();
        public IReadOnlyList<Window> Windows => WindowList;

        public Window NewWindow()
        {
            var window = new Window(this, Application.NextHwnd());
            window.ActiveSheet = Application.ActiveWindow?.Workbook == this ? Application.ActiveSheet : Worksheets[1];
            window.Selection = ((Worksheet)window.ActiveSheet).Cells[1, 1];
            WindowList.Add(window);
            window.Activate();
            return window;
        }

        /// <summary>
        /// Raises WorkbookBeforeClose; unless a handler cancels, the workbook and its windows go.
        /// </summary>
        public void Close(object SaveChanges = null)
        {
            if (Application.RaiseWorkbookBeforeClose(this))
                return;

            Application.Workbooks.Items.Remove(this);
            if (Application.ActiveWindow?.Workbook == this)
                Application.ActiveWindow = null;
            WindowList.Clear();
            Application.Workbooks.Items.LastOrDefault()?.WindowList.LastOrDefault()?.Activate();
        }
    }

    public class Sheets
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _items = new List<Worksheet>();

        internal Sheets(Workbook workbook) => _workbook = workbook;

        /// <summary>
        /// By sheet name or by 1-based position.
        /// </summary>
        public object this[object index] => index is string name
            ? _items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException("No sheet named " + name + ".")
            : _items[Convert.ToInt32(index) - 1];

        public Worksheet Add()
        {
            var sheet = new Worksheet(_workbook, "Sheet" + (_items.Count + 1));
            _items.Add(sheet);
            return sheet;
        }
    }

    public class Worksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;
        internal readonly Workbook Workbook;
        internal readonly Dictionary<(int Row, int Column), Cell> CellStore = new Dictionary<(int, int), Cell>();
        internal readonly HashSet<int> HiddenRows = new HashSet<int>();

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
        }

        public string Name { get; }
        public bool ProtectContents { get; }
        public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns, RangeItems.Cells);
        public Range Rows => new Range(this, 1, 1, MaxRows, MaxColumns, RangeItems.Rows);
        public Range Columns => new Range(this, 1, 1, MaxRows, MaxColumns, RangeItems.Columns);

        /// <summary>
        /// Range[cell1, cell2] gives the block that the two cells span.
        /// </summary>
        public Range Range => Cells;

        /// <summary>
        /// The block from the first to the last non-empty cell; A1 on an empty sheet.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                var used = CellStore.Where(c => !c.Value.IsEmpty).Select(c => c.Key).ToList();
                if (used.Count == 0)
                    return Cells[1, 1];
                return new Range(this, used.Min(k => k.Row), used.Min(k => k.Column), used.Max(k => k.Row), used.Max(k => k.Column), RangeItems.Cells);
            }
        }

        /// <summary>
        /// Makes this the active sheet of its workbook's window, activating that window first.
        /// </summary>
        public void Activate()
        {
            Window window = Workbook.Application.ActiveWindow;
            if (window?.Workbook != Workbook)
            {
                window = Workbook.WindowList[0];
                window.Activate();
            }

            window.ActiveSheet = this;
            window.Selection = Cells[1, 1];
        }

        internal Cell CellAt(int row, int column)
        {
            if (!CellStore.TryGetValue((row, column), out Cell cell))
                CellStore[(row, column)] = cell = new Cell();
            return cell;
        }
    }

    internal sealed class Cell
    {
        public object Value;
        public int? Fill;
        public bool IsEmpty => Value == null || Value as string == "";
    }

    internal enum RangeItems { Cells, Rows, Columns }

    public class Range
    {
        private readonly int _lastRow;
        private readonly int _lastColumn;
        private readonly RangeItems _items;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn, RangeItems items)
        {
            Worksheet = sheet;
            Row = row;
            Column = column;
            _lastRow = lastRow;
            _lastColumn = lastColumn;
            _items = items;
        }

        public Worksheet Worksheet { get; }
        public int Row { get; }
        public int Column { get; }
        public Range Rows => new Range(Worksheet, Row, Column, _lastRow, _lastColumn, RangeItems.Rows);
        public Range Columns => new Range(Worksheet, Row, Column, _lastRow, _lastColumn, RangeItems.Columns);
        public Range EntireRow => new Range(Worksheet, Row, 1, _lastRow, Worksheet.MaxColumns, RangeItems.Rows);
        public Interior Interior => new Interior(this);

        /// <summary>
        /// Rows, columns or cells, as this range was reached through Rows, Columns or Cells.
        /// </summary>
        public int Count => _items == RangeItems.Rows ? _lastRow - Row + 1
            : _items == RangeItems.Columns ? _lastColumn - Column + 1
            : (_lastRow - Row + 1) * (_lastColumn - Column + 1);

        /// <summary>
        /// Cells[row, column] relative to this range; two ranges give the block they span.
        /// </summary>
        public Range this[object rowIndex, object columnIndex]
        {
            get
            {
                if (rowIndex is Range first && columnIndex is Range second)
                {
                    return new Range(Worksheet, Math.Min(first.Row, second.Row), Math.Min(first.Column, second.Column),
                        Math.Max(first._lastRow, second._lastRow), Math.Max(first._lastColumn, second._lastColumn), RangeItems.Cells);
                }

                int row = Row + Convert.ToInt32(rowIndex) - 1;
                int column = Column + Convert.ToInt32(columnIndex) - 1;
                return new Range(Worksheet, row, column, row, column, RangeItems.Cells);
            }
        }

        /// <summary>
        /// Columns[i] gives a column; otherwise Rows[i] a row and Rows["5:9"] rows 5 to 9.
        /// </summary>
        public Range this[object index]
        {
            get
            {
                if (_items == RangeItems.Columns)
                {
                    int column = Column + Convert.ToInt32(index) - 1;
                    return new Range(Worksheet, Row, column, _lastRow, column, RangeItems.Cells);
                }

                string[] bounds = Convert.ToString(index).Split(':');
                int first = Row + int.Parse(bounds[0]) - 1;
                int last = Row + int.Parse(bounds[bounds.Length - 1]) - 1;
                return new Range(Worksheet, first, Column, last, _lastColumn, RangeItems.Rows);
            }
        }

        /// <summary>
        /// One cell's value, or a 1-based object[,] for more than one cell.
        /// </summary>
        public object Value2
        {
            get
            {
                if (Row == _lastRow && Column == _lastColumn)
                    return ValueAt(Row, Column);

                var values = (object[,])Array.CreateInstance(typeof(object), new[] { _lastRow - Row + 1, _lastColumn - Column + 1 }, new[] { 1, 1 });
                for (int r = Row; r <= _lastRow; r++)
                    for (int c = Column; c <= _lastColumn; c++)
                        values[r - Row + 1, c - Column + 1] = ValueAt(r, c);
                return values;
            }
            set
            {
                var values = value as object[,];
                for (int r = Row; r <= _lastRow; r++)
                    for (int c = Column; c <= _lastColumn; c++)
                        Worksheet.CellAt(r, c).Value = values == null ? value
                            : values[values.GetLowerBound(0) + r - Row, values.GetLowerBound(1) + c - Column];
            }
        }

        /// <summary>
        /// True when every row of the range is hidden.
        /// </summary>
        public object Hidden
        {
            get
            {
                for (int r = Row; r <= _lastRow; r++)
                    if (!Worksheet.HiddenRows.Contains(r))
                        return false;
                return true;
            }
            set
            {
                if (!Convert.ToBoolean(value))
                {
                    Worksheet.HiddenRows.RemoveWhere(r => r >= Row && r <= _lastRow);
                    return;
                }

                for (int r = Row; r <= _lastRow; r++)
                    Worksheet.HiddenRows.Add(r);
            }
        }

        /// <summary>
        /// Makes this range the selection of its workbook's window.
        /// </summary>
        public void Select()
        {
            Worksheet.Activate();
            Worksheet.Workbook.Application.ActiveWindow.Selection = this;
        }

        /// <summary>
        /// Finds "*": with xlPrevious the last non-empty cell in row (or column) order, with xlNext
        /// the first; null when the range holds no value.
        /// </summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            if (!Equals(What, "*"))
                throw new NotSupportedException("The stand-in finds \"*\" only.");

            bool byColumns = Equals(SearchOrder, XlSearchOrder.xlByColumns);
            var found = Worksheet.CellStore
                .Where(c => !c.Value.IsEmpty && c.Key.Row >= Row && c.Key.Row <= _lastRow && c.Key.Column >= Column && c.Key.Column <= _lastColumn)
                .Select(c => c.Key)
                .OrderBy(k => byColumns ? k.Column : k.Row)
                .ThenBy(k => byColumns ? k.Row : k.Column)
                .ToList();

            if (found.Count == 0)
                return null;

            var cell = SearchDirection == XlSearchDirection.xlPrevious ? found[found.Count - 1] : found[0];
            return Worksheet.Cells[cell.Row, cell.Column];
        }

        internal IEnumerable<Cell> EachCell()
        {
            for (int r = Row; r <= _lastRow; r++)
                for (int c = Column; c <= _lastColumn; c++)
                    yield return Worksheet.CellAt(r, c);
        }

        private object ValueAt(int row, int column) =>
            Worksheet.CellStore.TryGetValue((row, column), out Cell cell) ? cell.Value : null;
    }

    /// <summary>
    /// A cell's fill: Color sets a solid fill, Pattern xlPatternNone clears it.
    /// </summary>
    public class Interior
    {
        private const int White = 0xFFFFFF;
        private readonly Range _range;

        internal Interior(Range range) => _range = range;

        public object Color
        {
            get => _range.EachCell().First().Fill ?? White;
            set
            {
                foreach (Cell cell in _range.EachCell())
                    cell.Fill = Convert.ToInt32(value);
            }
        }

        public object Pattern
        {
            get => _range.EachCell().First().Fill.HasValue ? XlPattern.xlPatternSolid : XlPattern.xlPatternNone;
            set
            {
                if (Equals(value, XlPattern.xlPatternNone))
                {
                    foreach (Cell cell in _range.EachCell())
                        cell.Fill = null;
                }
            }
        }
    }

    public class Names
    {
        internal readonly List<Name> Items = new List<Name>();

        public int Count => Items.Count;

        /// <summary>
        /// By 1-based position.
        /// </summary>
        public Name Item(object Index) => Items[Convert.ToInt32(Index) - 1];

        /// <summary>
        /// RefersTo is a Range, or a formula text such as "=#REF!" that refers to no range.
        /// </summary>
        public Name Add(object Name, object RefersTo, object Visible = null)
        {
            var name = new WorkbookName(this, (string)Name, RefersTo);
            Items.RemoveAll(n => string.Equals(n.Name, name.Name, StringComparison.OrdinalIgnoreCase));
            Items.Add(name);
            return name;
        }
    }

    /// <summary>
    /// An interface, as in Excel's interop, since a class can't hold a member named as itself.
    /// </summary>
    public interface Name
    {
        string Name { get; }
        Range RefersToRange { get; }
        void Delete();
    }

    internal sealed class WorkbookName : Name
    {
        private readonly Names _names;
        private readonly object _refersTo;

        internal WorkbookName(Names names, string name, object refersTo)
        {
            _names = names;
            Name = name;
            _refersTo = refersTo;
        }

        public string Name { get; }

        /// <summary>
        /// Throws, as Excel does, when the name refers to no range.
        /// </summary>
        public Range RefersToRange => _refersTo as Range ?? throw new COMException("The name " + Name + " does not refer to a range.");

        public void Delete() => _names.Items.Remove(this);
    }

    public class Window
    {
        internal Window(Workbook workbook, int hwnd)
        {
            Workbook = workbook;
            Hwnd = hwnd;
        }

        internal Workbook Workbook { get; }
        public int Hwnd { get; }
        public object ActiveSheet { get; internal set; }
        public object Selection { get; internal set; }

        /// <summary>
        /// Makes this the active window and raises the application's WindowActivate.
        /// </summary>
        public void Activate()
        {
            Workbook.Application.ActiveWindow = this;
            Workbook.Application.RaiseWindowActivate(Workbook, this);
        }
    }
}
