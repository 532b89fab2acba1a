/*
 * Event arguments that carry the updated subject's name and, if given, its new data. With the
 * one-argument constructor, Data stays null.
 */
using System;

namespace MelneBex.PELTERIA.Controllers
{
    public class ControllerDataUpdatedArgs : System.EventArgs
    {
        public string SubjectName = "";
        public object Data = null;

        public ControllerDataUpdatedArgs(string subjectName)
        {
            SubjectName = subjectName;
        }

        public ControllerDataUpdatedArgs(string subjectName,object data)
        {
            SubjectName = subjectName;
            Data = data;
        }
    }
}
