using System;
using System.Collections;
using System.Windows.Forms;

namespace MelneBex.CommandManagement
{
	/// <summary>
	/// The UI items of a command: controls (buttons, check boxes), menu items, toolbar buttons and tool strip items.
	/// Adding one hooks its click to the command; enabling the command enables them all.
	/// </summary>
	public class CommandInstanceCollection : IEnumerable
	{
		private Command m_command;
		private ArrayList m_instances = new ArrayList();

		internal CommandInstanceCollection(Command command)
		{
			m_command = command;
		}

		public int Count
		{
			get { return m_instances.Count; }
		}

		public void Add(object[] instances)
		{
			foreach (object instance in instances)
				Add(instance);
		}

		public void Add(object instance)
		{
			if (instance == null || m_instances.Contains(instance)) return;
			m_instances.Add(instance);

			if (instance is MenuItem)
				((MenuItem)instance).Click += new EventHandler(OnInstanceClick);
			else if (instance is ToolStripItem)
				((ToolStripItem)instance).Click += new EventHandler(OnInstanceClick);
			else if (instance is ToolBarButton)
			{
				ToolBar toolBar = ((ToolBarButton)instance).Parent;
				if (toolBar != null)
					toolBar.ButtonClick += new ToolBarButtonClickEventHandler(OnToolBarButtonClick);
			}
			else if (instance is Control)
				((Control)instance).Click += new EventHandler(OnInstanceClick);

			SetEnabled(instance, m_command.Enabled);
		}

		public IEnumerator GetEnumerator()
		{
			return m_instances.GetEnumerator();
		}

		internal void SetEnabled(bool enabled)
		{
			foreach (object instance in m_instances)
				SetEnabled(instance, enabled);
		}

		private static void SetEnabled(object instance, bool enabled)
		{
			if (instance is MenuItem)
			{
				if (((MenuItem)instance).Enabled != enabled) ((MenuItem)instance).Enabled = enabled;
			}
			else if (instance is ToolStripItem)
			{
				if (((ToolStripItem)instance).Enabled != enabled) ((ToolStripItem)instance).Enabled = enabled;
			}
			else if (instance is ToolBarButton)
			{
				if (((ToolBarButton)instance).Enabled != enabled) ((ToolBarButton)instance).Enabled = enabled;
			}
			else if (instance is Control)
			{
				if (((Control)instance).Enabled != enabled) ((Control)instance).Enabled = enabled;
			}
		}

		private void OnInstanceClick(object sender, EventArgs e)
		{
			m_command.Execute();
		}

		private void OnToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (m_instances.Contains(e.Button))
				m_command.Execute();
		}
	}
}
