using System;
using Act.Framework;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	/// <summary>
	/// This class implements IFilterCriteria from ACT.
	/// Adds PELTERIA specific parameters to the ACT Filter
	/// </summary>
	public abstract class ACTFilterCriteria : Act.Framework.IFilterCriteria
	{
		/// <summary>
		/// Derived classes supply the clause text; GetClause hands it to ACT unchanged.
		/// </summary>
		protected abstract string GetFilterCriteria();

		protected ACTFilterCriteria()
		{
		}

		#region ACT interface implementation

		public string GetClause()
		{
			return GetFilterCriteria();
		}

		#endregion
	}

	/// <summary>
	/// This class is used to filter contacts so we don't get the private ones
	/// </summary>
	public class PrivateFilterCriteria : ACTFilterCriteria
	{
		#region Private Variables

		private Visibility m_visibility;

		#endregion

		public PrivateFilterCriteria(Visibility visibility)
		{
			this.m_visibility = visibility;
		}

		/// <summary>
		/// Only Public visibility yields a clause, which keeps rows whose ISPRIVATE is 0; any other
		/// visibility returns null.
		/// </summary>
		protected override string GetFilterCriteria()
		{
			string sFilterClause = null;

			if(this.m_visibility.Equals(Visibility.Public))
			{
				sFilterClause = "ISPRIVATE = 0";
			}
			return sFilterClause;
		}
	}
}
