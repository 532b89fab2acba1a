// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.StandIn;
using Act.Framework.Users;
using Act.Shared.Collections;

namespace Act.Framework.CalendarDelegates
{
    public enum CalendarAccessLevel
    {
        Read,
        Edit,
        Supervise
    }

    /// <summary>A user who gave another user access to his calendar. ContactId is the grantor's (user and contact) ID.</summary>
    public class CalendarDelegateGrantor
    {
        internal CalendarDelegateGrantor(Guid contactId, string userLogOn, CalendarAccessLevel level)
        {
            ContactId = contactId;
            UserLogOn = userLogOn;
            CalendarAccessLevel = level;
        }

        public Guid ContactId { get; private set; }
        public string UserLogOn { get; private set; }
        public CalendarAccessLevel CalendarAccessLevel { get; private set; }
    }

    public class GrantorList : EntityBindingList<CalendarDelegateGrantor>
    {
        public GrantorList() { }

        internal GrantorList(IEnumerable<CalendarDelegateGrantor> grantors) : base(grantors) { }
    }

    public class CalendarDelegateManager
    {
        readonly ActFramework fw;

        internal CalendarDelegateManager(ActFramework fw) { this.fw = fw; }

        /// <summary>The users whose calendars the grantee (null: the logged-on user) may use, with at least the given
        /// level (null: any). A user supervises his own calendar, so he is in his own list.</summary>
        public GrantorList UsersDelegationGrantorList(User grantee, CalendarAccessLevel? minimumLevel)
        {
            Session s = fw.Session;
            DbFile d = s.Data;
            Guid id = grantee == null ? s.UserId : grantee.ID;
            var result = new List<CalendarDelegateGrantor>();
            foreach (UserRec u in d.Users)
            {
                CalendarAccessLevel? level = u.Id == id ? CalendarAccessLevel.Supervise : (CalendarAccessLevel?)null;
                foreach (GrantRec g in d.CalendarGrants.Where(g => g.Grantor == u.Id && g.Grantee == id))
                {
                    var l = (CalendarAccessLevel)Enum.Parse(typeof(CalendarAccessLevel), g.Level, true);
                    if (level == null || l > level) level = l;
                }
                if (level != null && (minimumLevel == null || level >= minimumLevel))
                    result.Add(new CalendarDelegateGrantor(u.Id, u.Logon, level.Value));
            }
            return new GrantorList(result);
        }
    }
}
