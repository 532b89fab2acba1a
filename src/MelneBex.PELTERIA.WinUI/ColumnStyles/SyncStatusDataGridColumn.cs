using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.ColumnStyles
{
	/// <summary>
	/// Users grid column that shows a user's sync status (a number, see GetStatusIcon) as its icon.
	/// </summary>
	public class SyncStatusDataGridColumn : DataGridTextBoxColumn
	{
		/// <summary>
		/// The background is always filled. A null or DBNull value, an unknown status or a missing
		/// icon resource leaves the cell blank.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum,
			Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			g.FillRectangle(backBrush, bounds);

			object value = GetColumnValueAtRow(source, rowNum);
			if (value == null || value is DBNull) return;

			Icon icon = GetStatusIcon(Convert.ToInt32(value));
			if (icon == null) return;

			// The icon is at most 16 pixels and is centred. For example, a 70×20 cell gives size
			// 16, an x offset of 27 and a y offset of 2.
			int size = Math.Min(16, bounds.Height);
			Rectangle iconBounds = new Rectangle(bounds.X + (bounds.Width - size) / 2, bounds.Y + (bounds.Height - size) / 2, size, size);
			g.DrawIcon(icon, iconBounds);
		}

		// Read only: the status is set by the console, not typed in.
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly,
			string instantText, bool cellIsVisible)
		{
		}

		// The grid's status numbers, as the users grid's tooltips read them.
		private static Icon GetStatusIcon(int status)
		{
			string key;
			switch (status)
			{
				case 0:		// auto-sync off
				case 17:	// auto-sync off, secure
					key = "icon.sync.status.off";
					break;
				case 1:		// auto-sync on
				case 18:	// auto-sync on, secure
					key = "icon.sync.status.on";
					break;
				case 2: case 3: case 4: case 5: case 6:	// sync in process
					key = "icon.sync.status.inprogress";
					break;
				case 7:		// user does not exist
					key = "icon.sync.status.user.notactive";
					break;
				case 8:		// invalid logon
					key = "icon.sync.status.login.invalid";
					break;
				default:
					return null;
			}
			// A key missing from the resources yields null, which Paint treats as no icon.
			return (Icon)UIResources.ResourceManager.GetObject(key, UIResources.Culture);
		}
	}
}
