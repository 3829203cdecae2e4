/*
 * A column header that shows an image in place of text, inset by ImagePadding; GridBase uses it for
 * the "back office linked" icon column.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ERPAdaptor
{
    public class DataGridViewImageColumnHeaderCell : DataGridViewColumnHeaderCell
    {
        private Image image;
        private Padding imagePadding = Padding.Empty;

        public Image Image
        {
            get { return image; }
            set { image = value; }
        }

        public Padding ImagePadding
        {
            get { return imagePadding; }
            set { imagePadding = value; }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The background and border are the ordinary header's; no text is drawn.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, null, errorText,
                cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);

            if (image == null || (paintParts & DataGridViewPaintParts.ContentForeground) == 0)
                return;

            Rectangle area = new Rectangle(cellBounds.X + imagePadding.Left, cellBounds.Y + imagePadding.Top,
                cellBounds.Width - imagePadding.Horizontal, cellBounds.Height - imagePadding.Vertical);
            int size = System.Math.Min(System.Math.Min(area.Width, area.Height), System.Math.Max(image.Width, image.Height));
            if (size <= 0)
                return;
            graphics.DrawImage(image, area.X + (area.Width - size) / 2, area.Y + (area.Height - size) / 2, size, size);
        }
    }
}
