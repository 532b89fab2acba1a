// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
namespace Act.Framework.Fields
{
    public enum FieldDataType
    {
        Character, Memo, Number, Decimal, Currency, Date, DateTime, YesNo, Phone, Email, URL, User, Guid
    }
}
