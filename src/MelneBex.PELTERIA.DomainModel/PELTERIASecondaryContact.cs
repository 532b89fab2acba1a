/*
 * Holds a secondary contact's name, company, address, phones, e-mail, web site, status and public
 * flag as plain settable strings on top of the PELTERIAEntity base. The Hashtable constructor
 * passes its table on to the base unchanged.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// A secondary contact of an ACT! contact.
	/// </summary>
	public class PELTERIASecondaryContact : PELTERIAEntity
	{
		public PELTERIASecondaryContact()
		{
		}

		public PELTERIASecondaryContact(Hashtable ht) : base(ht) {}

		/// <summary>
		/// Every field starts as null rather than empty, so a value that was never set reads back
		/// as null and callers must allow for that before using it.
		/// </summary>
		private string m_firstName = null;
		private string m_lastName = null;
		private string m_company = null;
		private string m_title = null;
		private string m_addr1 = null;
		private string m_addr2 = null;
		private string m_addr3 = null;
		private string m_city = null;
		private string m_state = null;
		private string m_zip = null;
		private string m_country = null;
		private string m_phone = null;
		private string m_ext = null;
		private string m_mobilePhone = null;
		private string m_fax = null;
		private string m_primaryEmailAddress = null;
		private string m_webSite = null;
		private string m_idStatus = null;
		/// <summary>
		/// Backs the Public property; its name differs because public is a reserved word in C#.
		/// </summary>
		private string m_public = null;

		public string firstName { set{m_firstName=value;} get{return m_firstName;} }
		public string lastName { set{m_lastName=value;} get{return m_lastName;} }
		public string company { set{m_company=value;} get{return m_company;} }
		public string title { set{m_title=value;} get{return m_title;} }
		public string addr1 { set{m_addr1=value;} get{return m_addr1;} }
		public string addr2 { set{m_addr2=value;} get{return m_addr2;} }
		public string addr3 { set{m_addr3=value;} get{return m_addr3;} }
		public string city { set{m_city=value;} get{return m_city;} }
		public string state { set{m_state=value;} get{return m_state;} }
		public string zip { set{m_zip=value;} get{return m_zip;} }
		public string country { set{m_country=value;} get{return m_country;} }
		public string phone { set{m_phone=value;} get{return m_phone;} }
		public string ext { set{m_ext=value;} get{return m_ext;} }
		public string mobilePhone { set{m_mobilePhone=value;} get{return m_mobilePhone;} }
		public string fax { set{m_fax=value;} get{return m_fax;} }
		public string primaryEmailAddress { set{m_primaryEmailAddress=value;} get{return m_primaryEmailAddress;} }
		public string webSite { set{m_webSite=value;} get{return m_webSite;} }
		/// <summary>
		/// A string like the other fields, so the class imposes no set of allowed values.
		/// </summary>
		public string idStatus { set{m_idStatus=value;} get{return m_idStatus;} }

		/// <summary>
		/// "True" when the secondary contact is public.
		/// </summary>
		[JsonProperty("public")]
		public string Public { set{m_public=value;} get{return m_public;} }
	}
}
