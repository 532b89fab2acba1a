/*
 * Represents a named group with a description and an optional list of subgroups, compared by the
 * id inherited from DomainObject.
 */
using System;
using System.Collections;

namespace MelneBex.PELTERIA.DomainModel
{
	public class PELTERIAGroup : DomainObject
	{
        #region Variable Fields

        private ArrayList m_subGroupsList;
        private String	  m_groupName  = "";
		private String	  m_description	= "";

		#endregion

		#region Constructors

		public PELTERIAGroup()
		{
		}
        #endregion

        #region Protected Methods
        /// <summary>
        /// Drops the subgroup list reference when disposing, then calls the base parameterless
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_subGroupsList = null;
            }
            base.Dispose();
        }
        #endregion

        #region Public Properties

        public String Name
		{
			get { return this.m_groupName; }
			set	{ this.m_groupName = value; }
		}

		public String Description
		{
			get { return this.m_description; }
			set	{ this.m_description = value; }
		}

        public ArrayList SubGroupList
        {
            get { return this.m_subGroupsList; }
            set { this.m_subGroupsList = value; }
        }
        #endregion

        #region public overrides
        /// <summary>
        /// String conversion shows the group name.
        /// </summary>
        public override String ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// A null or non-group argument gives false, the latter through the caught cast exception.
        /// Otherwise groups are equal when their id values are equal, whatever their names.
        /// </summary>
        public override bool Equals(Object oPELTERIAGroup)
        {
            if (oPELTERIAGroup == null)
                return false;
            try
            {
                PELTERIAGroup hPELTERIAGroup = (PELTERIAGroup)oPELTERIAGroup;
                
                if (this.id.Equals(hPELTERIAGroup.id))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {

                System.Diagnostics.Debug.WriteLine("PELTERIAGroup:Equals error - " + ex.Message);
                return false;

            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
