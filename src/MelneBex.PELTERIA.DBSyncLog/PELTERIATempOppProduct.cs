/*
 * Holds a contact identifier paired with an opportunity identifier as plain mutable strings.
 */
namespace MelneBex.PELTERIA.DBSyncLog
{
	/// <summary>
	/// Temp table to store the opportunity product information.
	/// </summary>
	public class PELTERIATempOppProduct 
	{
		#region Constructors

		public PELTERIATempOppProduct()
		{
		}

		/// <summary>
		/// Arguments run contact first, then opportunity, the reverse of the assignment order
		/// below.
		/// </summary>
		public PELTERIATempOppProduct(string contactId, string oppId)
		{
			m_oppId = oppId;
			m_contactId = contactId;
		}
		#endregion

		#region Properties

		public string ContactId
		{
			get { return m_contactId;}
			set { m_contactId = value;}
		}

		public string OpportunityId
		{
			get { return m_oppId;}
			set { m_oppId = value;}
		}
		#endregion

		#region Member Fields

		/// <summary>
		/// Both start as empty strings, so the parameterless constructor yields empty identifiers
		/// rather than null.
		/// </summary>
		private string m_contactId = "";
		private string m_oppId = "";

		#endregion
	}
}
