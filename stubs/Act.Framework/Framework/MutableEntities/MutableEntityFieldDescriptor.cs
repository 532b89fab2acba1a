// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Fields;
using Act.Framework.Groups;
using Act.Framework.StandIn;

namespace Act.Framework.MutableEntities
{
    /// <summary>Describes one field (table, column, display name, type) and reads/writes it on a record.</summary>
    public class MutableEntityFieldDescriptor : PropertyDescriptor
    {
        internal readonly ColumnDef def;

        internal MutableEntityFieldDescriptor(ColumnDef def) : base(def.RealName, null) { this.def = def; }

        internal static MutableEntityFieldDescriptor For(ColumnDef def)
        {
            if (def.Table == Schema.Contact) return new ContactFieldDescriptor(def);
            if (def.Table == Schema.Group) return new GroupFieldDescriptor(def);
            return new MutableEntityFieldDescriptor(def);
        }

        public string TableName { get { return def.Table; } }
        public string ColumnName { get { return def.Column; } }
        /// <summary>"TABLE.COLUMN"</summary>
        public string RealName { get { return def.RealName; } }
        public override string DisplayName { get { return def.Display; } }
        public FieldDataType FieldType { get { return def.Type; } }
        public int Length { get { return def.Length; } }
        public bool IsCustomField { get { return def.Custom; } }
        public string[] DropDownItems { get { return def.DropDown ?? new string[0]; } }
        public bool IsLimitToList { get { return def.LimitToList; } }

        public override Type ComponentType { get { return typeof(MutableEntity); } }
        public override bool IsReadOnly { get { return def.ReadOnly; } }
        public override Type PropertyType { get { return Schema.ClrType(def.Type); } }
        public override bool CanResetValue(object component) { return false; }
        public override object GetValue(object component) { return ((MutableEntity)component).GetFieldValue(def); }
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value) { ((MutableEntity)component).SetFieldValue(def, value); }
        public override bool ShouldSerializeValue(object component) { return false; }
    }
}
