using System;
using System.ComponentModel;

namespace MelneBex.CommandManagement
{
	/// <summary>
	/// Keeps a form's commands: their update handlers set their state when UpdateCommands runs.
	/// </summary>
	public class Manager : Component
	{
		private CommandCollection m_commands = new CommandCollection();

		public CommandCollection Commands
		{
			get { return m_commands; }
		}

		/// <summary>
		/// Runs the update handler of every command.
		/// </summary>
		public void UpdateCommands()
		{
			foreach (Command command in m_commands)
				command.ProcessUpdates();
		}
	}
}
