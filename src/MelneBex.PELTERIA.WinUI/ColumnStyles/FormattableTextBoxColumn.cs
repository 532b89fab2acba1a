/*
 * Paints a read-only grid text cell and lets SetCellFormat subscribers supply a back brush, fore
 * brush or font for each row and column. When the handler gives a fore brush or font, the cell is
 * filled and clipped text is drawn here. Otherwise the default painting path draws the cell,
 * unless the handler turned base drawing off. Afterwards, any brush or font the handler flagged
 * for disposal is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.ColumnStyles
{
	/// <summary>
	/// Text box column whose cell format can be changed through the SetCellFormat event.
	/// </summary>
	public class FormattableTextBoxColumn : DataGridTextBoxColumn
	{
		/// <summary>
		/// A delegate type for hooking up cell format changes
		/// </summary>
		public event FormatCellEventHandler SetCellFormat;

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source,
			int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			DataGridFormatCellEventArgs e = null;
			bool UseBaseClass = true;
			object objValue;

			// Without subscribers the event args stay null, so the whole custom path and the final
			// cleanup are skipped.
			if(SetCellFormat != null)
			{
				object curValue = GetColumnValueAtRow(source, rowNum);
				int colNum = this.DataGridTableStyle.GridColumnStyles.IndexOf(this);
				e = new DataGridFormatCellEventArgs(rowNum, colNum,
					GetColumnValueAtRow(source, rowNum));
				SetCellFormat(this, e);  // invoke the delegates
				// A replaced back brush also reaches the default path below, because that path
				// reuses the same variable.
				if(e.BackBrush != null) backBrush = e.BackBrush;
				// Either override triggers custom drawing, so whichever one is missing is taken
				// from the grid's own fore brush or font.
				if(e.ForeBrush != null || e.TextFont != null) 
				{
					if(e.ForeBrush == null) e.ForeBrush = foreBrush;
					if(e.TextFont == null) e.TextFont = DataGridTableStyle.DataGrid.Font;
				
					// The current row gets the selection colour as its background, but the text
					// still uses the handler's fore brush.
					if (DataGridTableStyle.DataGrid.CurrentRowIndex == rowNum)
					{
						g.FillRectangle(new SolidBrush(DataGridTableStyle.SelectionBackColor), bounds);
					}
					else
					{
						g.FillRectangle(backBrush, bounds);
					}
					//Fix for DrawString to stay in the grid boundaries - bug #1048
					Region oldClip = g.Clip;

					Rectangle r = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
					using (Region newClip = new Region(r))
					{
                        g.Clip = newClip;
                        
                        int charWidth = (int)Math.Ceiling(g.MeasureString("c", 
                            e.TextFont, 20, StringFormat.GenericTypographic).Width);
                        string cellValue = GetColumnValueAtRow(source, rowNum).ToString();
                        // Text is cut to as many characters as fit at the width of a measured "c".
                        // For example, a 120-pixel cell with a 7-pixel character keeps at most 17
                        // characters.
                        int stringLength = Math.Min(cellValue.Length, bounds.Width / charWidth);
                        try
                        {
                            g.DrawString(cellValue.Substring(0, stringLength), 
                                e.TextFont, 
                                e.ForeBrush, bounds.X, bounds.Y + 2);
                        }
                        catch (Exception exc)
                        {
                            System.Console.WriteLine(exc.Message.ToString());
                        }
						finally
						{
                            g.Clip = oldClip;
						}
                    }
                    UseBaseClass = false;
                }
                // Clearing UseBaseClassDrawing skips the default path even when no brush or font
                // was given, which leaves the cell unpainted.
                if(!e.UseBaseClassDrawing) 
                {
                    UseBaseClass = false;
                }
			}
			objValue = GetColumnValueAtRow(source, rowNum);
			if(UseBaseClass) 
			{
				if (DataGridTableStyle.DataGrid.CurrentRowIndex == rowNum)
				{
					g.FillRectangle(new SolidBrush(DataGridTableStyle.SelectionBackColor), bounds);
					g.DrawString(Convert.ToString(objValue),
						DataGridTableStyle.DataGrid.Font,
						new SolidBrush(DataGridTableStyle.SelectionForeColor),
						bounds.X + 2,
						bounds.Y + 2);
				}
				else
				{
					g.FillRectangle(backBrush, bounds);
					g.DrawString(Convert.ToString(objValue),
						DataGridTableStyle.DataGrid.Font,
						foreBrush,
						bounds.X + 2,
						bounds.Y + 2);
				}
				
			}
			// cleanup
			if(e != null)
			{
				if (e.BackBrushDispose)
					e.BackBrush.Dispose();
				if (e.ForeBrushDispose)
					e.ForeBrush.Dispose();
				if (e.TextFontDispose)
					e.TextFont.Dispose();
			}
		}

		// We want all painting but don't have any edit
		// control implemented
		protected override void Edit(CurrencyManager source, int rowNum,
			Rectangle bounds, bool isReadOnly, string instantText,
			bool cellIsVisible)
		{
		}
	}
}
