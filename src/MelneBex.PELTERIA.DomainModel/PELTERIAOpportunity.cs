/*
 * Models an opportunity whose field values come from the PELTERIAEntity base, plus its product
 * lines; the reported size adds each product line's size to the base entity's size.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// An ACT! opportunity of a contact (fields in Properties) with its products.
	/// </summary>
	public class PELTERIAOpportunity : PELTERIAEntity
	{
		private PELTERIAOpportunityProduct[] m_opportunityProducts = null;

		public PELTERIAOpportunity()
		{
		}

		public PELTERIAOpportunity(Hashtable ht) : base(ht) {}

		/// <summary>
		/// Shares one backing field with OpportunityProductList, so setting either property
		/// replaces the array both return.
		/// </summary>
		public PELTERIAOpportunityProduct[] opportunityProducts
		{
			get { return m_opportunityProducts; }
			set { m_opportunityProducts = value; }
		}

		[JsonIgnore]
		public PELTERIAOpportunityProduct[] OpportunityProductList
		{
			get { return m_opportunityProducts; }
			set { m_opportunityProducts = value; }
		}

		public override int getSize()
		{
			int iTotalSize = base.getSize();
			// A null product array adds nothing, so the size equals the base entity's size.
			if (m_opportunityProducts != null)
			{
				for (int i = 0; i < m_opportunityProducts.Length; i++)
					iTotalSize += m_opportunityProducts[i].getSize();
			}
			return iTotalSize;
		}
	}
}
