using System.Collections;
using Newtonsoft.Json;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Summary description for PELTERIAEmail.
	/// </summary>
    public class PELTERIAEmail : PELTERIAEntity
	{

        /// <summary>
        /// Construct an email
        /// </summary>
		public PELTERIAEmail()
		{
		}//constructor

		/// <summary>
		/// Construct an email
		/// </summary>
		public PELTERIAEmail(Hashtable ht) : base(ht) 
		{
		}//constructor

	}//PELTERIAEmail
}//MelneBex.PELTERIA.DomainModel
