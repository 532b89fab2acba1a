// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
namespace Act.Framework.ActivityTypes
{
    /// <summary>A kind of activity (Call, Meeting, To-do ...), kept in the database's list of activity types.</summary>
    public class ActivityType
    {
        internal ActivityType(int id, string name, bool isActive)
        {
            ID = id;
            Name = name;
            IsActive = isActive;
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        public bool IsActive { get; private set; }

        public override string ToString() { return Name; }
    }
}
