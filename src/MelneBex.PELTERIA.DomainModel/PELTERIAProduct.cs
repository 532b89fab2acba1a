/*
 * Holds a database product and an activity priority as plain settable values. Unlike the
 * opportunity classes, neither type derives from PELTERIAEntity, and every string starts empty.
 */
namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// A product of an ACT! database.
	/// </summary>
	public class PELTERIAProduct
	{
		/// <summary>
		/// Neither class overrides Equals, so two instances with the same productId or id are still
		/// different objects in comparisons and hash tables.
		/// </summary>
		private string m_productId = "";
		private string m_name = "";
		private string m_itemNumber = "";
		/// <summary>
		/// Decimal keeps money amounts exact, for example 19.99, where a binary floating-point type
		/// could not.
		/// </summary>
		private decimal m_cost = 0;
		private decimal m_price = 0;

		public PELTERIAProduct() { }

		public string productId
		{
			get { return m_productId; }
			set { m_productId = value; }
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string itemNumber
		{
			get { return m_itemNumber; }
			set { m_itemNumber = value; }
		}

		public decimal cost
		{
			get { return m_cost; }
			set { m_cost = value; }
		}

		public decimal price
		{
			get { return m_price; }
			set { m_price = value; }
		}
	}

	/// <summary>
	/// An activity priority of an ACT! database.
	/// </summary>
	public class PELTERIAPriority
	{
		/// <summary>
		/// An integer id, unlike the string productId of PELTERIAProduct.
		/// </summary>
		private int m_id = 0;
		private string m_name = "";

		public PELTERIAPriority() { }

		public int id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}
	}
}
