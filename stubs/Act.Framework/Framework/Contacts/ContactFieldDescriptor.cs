// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;

namespace Act.Framework.Contacts
{
    /// <summary>A field of the contact table (TBL_CONTACT).</summary>
    public class ContactFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal ContactFieldDescriptor(ColumnDef def) : base(def) { }
    }
}
