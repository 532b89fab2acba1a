using System;

namespace MelneBex.CommandManagement
{
	/// <summary>
	/// A user command (OK, Add user, ...): the menu items, toolbar buttons and buttons that run it
	/// (its CommandInstances) follow its Enabled state, and a click on any of them runs its ExecuteHandler.
	/// Its UpdateHandler, run by the CommandManager when the application is idle, sets Enabled.
	/// </summary>
	public class Command
	{
		public delegate void ExecuteHandler(Command cmd);
		public delegate void UpdateHandler(Command cmd);

		private string m_tag;
		private bool m_enabled = true;
		private ExecuteHandler m_executeHandler;
		private UpdateHandler m_updateHandler;
		private CommandInstanceCollection m_commandInstances;

		public Command(string tag) : this(tag, null, null)
		{
		}

		public Command(string tag, ExecuteHandler executeHandler, UpdateHandler updateHandler)
		{
			m_tag = tag;
			m_executeHandler = executeHandler;
			m_updateHandler = updateHandler;
			m_commandInstances = new CommandInstanceCollection(this);
		}

		public string Tag
		{
			get { return m_tag; }
		}

		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				m_commandInstances.SetEnabled(value);
			}
		}

		public CommandInstanceCollection CommandInstances
		{
			get { return m_commandInstances; }
		}

		/// <summary>
		/// Runs the command, when it is enabled and has something to run.
		/// </summary>
		public void Execute()
		{
			if (m_enabled && m_executeHandler != null)
				m_executeHandler(this);
		}

		/// <summary>
		/// Lets the update handler set the command's state.
		/// </summary>
		public void ProcessUpdates()
		{
			if (m_updateHandler != null)
				m_updateHandler(this);
		}
	}
}
