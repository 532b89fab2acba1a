/*
 * A read-only DataGrid column that draws an image in cells whose value converts to true and leaves
 * other cells blank. Edit is empty, so its cells never show an editor. Paint fills the background,
 * then draws the image at its natural size, centred horizontally at the top of the cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelneBex.PELTERIA.DomainModel;
using System.Diagnostics;

namespace MelneBex.ControlLib
{
    /// <summary>
    /// Summary description for DataGridIconColumn.
    /// </summary>
    public class DataGridIconColumn : DataGridTextBoxColumn
    {
        private Image iImage;
        public DataGridIconColumn(System.Drawing.Image image)
        {
            iImage = image;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            //Do NOTHING
        }

        protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, bool alignToRight)
        {
            try
            {
                bool b = false;

                object o = GetColumnValueAtRow(source, rowNum);

                // A null value paints as false, giving a blank cell.
                if (o != null)
                    b = Convert.ToBoolean(o);

                g.FillRectangle(backBrush, bounds);

                if (b)
                {
                    // For example, bounds X 10, width 40 and image width 16 give 10 + 20 - 8 = 22.
                    int iCenter = (bounds.X + (int)(bounds.Width / 2.0)) - (int)(iImage.Width / 2.0);

                    Rectangle rectBounds = new Rectangle(iCenter, bounds.Y,
                        iImage.Width, iImage.Height);
                    g.DrawImage(iImage, rectBounds);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failing cell may show just its background.
                Debug.WriteLine("Error drawing icon:" + ex.Message);
            }
        }
    }
}
