/*
 * A borderless topmost helper form that hides itself at once and, after ten seconds, returns Yes
 * and disposes itself.
 */
namespace MelneBex.PELTERIA.Shared
{
	using System;
	using System.Windows.Forms;

	public class auxForm : Form
	{
		protected Timer timer = new Timer();

		public auxForm()
		{
			this.FormBorderStyle = FormBorderStyle.None;

			this.WindowState = FormWindowState.Minimized;

			this.Show();
      
			this.Hide();

			this.WindowState = FormWindowState.Normal;

			this.ShowInTaskbar = false;

			this.TopMost = true;

			this.MaximizeBox = false;

			this.MinimizeBox = false;

			this.ControlBox = false;

			this.timer.Enabled = true;

			this.timer.Tick+=new EventHandler(this.OnTimer);
		
			this.timer.Interval = 10000;

			this.timer.Start();
		}
 
		protected void OnTimer(Object obj, EventArgs ea)
		{
			// The Forms timer ticks on the UI thread, so setting DialogResult here ends a
			// ShowDialog call with Yes.
			this.DialogResult = DialogResult.Yes;
            
            this.Dispose();
		}
	}
}
