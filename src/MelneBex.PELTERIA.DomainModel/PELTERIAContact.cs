/*
 * Models a contact record with four child arrays (activities, note history, opportunities,
 * secondary contacts) and a long set of string fields, each kept in its own private field. Only
 * IsCreatedByPELTERIA, plus whatever the inherited constructor and accessors put there, lives in
 * the inherited Properties hashtable; the named string fields sit outside it. Each child array is
 * reachable under two property names that share one backing field: the lowercase name is
 * serialized by Json.NET and the capitalized alias carries JsonIgnore. HasChildren and getSize
 * read the four arrays, and getSize adds each child's own size to the base hashtable estimate.
 */
using System;
using System.Collections;
using Newtonsoft.Json;


namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Summary description for PELTERIAContact.
	/// </summary>
	public class PELTERIAContact : PELTERIAEntity
	{
		/// <summary>
		/// Leaves the inherited property hashtable empty and all four child arrays null.
		/// </summary>
		public PELTERIAContact()
		{
			
		}

		protected override void Dispose(bool disposing)
		{
			// The child array references are dropped only when disposing is true; the child
			// objects themselves are not disposed here, only released by this contact.
			if (disposing)
			{
				// free other managed objects that implement
				// IDisposable only
				m_activityList = null;
				m_NHistoryList = null;
				m_secondaryContactsList = null;
				m_opportunityList = null;
			}

			// Runs after the arrays are cleared, whichever way disposing was passed.
			base.Dispose (); 
		}

		/// <summary>
		/// The base constructor keeps the caller's hashtable itself as the store and removes its
		/// "updateType" entry, so the caller sees that removal and any later puts.
		/// </summary>
		public PELTERIAContact(Hashtable ht) : base(ht) {}

		/// <summary>
		/// holds a list of contact activities 
		/// </summary>
		/// <value></value>
		public PELTERIAActivity[] activities
		{
			// Reads the same field as ActivityList, so a value set through either name is seen
			// through both.
			get
			{
				return m_activityList;
			}//getter
			set
			{
				m_activityList = value;
			}//setter
		
		}//activities
		
		/// <summary>
		/// holds a list of contact notes history 
		/// </summary>
		/// <value></value>
		public PELTERIANoteHistory[] notesHistory
		{
			// Shares m_NHistoryList with NHistoryList; this lowercase name is the one written to
			// JSON.
			get
			{
				return m_NHistoryList;			
			}//getter
			set
			{
				m_NHistoryList = value;
			}//setter
		
		}//notesHistory
		
		/// <summary>
		/// holds a list of contact opportunities 
		/// </summary>
		/// <value></value>
		public PELTERIAOpportunity[] opportunities
		{
			// Shares m_opportunityList with OpportunityList.
			get
			{
				return m_opportunityList;
			}//getter
			set
			{
				m_opportunityList = value;
			}//setter
		
		}//opportunities
		
		/// <summary>
		/// holds a list of contact secondary contact contacts 
		/// </summary>
		/// <value></value>
		public PELTERIASecondaryContact[] secondaryContacts
		{
			// Shares m_secondaryContactsList with SecondaryContactsList.
			get
			{
				return m_secondaryContactsList;
			}//getter
			set
			{
				m_secondaryContactsList = value;
			}//setter
		
		}//secondaryContacts

		/// <summary>
		/// These capitalized aliases are hidden from Json.NET so each array is serialized once,
		/// under its lowercase name.
		/// </summary>
		[JsonIgnore]
		public PELTERIAActivity[] ActivityList { get { return m_activityList; } set { m_activityList = value; } }
		[JsonIgnore]
		public PELTERIANoteHistory[] NHistoryList { get { return m_NHistoryList; } set { m_NHistoryList = value; } }
		[JsonIgnore]
		public PELTERIAOpportunity[] OpportunityList { get { return m_opportunityList; } set { m_opportunityList = value; } }
		[JsonIgnore]
		public PELTERIASecondaryContact[] SecondaryContactsList { get { return m_secondaryContactsList; } set { m_secondaryContactsList = value; } }

		/// <summary>
		/// Unlike the string fields below, this flag is kept in the Properties hashtable, so base
		/// getSize counts it.
		/// </summary>
		[JsonIgnore]
		public bool IsCreatedByPELTERIA
		{
			get
			{
				// The key may be missing, for example on a contact built from a hashtable that
				// never had it.
				Object o = this.Properties["IsCreatedByPELTERIA"];
				// A missing key reads as false; a stored value such as true or the string "True"
				// converts to true.
				if (o != null)
				{
					return Convert.ToBoolean(o);
				}
				else
					return false;
			}
			// The existing entry is removed first because Hashtable.Add throws on a key that is
			// already present.
			set
			{

				// remove duplicates
				if (this.Properties.ContainsKey("IsCreatedByPELTERIA"))
					this.Properties.Remove("IsCreatedByPELTERIA");

				// Stores the bool itself rather than its string form, so getString on this key
				// would fail its string cast; getSize counts it as "True" (4) or "False" (5).
				this.Properties.Add("IsCreatedByPELTERIA", value);
			}
		}

		/// <summary>
		/// Returns true as soon as one of the four arrays is non-null and non-empty, checked in the
		/// order below; a null array and a zero-length array both count as no children. Example:
		/// activities empty and opportunities holding one item returns true.
		/// </summary>
		public bool HasChildren()
		{
			if (m_activityList != null && m_activityList.Length > 0)
                return true;

			else if (m_NHistoryList != null && m_NHistoryList.Length > 0)
                return true;

			else if (m_opportunityList != null && m_opportunityList.Length > 0)
                return true;

			else if (m_secondaryContactsList != null && m_secondaryContactsList.Length > 0)
                return true;

            else
				return false;
		}//hasChildren

		/// <summary>
		/// Total is the base estimate over the hashtable values plus every child's getSize. The
		/// named string fields are not in the hashtable, so they add nothing. Example: base 40, two
		/// notes of 10 and 15, no other children gives 65.
		/// </summary>
		public override int getSize()
		{
			int iTotalSize = base.getSize();

			// Each child array is skipped when null; a zero-length array adds nothing.
			if (this.notesHistory != null)
			{
				for (int i = 0; i < this.notesHistory.Length; i++)
				{
					iTotalSize += this.notesHistory[i].getSize();
				}
			}

			if (this.activities != null)
			{
				for (int i = 0; i < this.activities.Length; i++)
				{
					iTotalSize += this.activities[i].getSize();
				}
			}

			if (this.opportunities != null)
			{
				for (int i = 0; i < this.opportunities.Length; i++)
				{
					iTotalSize += this.opportunities[i].getSize();
				}
			}

			if (this.secondaryContacts != null)
			{
				for (int i = 0; i < this.secondaryContacts.Length; i++)
				{
					iTotalSize += this.secondaryContacts[i].getSize();
				}
			}

			return iTotalSize;
		}//getSize

		#region properties

		/// <summary>
		/// Child arrays stay null until assigned, which HasChildren and getSize treat like empty.
		/// </summary>
		private PELTERIAActivity[] m_activityList = null;
		private PELTERIANoteHistory[] m_NHistoryList = null;
		private PELTERIASecondaryContact[] m_secondaryContactsList = null;
	    private PELTERIAOpportunity[] m_opportunityList = null;

		/// <summary>
		/// Plain fields outside the Properties hashtable: put, getString and base getSize never see
		/// them.
		/// </summary>
		private string m_firstName = null;
		private string m_lastName = null;
		private string m_company = null;
		private string m_department = null;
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
		private string m_homePhone = null;
		private string m_mobilePhone = null;
		private string m_primaryEmailAddress = null;
		private string m_personalEmailAddress = null;
		private string m_altExt = null;
		private string m_altPhone = null;
		private string m_fax = null;
		private string m_idStatus = null;
		private string m_webSite = null;
		private string m_pager = null;
		private string m_spouse = null;
		private string m_user1 = null;
		private string m_user2 = null;
		private string m_user3 = null;
		private string m_user4 = null;
		private string m_user5 = null;
		private string m_user6 = null;
		private string m_user7 = null;
		private string m_user8 = null;
		private string m_user9 = null;
		private string m_user10 = null;
		private string m_user11 = null;
		private string m_user12 = null;
		private string m_user13 = null;
		private string m_user14 = null;
		private string m_user15 = null;
		private string m_user16 = null;
		private string m_user17 = null;
		private string m_user18 = null;
		private string m_user19 = null;
		private string m_user20 = null;
		private string m_user21 = null;
		private string m_user22 = null;
		private string m_user23 = null;
		private string m_user24 = null;
		private string m_user25 = null;
		private string m_user26 = null;
		private string m_user27 = null;
		private string m_user28 = null;
		private string m_user29 = null;
		private string m_user30 = null;
		private string m_user31 = null;
		private string m_user32 = null;
		private string m_user33 = null;
		private string m_user34 = null;
		private string m_user35 = null;
		private string m_user36 = null;
		private string m_user37 = null;
		private string m_user38 = null;
		private string m_user39 = null;
		private string m_user40 = null;
		private string m_user41 = null;
		private string m_user42 = null;
		private string m_user43 = null;
		private string m_user44 = null;
		private string m_user45 = null;
		private string m_user46 = null;
		private string m_user47 = null;
		private string m_user48 = null;
		private string m_user49 = null;
		private string m_user50 = null;

		/// <summary>
		/// Simple pass-through accessors with no checks; null is allowed and is the starting value.
		/// </summary>
		public string firstName { set{m_firstName=value;} get{return m_firstName;} }
		public string lastName { set{m_lastName=value;} get{return m_lastName;} }
		public string company { set{m_company=value;} get{return m_company;} }
		public string department { set{m_department=value;} get{return m_department;} }
		public string title { set{m_title=value;} get{return m_title;} }
		public string addr1 { set{m_addr1=value;} get{return m_addr1;} }
		public string addr2 { set{m_addr2=value;} get{return m_addr2;} }
		public string addr3 { set{m_addr3=value;} get{return m_addr3;} }
		public string city { set{m_city=value;} get{return m_city;} }
		public string state { set{m_state=value;} get{return m_state;} }
		public string zip { set{m_zip=value;} get{return m_zip;} }
		public string country { set{m_country=value;} get{return m_country;} }

		/// <summary>
		/// Phone, email and related fields follow the same pattern: each writes and reads only its
		/// own private field.
		/// </summary>
		public string phone { set{m_phone=value;} get{return m_phone;} }
		public string ext { set{m_ext=value;} get{return m_ext;} }
		public string homePhone { set{m_homePhone=value;} get{return m_homePhone;} }
		public string mobilePhone { set{m_mobilePhone=value;} get{return m_mobilePhone;} }
		public string primaryEmailAddress { set{m_primaryEmailAddress=value;} get{return m_primaryEmailAddress;} }
		public string personalEmailAddress { set{m_personalEmailAddress=value;} get{return m_personalEmailAddress;} }
		public string altExt { set{m_altExt=value;} get{return m_altExt;} }
		public string altPhone { set{m_altPhone=value;} get{return m_altPhone;} }
		public string fax { set{m_fax=value;} get{return m_fax;} }
		public string idStatus { set{m_idStatus=value;} get{return m_idStatus;} }
		public string webSite { set{m_webSite=value;} get{return m_webSite;} }
		public string pager { set{m_pager=value;} get{return m_pager;} }
		public string spouse { set{m_spouse=value;} get{return m_spouse;} }

		/// <summary>
		/// Fifty numbered generic slots, user1 to user50, each with its own field; they share no
		/// storage and are not range checked.
		/// </summary>
		public string user1 { set{m_user1=value;} get{return m_user1;} }
		public string user2 { set{m_user2=value;} get{return m_user2;} }
		public string user3 { set{m_user3=value;} get{return m_user3;} }
		public string user4 { set{m_user4=value;} get{return m_user4;} }
		public string user5 { set{m_user5=value;} get{return m_user5;} }
		public string user6 { set{m_user6=value;} get{return m_user6;} }
		public string user7 { set{m_user7=value;} get{return m_user7;} }
		public string user8 { set{m_user8=value;} get{return m_user8;} }
		public string user9 { set{m_user9=value;} get{return m_user9;} }
		public string user10 { set{m_user10=value;} get{return m_user10;} }
		public string user11 { set{m_user11=value;} get{return m_user11;} }
		public string user12 { set{m_user12=value;} get{return m_user12;} }
		public string user13 { set{m_user13=value;} get{return m_user13;} }
		public string user14 { set{m_user14=value;} get{return m_user14;} }
		public string user15 { set{m_user15=value;} get{return m_user15;} }
		public string user16 { set{m_user16=value;} get{return m_user16;} }
		public string user17 { set{m_user17=value;} get{return m_user17;} }
		public string user18 { set{m_user18=value;} get{return m_user18;} }
		public string user19 { set{m_user19=value;} get{return m_user19;} }
		public string user20 { set{m_user20=value;} get{return m_user20;} }
		public string user21 { set{m_user21=value;} get{return m_user21;} }
		public string user22 { set{m_user22=value;} get{return m_user22;} }
		public string user23 { set{m_user23=value;} get{return m_user23;} }
		public string user24 { set{m_user24=value;} get{return m_user24;} }
		public string user25 { set{m_user25=value;} get{return m_user25;} }
		public string user26 { set{m_user26=value;} get{return m_user26;} }
		public string user27 { set{m_user27=value;} get{return m_user27;} }
		public string user28 { set{m_user28=value;} get{return m_user28;} }
		public string user29 { set{m_user29=value;} get{return m_user29;} }
		public string user30 { set{m_user30=value;} get{return m_user30;} }
		public string user31 { set{m_user31=value;} get{return m_user31;} }
		public string user32 { set{m_user32=value;} get{return m_user32;} }
		public string user33 { set{m_user33=value;} get{return m_user33;} }
		public string user34 { set{m_user34=value;} get{return m_user34;} }
		public string user35 { set{m_user35=value;} get{return m_user35;} }
		public string user36 { set{m_user36=value;} get{return m_user36;} }
		public string user37 { set{m_user37=value;} get{return m_user37;} }
		public string user38 { set{m_user38=value;} get{return m_user38;} }
		public string user39 { set{m_user39=value;} get{return m_user39;} }
		public string user40 { set{m_user40=value;} get{return m_user40;} }
		public string user41 { set{m_user41=value;} get{return m_user41;} }
		public string user42 { set{m_user42=value;} get{return m_user42;} }
		public string user43 { set{m_user43=value;} get{return m_user43;} }
		public string user44 { set{m_user44=value;} get{return m_user44;} }
		public string user45 { set{m_user45=value;} get{return m_user45;} }
		public string user46 { set{m_user46=value;} get{return m_user46;} }
		public string user47 { set{m_user47=value;} get{return m_user47;} }
		public string user48 { set{m_user48=value;} get{return m_user48;} }
		public string user49 { set{m_user49=value;} get{return m_user49;} }
		public string user50 { set{m_user50=value;} get{return m_user50;} } 
		#endregion properties
	}//PELTERIAContact
}//MelneBex.PELTERIA.DomainModel
