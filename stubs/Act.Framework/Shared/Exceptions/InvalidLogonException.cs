// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;

namespace Act.Shared.Exceptions
{
    /// <summary>Thrown by ActFramework.LogOn for an unknown user, a wrong password or an inactive user.</summary>
    public class InvalidLogonException : Exception
    {
        public InvalidLogonException(string message) : base(message) { }
    }
}
