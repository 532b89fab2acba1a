/*
 * Holds one product line of an opportunity as plain settable values, keeping the name, item number
 * and product id along with cost, price, discount and discounted price.
 */
using System;
using System.Collections;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// A product line of an ACT! opportunity.
	/// </summary>
	public class PELTERIAOpportunityProduct : PELTERIAEntity
	{
		/// <summary>
		/// The string fields start as null, not empty as in PELTERIAProduct, so a value never set
		/// reads back as null.
		/// </summary>
		private string m_name = null;
		private string m_itemNumber = null;
		private string m_productId = null;
		private decimal m_cost = 0;
		private decimal m_price = 0;
		private decimal m_discount = 0;
		/// <summary>
		/// Stored as given: nothing in this class computes it from price and discount.
		/// </summary>
		private decimal m_discountPrice = 0;

		public PELTERIAOpportunityProduct()
		{
		}

		public PELTERIAOpportunityProduct(Hashtable ht) : base(ht) {}

		public string name { set{m_name=value;} get{return m_name;} }
		public string itemNumber { set{m_itemNumber=value;} get{return m_itemNumber;} }
		public string productId { set{m_productId=value;} get{return m_productId;} }
		public decimal cost { set{m_cost=value;} get{return m_cost;} }
		public decimal price { set{m_price=value;} get{return m_price;} }
		public decimal discount { set{m_discount=value;} get{return m_discount;} }
		public decimal discountPrice { set{m_discountPrice=value;} get{return m_discountPrice;} }
	}
}
