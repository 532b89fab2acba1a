// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using Act.Framework.StandIn;

namespace Act.Framework.MutableEntities
{
    /// <summary>The fields of a record: Fields["TBL_CONTACT.FIRSTNAME", true] by real name, Fields["First Name"] by display name.</summary>
    public class FieldCollection
    {
        internal readonly MutableEntity owner;

        internal FieldCollection(MutableEntity owner) { this.owner = owner; }

        public object this[string name, bool realName]
        {
            get { return owner.GetFieldValue(owner.Column(name, realName)); }
            set { owner.SetFieldValue(owner.Column(name, realName), value); }
        }

        public object this[string name]
        {
            get { return owner.GetFieldValue(Find(name)); }
            set { owner.SetFieldValue(Find(name), value); }
        }

        ColumnDef Find(string name)
        {
            return Schema.TryFind(owner.session.Data, owner.table, name, false) ?? owner.Column(name, true);
        }
    }
}
