// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
namespace Act.Framework.Activities
{
    /// <summary>An activity priority (High, Medium, Low ...).</summary>
    public class Priority
    {
        internal Priority(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; private set; }
        public string Name { get; private set; }

        public override string ToString() { return Name; }
    }

    public enum RecurrenceType
    {
        None, Daily, Weekly, Monthly, Yearly
    }
}
