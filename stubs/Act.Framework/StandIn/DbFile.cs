// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
// The JSON shape of one ACT! database (the .pad file itself).
using System;
using System.Collections.Generic;

namespace Act.Framework.StandIn
{
    internal sealed class DbFile
    {
        public string About = "An ACT! database kept by the project's ACT! SDK stand-in (stubs/Act.Framework).";
        public string Name;
        public string Culture = "en-US";
        public LockRec Lock;
        public List<ColumnDef> CustomFields = new List<ColumnDef>();
        public List<UserRec> Users = new List<UserRec>();
        public List<GrantRec> CalendarGrants = new List<GrantRec>();
        public List<TypeRec> ActivityTypes = new List<TypeRec>();
        public List<TypeRec> Priorities = new List<TypeRec>();
        public List<TypeRec> HistoryTypes = new List<TypeRec>();
        public List<ProcessRec> Processes = new List<ProcessRec>();
        public List<Rec> Products = new List<Rec>();
        public List<Rec> Contacts = new List<Rec>();
        public List<Rec> SecondaryContacts = new List<Rec>();
        public List<Rec> Groups = new List<Rec>();
        public List<Rec> Activities = new List<Rec>();
        public List<Rec> Notes = new List<Rec>();
        public List<Rec> Histories = new List<Rec>();
        public List<Rec> Opportunities = new List<Rec>();
        public List<Rec> OpportunityProducts = new List<Rec>();

        internal List<Rec> List(string table)
        {
            switch (table)
            {
                case Schema.Contact: return Contacts;
                case Schema.Group: return Groups;
                case Schema.Activity: return Activities;
                case Schema.Note: return Notes;
                case Schema.History: return Histories;
                case Schema.Opportunity: return Opportunities;
                case Schema.OpportunityProduct: return OpportunityProducts;
                case Schema.Product: return Products;
            }
            throw new ArgumentException("Unknown table " + table);
        }

        internal void Normalize()
        {
            foreach (var list in new[] { Products, Contacts, SecondaryContacts, Groups, Activities, Notes, Histories, Opportunities, OpportunityProducts })
                foreach (var r in list)
                {
                    r.Fields = new Dictionary<string, object>(r.Fields ?? new Dictionary<string, object>(), StringComparer.OrdinalIgnoreCase);
                    if (r.Contacts == null) r.Contacts = new List<Guid>();
                }
        }
    }

    /// <summary>One record: its id, its column values (JSON primitives), its parent and linked contacts.</summary>
    internal sealed class Rec
    {
        public Guid Id;
        public Guid? Parent;
        public Dictionary<string, object> Fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public List<Guid> Contacts = new List<Guid>();

        internal Rec Clone()
        {
            return new Rec { Id = Id, Parent = Parent, Fields = new Dictionary<string, object>(Fields, StringComparer.OrdinalIgnoreCase), Contacts = new List<Guid>(Contacts) };
        }

        internal object Get(string column)
        {
            object v;
            return Fields.TryGetValue(column, out v) ? v : null;
        }
    }

    internal sealed class UserRec
    {
        public Guid Id;          // the same id as the user's own contact record ("my record")
        public string Logon;
        public string Password;
        public string Role;      // Administrator, Manager, Standard, Restricted, Browse
        public string Status;    // Enabled or Disabled
    }

    internal sealed class GrantRec
    {
        public Guid Grantor;
        public Guid Grantee;
        public string Level;
    }

    internal sealed class TypeRec
    {
        public int Id;
        public string Name;
        public bool Active = true;
    }

    internal sealed class ProcessRec
    {
        public Guid Id;
        public string Name;
        public string Description;
        public bool Active = true;
        public List<StageRec> Stages = new List<StageRec>();
    }

    internal sealed class StageRec
    {
        public Guid Id;
        public string Name;
        public string Description;
        public int Number;
        public int Probability;
    }

    internal sealed class LockRec
    {
        public string Host;
        public string UserName;
        public string Reason;
    }
}
