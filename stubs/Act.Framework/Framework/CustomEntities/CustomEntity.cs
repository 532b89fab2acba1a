// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using Act.Framework.MutableEntities;
using Act.Framework.StandIn;
using Act.Shared.Collections;

namespace Act.Framework.CustomEntities
{
    /// <summary>A record kept under another one (an opportunity's product lines).</summary>
    public abstract class CustomEntity : MutableEntity
    {
        internal CustomEntity(Session session, string table, Rec rec, bool isNew) : base(session, table, rec, isNew) { }
    }

    public class CustomEntityList<T> : EntityBindingList<T> where T : CustomEntity
    {
        public CustomEntityList() { }

        internal CustomEntityList(IEnumerable<T> items) : base(items) { }
    }

    /// <summary>Makes new records of a kind kept under another record.</summary>
    public class CustomSubEntityManager<T> where T : CustomEntity
    {
        readonly Func<T> create;

        internal CustomSubEntityManager(Func<T> create) { this.create = create; }

        /// <summary>A new record, added to the database by its Update() once attached to its owner.</summary>
        public T CreateCustomEntity() { return create(); }
    }
}
