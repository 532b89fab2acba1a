using System;
using System.Xml.Serialization;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// A note/history type of an ACT! database; two types are the same type when their ids match.
	/// </summary>
	public class PELTERIANoteHistoryType
	{
		string m_Name = "";
		int m_TypeId = 0;
		bool m_IsActive = true;
		/// <summary>
		/// The ids IsDefaultType treats as default. Only 0 is listed, so any other id counts as
		/// custom.
		/// </summary>
		int[] DefaultNHTypesArray = new int[] { 0 };  // Default note/history type (note)

		public PELTERIANoteHistoryType() { }

		public String name
		{
			get { return this.m_Name; }
			set { this.m_Name = value; }
		}

		public int id
		{
			get { return this.m_TypeId; }
			set { this.m_TypeId = value; }
		}

		[XmlAttribute]
		public bool active
		{
			get { return this.m_IsActive; }
			set { this.m_IsActive = value; }
		}

		public override string ToString()
		{
			return name;
		}

		public override bool Equals(object searchType)
		{
			PELTERIANoteHistoryType other = searchType as PELTERIANoteHistoryType;
			return other != null && other.id == this.id;
		}

		/// <summary>
		/// The hash is the id, matching Equals, which compares ids only. Two types with the same id
		/// but different names or active flags are equal.
		/// </summary>
		public override int GetHashCode()
		{
			return m_TypeId;
		}

		/// <summary>
		/// Tells default note/history types from custom ones.
		/// </summary>
		public bool IsDefaultType(int typeId)
		{
			return Array.IndexOf(DefaultNHTypesArray, typeId) >= 0;
		}
	}
}
