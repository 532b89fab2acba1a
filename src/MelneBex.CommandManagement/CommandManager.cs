using System;
using System.Windows.Forms;

namespace MelneBex.CommandManagement
{
	/// <summary>
	/// The commands of a form, brought up to date each time the application goes idle.
	/// </summary>
	public class CommandManager : Manager
	{
		public CommandManager()
		{
			Application.Idle += new EventHandler(OnApplicationIdle);
		}

		private void OnApplicationIdle(object sender, EventArgs e)
		{
			UpdateCommands();
		}

		protected override void Dispose(bool disposing)
		{
			Application.Idle -= new EventHandler(OnApplicationIdle);
			base.Dispose(disposing);
		}
	}
}
