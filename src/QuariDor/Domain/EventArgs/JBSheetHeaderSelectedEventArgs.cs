/*
 * Event data carrying one column header, passed through an extension check on construction and
 * then exposed read-only.
 */
using QuariDor.Domain.Sheet;
using QuariDor.Utils.Extensions;

using System;

namespace QuariDor.Domain.EventArgs
{
    public sealed class JBSheetHeaderSelectedEventArgs : System.EventArgs
    {
        public JBSheetColumnHeader ColumnHeader { get; }

        public JBSheetHeaderSelectedEventArgs(JBSheetColumnHeader columnHeader)
        {
            columnHeader.IfNullThrowArgumentNullException();

            this.ColumnHeader = columnHeader;
        }
    }
}
