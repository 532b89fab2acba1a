using System;
using System.Collections;
using System.Xml.Serialization;
using MelneBex.PELTERIA.Shared;
using Newtonsoft.Json;

namespace MelneBex.PELTERIA.DomainModel
{

	#region Notes

    /// <summary>
	/// IMPORTANT: The MelneBex Activity Sync XML schema is used for communication between server and handheld.
	/// It doesn't use the Microsoft Handheld Activity object, and the 2 objects are quite different as a result.
	/// For example, createdDate and modifiedDate are stored as attributes for a MelneBex Activity, but as
	/// elements for Microsoft Handheld Activity (for /exchange sync using Microsoft Handheld Activity).
	/// </summary>
	
	#endregion

	public class PELTERIAActivity : PELTERIAEntity
	{
		// For Handheld Exchange Sync
		private string m_regarding = null;
		private string m_details = null;
		private string m_type = null;
		private int m_durationMins = 0;
		private bool m_timeless = false;
		private System.DateTime[] m_exceptions = new System.DateTime[0];  // empty array list to ensure we never end up with a null (as it is not always serialized into the output XML).
		private string[] m_cid = null;
		private bool m_cleared = false;
		private bool m_alarmOn = false;
		private bool m_public = false;
		private string m_priority = null;
		private int m_leadTimeMins = 0;
		private string m_location = null;
		private string m_recurring = null;
		private int m_frequency = 1; // set the frequency to 1 - which means every day/week/month
		private string m_scheduledFor = null;
		private string m_scheduledBy = null;
		private string m_dow = null;
		private string m_dom = null;
		private string m_wom = null;
		private string m_moy = null;

		/// <summary>
		/// XmlSerializer needs a parameterless constructor to create instances.
		/// </summary>
		public PELTERIAActivity()
		{
		}

		public PELTERIAActivity(Hashtable ht) : base(ht)
		{
			// This runs after the base constructor has loaded the table, so the details entry is
			// already present.
			ProcessRTFField(FieldMap.AFN_Details, true);
		}

		#region Public Properties

		public string regarding
		{
			get { return m_regarding; }
			set { m_regarding = value; }
		}

		public string details
		{
			get { return m_details; }
			set
			{
				m_details = value;
			}
		}

		public string type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		public int durationMins
		{
			get { return m_durationMins; }
			set { m_durationMins = value; }
		}

		/// <summary>
		/// XmlSerializer and Newtonsoft.Json both honour ShouldSerialize{Property}. Only an exact,
		/// case-sensitive "D" leaves the member out; any other value, including null, keeps it.
		/// </summary>
		public bool ShouldSerializedurationMins()
		{
			if (UpdateType == "D")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public int leadTimeMins
		{
			get { return m_leadTimeMins; }
			set { m_leadTimeMins = value; }
		}

		public bool ShouldSerializeleadTimeMins()
		{
			if (UpdateType == "D")
			{
				return false;
			}
			else
			{
				return true;
			}
		}
        


		public int frequency
        {
			get { return m_frequency; }
			set { m_frequency = value; }
		}
        
        public bool ShouldSerializefrequency()
        {
            if (UpdateType == "D")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
		
		public string[] contactList
		{
			get { return m_cid; }
			set { m_cid = value; }
		}

		public bool ShouldSerializeexceptions()
		{
			//  Remove recurrence info!
			if (UpdateType == "D")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public System.DateTime[] exceptions
		{
			get { return m_exceptions; }
			set { m_exceptions = value; }
		}

		public bool timeless
		{
			get { return m_timeless; }
			set { m_timeless = value; }
		}

		public bool ShouldSerializetimeless()
		{
			if (UpdateType == "D")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public bool alarmOn
		{
			get { return m_alarmOn; }
			set { m_alarmOn = value; }
		}

		public bool ShouldSerializealarmOn()
		{
			if (UpdateType == "D")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public bool cleared
		{
			get { return m_cleared; }
			set { m_cleared = value; }
		}

		public bool ShouldSerializecleared()
		{
			if (UpdateType == "D")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		//
		// Named Public (serialized as "public") to avoid a clash with another
		// object that has a Public property of its own with a different case,
		// which Newtonsoft would otherwise serialize one into the other.
		//
		[JsonProperty("public")]
		public bool Public
		{
			get { return m_public; }
			set { m_public = value; }
		}

		/// <summary>
		/// The method name has to follow the C# property name Public, not the JSON name, for the
		/// serializers to find it.
		/// </summary>
		public bool ShouldSerializePublic()
		{
			if (UpdateType == "D")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public string priority
		{
			get { return m_priority; }
			set { m_priority = value; }
		}

		public string location
		{
			get { return m_location; }
			set { m_location = value; }
		}

		public string recurring
		{
			get { return m_recurring; }
			set { m_recurring = value; }
		}

		public string scheduledFor
		{
			get { return m_scheduledFor; }
			set { m_scheduledFor = value; }
		}

		public string scheduledBy
		{
			get { return m_scheduledBy; }
			set { m_scheduledBy = value; }
		}

		public string dayOfWeek
		{
			get { return m_dow; }
			set { m_dow = value; }
		}

		public string weekOfMonth
		{
			get { return m_wom; }
			set { m_wom = value; }
		}

		public string dayOfMonth
		{
			get { return m_dom; }
			set { m_dom = value; }
		}

		public string monthOfYear
		{
			get { return m_moy; }
			set { m_moy = value; }
		}

		public DateTime startTime
		{
			get
			{
				// A missing start time returns the placeholder instead of throwing.
				if (getValue(FieldMap.AFN_StartTime) == null)
				{
					return DBConstants.PLACEHOLDER_DATETIME;
				}
				else
				{
					// ToUniversalTime treats a value of Unspecified kind as local time and shifts
					// it by the local offset.
					return (Convert.ToDateTime(getValue(FieldMap.AFN_StartTime)).ToUniversalTime());
				}
			}
			set
			{
				put(FieldMap.AFN_StartTime, value);
			}
		}

		/// <summary>
		/// The type is nullable, but the getter never returns null: a null or missing value comes
		/// back as the placeholder.
		/// </summary>
		public DateTime? endTime
		{
			get
			{
				if (getValue(FieldMap.AFN_EndTime) == null)
				{
					return DBConstants.PLACEHOLDER_DATETIME;
				}
				else
				{
					return (Convert.ToDateTime(getValue(FieldMap.AFN_EndTime)).ToUniversalTime());
				}
			}
			set
			{
				put(FieldMap.AFN_EndTime, value);
			}
		}

		public bool ShouldSerializeendTime()
		{
			DateTime endTimeAsDateTime = Convert.ToDateTime(endTime);
			int year = endTimeAsDateTime.Year;
			// The end time is left out only when its year is 1. Whether a missing end time is left
			// out therefore depends on PLACEHOLDER_DATETIME falling in year 1.
			if (year == 1)
				return false;

			return true;
		}

	
		#endregion

	}
}
