using System;
using System.Collections;

namespace MelneBex.CommandManagement
{
	/// <summary>
	/// The commands of a manager, found by tag.
	/// </summary>
	public class CommandCollection : IEnumerable
	{
		private ArrayList m_commands = new ArrayList();
		private Hashtable m_commandsByTag = new Hashtable();

		public void Add(Command command)
		{
			m_commandsByTag.Add(command.Tag, command);
			m_commands.Add(command);
		}

		public Command this[string tag]
		{
			get { return (Command)m_commandsByTag[tag]; }
		}

		public int Count
		{
			get { return m_commands.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_commands.GetEnumerator();
		}
	}
}
