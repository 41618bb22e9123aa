// Stand-in for SQL Server Management Studio's query grid, the assembly Microsoft.AnalysisServices.Controls,
// which is not served. It holds only what ASControls.GetQueryGrid(CellSet) reaches by reflection: a grid
// control that lays out a cell set, with axis 0 as columns and axis 1 as rows.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;

namespace Microsoft.AnalysisServices.Controls.QueryExecution
{
    public class MDXQueryGrid : DataGridView
    {
        public MDXQueryGrid()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
        }
    }

    public interface IMessageTextBlockWriter
    {
    }

    public class MDXQueryResultFormatter
    {
        private MDXQueryGrid m_grid;
#pragma warning disable 0649 // ASControls sets both fields by reflection before PrepareGrid.
        private MDXGridCellSetBinder m_gridBinder;
        private int[] m_arrayColumnWidths;
#pragma warning restore 0649

        public MDXQueryResultFormatter(IMessageTextBlockWriter writer, CellSet cellSet, MDXQueryGrid grid)
        {
            m_grid = grid;
        }

        private void PrepareGrid()
        {
            for (int column = 0; column < m_gridBinder.ColumnHeaders.Length; column++)
            {
                int index = m_grid.Columns.Add("Column" + column, m_gridBinder.ColumnHeaders[column]);
                m_grid.Columns[index].Width = m_arrayColumnWidths[column];
            }

            for (int row = 0; row < m_gridBinder.RowHeaders.Length; row++)
            {
                int index = m_grid.Rows.Add(m_gridBinder.Cells[row]);
                m_grid.Rows[index].HeaderCell.Value = m_gridBinder.RowHeaders[row];
            }
        }
    }
}

namespace Microsoft.AnalysisServices.Controls
{
    public class MDXGridCellSetBinder
    {
        internal readonly string[] ColumnHeaders;
        internal readonly string[] RowHeaders;
        internal readonly object[][] Cells;

        public MDXGridCellSetBinder(CellSet cellSet)
        {
            // A cell set with fewer than two axes still has one row, and one with none one column.
            ColumnHeaders = Captions(cellSet, 0);
            RowHeaders = Captions(cellSet, 1);
            Cells = new object[RowHeaders.Length][];
            for (int row = 0; row < RowHeaders.Length; row++)
            {
                Cells[row] = new object[ColumnHeaders.Length];
                for (int column = 0; column < ColumnHeaders.Length; column++)
                {
                    Cells[row][column] = cellSet.Cells[row * ColumnHeaders.Length + column].FormattedValue;
                }
            }
        }

        private static string[] Captions(CellSet cellSet, int axis)
        {
            if (axis >= cellSet.Axes.Count)
            {
                return new string[] { "" };
            }

            return cellSet.Axes[axis].Positions.Cast<Position>()
                .Select(position => string.Join(" ", position.Members.Cast<Member>().Select(member => member.Caption)))
                .ToArray();
        }

        public int[] CalculateColumnWidths(Graphics graphics, Font font, uint maxWidth, MethodInvoker callback)
        {
            Font measureFont = font ?? Control.DefaultFont;
            int[] widths = new int[ColumnHeaders.Length];
            for (int column = 0; column < widths.Length; column++)
            {
                float width = graphics.MeasureString(ColumnHeaders[column], measureFont).Width;
                foreach (object[] cells in Cells)
                {
                    width = Math.Max(width, graphics.MeasureString(Convert.ToString(cells[column]), measureFont).Width);
                }

                // The margin leaves room for the cell's padding and border.
                widths[column] = (int)Math.Min(Math.Ceiling(width) + 10, maxWidth);
            }

            return widths;
        }
    }
}
