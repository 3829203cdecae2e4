/*
 * Prints a grid as a table under a title: the visible columns, scaled together to the page width,
 * then every row as shown, page after page. The print dialog comes first (the default printer
 * chosen); OK prints there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ERPAdaptor
{
    /// <summary>
    /// The fields are static: Print_DataGridView fills them and PrintPage reads them, so only one
    /// print can be in progress at a time.
    /// </summary>
    public class PrintDGV
    {
        private static DataGridView grid;
        private static string title;
        private static List<DataGridViewColumn> columns;
        /// <summary>
        /// Carries the row position from one page to the next.
        /// </summary>
        private static int nextRow;

        public static void Print_DataGridView(DataGridView dgv, string printTitle)
        {
            // A null grid prints nothing and shows no dialog.
            if (dgv == null)
                return;
            grid = dgv;
            title = printTitle;
            columns = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                // Hidden columns and image columns are left out of both the width sum and the
                // printout.
                if (column.Visible && !(column is DataGridViewImageColumn))
                    columns.Add(column);
            }
            // Sorting by DisplayIndex prints the columns in their on-screen order rather than
            // their order in the Columns collection.
            columns.Sort(delegate(DataGridViewColumn a, DataGridViewColumn b) { return a.DisplayIndex.CompareTo(b.DisplayIndex); });

            using (PrintDocument document = new PrintDocument())
            using (PrintDialog dialog = new PrintDialog())
            {
                document.DocumentName = printTitle;
                document.DefaultPageSettings.Landscape = true;
                // Resetting here means every print run starts again at the first row.
                document.BeginPrint += delegate { nextRow = 0; };
                document.PrintPage += new PrintPageEventHandler(PrintPage);
                dialog.Document = document;
                // The dialog is owned by the grid's form. Any answer but OK prints nothing. Print
                // then raises PrintPage repeatedly for as long as HasMorePages is true.
                if (dialog.ShowDialog(dgv.FindForm()) == DialogResult.OK)
                    document.Print();
            }
        }

        private static void PrintPage(object sender, PrintPageEventArgs e)
        {
            // Drawn in points (the margins come in hundredths of an inch): Mono's print surface places text
            // in points whatever the page unit, so with any other unit the text misses its cells.
            e.Graphics.PageUnit = GraphicsUnit.Point;
            // There are 72 points to an inch, so each hundredth of an inch is 0.72 points. A
            // 100-unit margin offset becomes 72 points.
            RectangleF m = new RectangleF(e.MarginBounds.X * 0.72f, e.MarginBounds.Y * 0.72f, e.MarginBounds.Width * 0.72f, e.MarginBounds.Height * 0.72f);
            Font font = grid.Font;
            Font bold = new Font(font, FontStyle.Bold);
            // Each line, whether title, heading or row, is the font height plus 4 points.
            float lineHeight = font.GetHeight(e.Graphics) + 4;
            float y = m.Top;

            using (Font heading = new Font(font.FontFamily, font.Size + 4, FontStyle.Bold))
                e.Graphics.DrawString(title, heading, Brushes.Black, m.Left, y);
            // The title takes the space of two lines.
            y += 2 * lineHeight;

            int totalWidth = 0;
            foreach (DataGridViewColumn column in columns)
                totalWidth += column.Width;
            // With columns 100 and 200 wide (300 in total) and a 600-point margin width, the scale
            // is 2, so the columns print 200 and 400 points wide. A zero total keeps the scale at
            // 1.
            float scale = totalWidth > 0 ? (float)m.Width / totalWidth : 1;

            // Column headings on every page.
            float x = m.Left;
            foreach (DataGridViewColumn column in columns)
            {
                RectangleF cell = new RectangleF(x, y, column.Width * scale, lineHeight);
                e.Graphics.FillRectangle(Brushes.LightGray, cell);
                e.Graphics.DrawString(column.HeaderText, bold, Brushes.Black, cell);
                x += cell.Width;
            }
            y += lineHeight;
            e.Graphics.DrawLine(Pens.Black, m.Left, y, m.Right, y);

            // The loop stops when the next row would cross the bottom margin, and that row starts
            // the next page.
            while (nextRow < grid.Rows.Count && y + lineHeight <= m.Bottom)
            {
                // nextRow is advanced before the new-row check, so the grid's new row is passed
                // over without drawing.
                DataGridViewRow row = grid.Rows[nextRow++];
                if (row.IsNewRow)
                    continue;
                x = m.Left;
                foreach (DataGridViewColumn column in columns)
                {
                    // Cells are looked up by Index, their collection position, while x follows the
                    // display order.
                    object value = row.Cells[column.Index].FormattedValue;
                    RectangleF cell = new RectangleF(x, y, column.Width * scale, lineHeight);
                    e.Graphics.DrawString(Convert.ToString(value), font, Brushes.Black, cell);
                    x += cell.Width;
                }
                y += lineHeight;
            }
            // The page requests another page while unprinted rows remain.
            e.HasMorePages = nextRow < grid.Rows.Count;
            // Only the bold copy is disposed, because the regular font belongs to the grid.
            bold.Dispose();
        }
    }
}
