// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using Act.Framework.StandIn;

namespace Act.Framework.Entities
{
    /// <summary>A record of the database, known by its ID.</summary>
    public abstract class Entity
    {
        internal Rec rec;

        internal Entity(Rec rec) { this.rec = rec; }

        public Guid ID { get { return rec.Id; } }
    }
}
