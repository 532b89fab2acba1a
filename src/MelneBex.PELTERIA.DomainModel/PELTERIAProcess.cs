/*
 * Holds an opportunity process and its stages as XML-serializable data, with active written as an
 * XML attribute. A process keeps its stages as an array of PELTERIAStage, and each stage carries
 * its own processId string, its ordinal and its probability.
 */
using System.Xml.Serialization;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// An ACT! opportunity process with its stages.
	/// Saved under the element name ProfileLoader reads.
	/// </summary>
	[XmlType("Process")]
	public class PELTERIAProcess
	{
		private string m_id = "";
		private string m_process = "";
		private string m_processDescription = "";
		/// <summary>
		/// Null until set; readers of a process must allow for a process with no stage array.
		/// </summary>
		private PELTERIAStage[] m_stages = null;
		private bool m_active = true;

		public PELTERIAProcess() { }

		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string process
		{
			get { return m_process; }
			set { m_process = value; }
		}

		public string processDescription
		{
			get { return m_processDescription; }
			set { m_processDescription = value; }
		}

		public PELTERIAStage[] stages
		{
			get { return m_stages; }
			set { m_stages = value; }
		}

		/// <summary>
		/// Serialized as an attribute of the Process element, not as a child element; a missing
		/// attribute leaves the default true.
		/// </summary>
		[XmlAttribute]
		public bool active
		{
			get { return m_active; }
			set { m_active = value; }
		}

		/// <summary>
		/// Shows the process name, for example in a list control; it returns null if process was
		/// set to null.
		/// </summary>
		public override string ToString()
		{
			return process;
		}
	}

	/// <summary>
	/// A stage of an opportunity process.
	/// </summary>
	public class PELTERIAStage
	{
		private string m_id = "";
		private string m_name = "";
		private string m_stageDescription = "";
		private string m_processId = "";
		/// <summary>
		/// Plain integers stored as given; this class checks no range and keeps no order among a
		/// process's stages.
		/// </summary>
		private int m_ordinal = 0;
		private int m_probability = 0;

		public PELTERIAStage() { }

		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string stageDescription
		{
			get { return m_stageDescription; }
			set { m_stageDescription = value; }
		}

		public string processId
		{
			get { return m_processId; }
			set { m_processId = value; }
		}

		public int ordinal
		{
			get { return m_ordinal; }
			set { m_ordinal = value; }
		}

		public int probability
		{
			get { return m_probability; }
			set { m_probability = value; }
		}
	}
}
