using System;
using System.Collections;

namespace MelneBex.PELTERIA.Shared.Resources
{
	/// <summary>
	/// Builds the lists (ArrayList of EnumeratedDataSource: EnumValue kept, Data shown) that the
	/// console's combo boxes bind to, and the texts of an unmapped field.
	/// </summary>
	public sealed class ResourceUtils
	{
		private ResourceUtils()
		{}

		/// <summary>Shown (and stored as DB name) for a handheld field mapped to no ACT! field.</summary>
		public static string getDoNotMapString()
		{
			return "(Do not map)";
		}

		/// <summary>How older settings and field-map files wrote an unmapped field.</summary>
		public static string getDoNotMapOldString()
		{
			return "Do not map";
		}

		public static ArrayList createScheduledForList()
		{
			ArrayList list = new ArrayList();
			// Items appear in the order added, and the stored value is the enum's int; NextXXXDays
			// is not offered.
			add(list, (int)SyncActivitiesFor.TheUser, "Scheduled for the user");
			add(list, (int)SyncActivitiesFor.UserAndGroups, "Scheduled for the user and the synced groups");
			add(list, (int)SyncActivitiesFor.AllActivities, "All activities of the synced contacts");
			return list;
		}

		public static ArrayList createActivityStartingList()
		{
			ArrayList list = new ArrayList();
			// NoStart and TwelveMonths are not offered.
			add(list, (int)SyncStartBefore.OneWeek, "One week ago");
			add(list, (int)SyncStartBefore.OneMonth, "One month ago");
			add(list, (int)SyncStartBefore.TwoMonths, "Two months ago");
			add(list, (int)SyncStartBefore.SixMonths, "Six months ago");
			return list;
		}

		public static ArrayList createActivityEndingList()
		{
			ArrayList list = new ArrayList();
			// Immediately and NextSixMonths are not offered.
			add(list, (int)SyncEndAfter.Yesterday, "Yesterday");
			add(list, (int)SyncEndAfter.Today, "Today");
			add(list, (int)SyncEndAfter.Tomorrow, "Tomorrow");
			add(list, (int)SyncEndAfter.OneWeek, "In one week");
			add(list, (int)SyncEndAfter.TwoWeeks, "In two weeks");
			add(list, (int)SyncEndAfter.OneMonth, "In one month");
			add(list, (int)SyncEndAfter.ThreeMonth, "In three months");
			add(list, (int)SyncEndAfter.SixMonth, "In six months");
			return list;
		}

		public static ArrayList createNoHToSyncList()
		{
			ArrayList list = new ArrayList();
			// All comes first and None last; the PerYear values and Zero are not offered.
			add(list, (int)NumberHToSync.ALLH, "All histories");
			NumberHToSync[] recent = { NumberHToSync.Recent1, NumberHToSync.Recent2, NumberHToSync.Recent3, NumberHToSync.Recent4,
				NumberHToSync.Recent5, NumberHToSync.Recent10, NumberHToSync.Recent15, NumberHToSync.Recent20 };
			foreach (NumberHToSync number in recent)
				add(list, (int)number, String.Format("Most recent {0}", GlobalUtils.getHNumberAsInt(number)));
			add(list, (int)NumberHToSync.None, "None");
			return list;
		}

		public static ArrayList createNoNToSyncList()
		{
			ArrayList list = new ArrayList();
			add(list, (int)NumberNToSync.ALLN, "All notes");
			NumberNToSync[] recent = { NumberNToSync.Recent1, NumberNToSync.Recent2, NumberNToSync.Recent3, NumberNToSync.Recent4,
				NumberNToSync.Recent5, NumberNToSync.Recent10, NumberNToSync.Recent15, NumberNToSync.Recent20 };
			foreach (NumberNToSync number in recent)
				add(list, (int)number, String.Format("Most recent {0}", GlobalUtils.getNNumberAsInt(number)));
			add(list, (int)NumberNToSync.None, "None");
			return list;
		}

		/// <summary>Auto-sync intervals; the value is in minutes, 0 means no sync.</summary>
		public static ArrayList createSyncingIntervalsList()
		{
			ArrayList list = new ArrayList();
			// A key missing from ResourceStrings gives null text for that item.
			add(list, 0, ResourceMgr.getResourceString("sync.interval.nosync"));
			add(list, 15, ResourceMgr.getResourceString("sync.interval.15min"));
			add(list, 30, ResourceMgr.getResourceString("sync.interval.30min"));
			add(list, 60, ResourceMgr.getResourceString("sync.interval.1hour"));
			// Values are minutes: 6 hours is 360, 12 hours 720, 24 hours 1440.
			add(list, 360, ResourceMgr.getResourceString("sync.interval.6hour"));
			add(list, 720, ResourceMgr.getResourceString("sync.interval.12hour"));
			add(list, 1440, ResourceMgr.getResourceString("sync.interval.24hour"));
			return list;
		}

		/// <summary>Servers a first user can register with; the value is the list index.</summary>
		public static ArrayList createSyncServersList()
		{
			ArrayList list = new ArrayList();
			// The value equals the position, so adding a server in the middle renumbers the ones
			// after it.
			add(list, 0, "PELTERIA server");
			add(list, 1, "Other server");
			return list;
		}

		/// <summary>SMTP authentication modes, in the order of their enum values.</summary>
		public static ArrayList createSMTPAuthenticationModesList()
		{
			ArrayList list = new ArrayList();
			// These values must stay equal to SMTPAuthenticationMode: 0 None, 1 PlainText, 2 Ntlm.
			add(list, 0, "None");
			add(list, 1, "Plain text");
			add(list, 2, "NTLM");
			return list;
		}

		/// <summary>Status alert frequencies; the value is the number of days.</summary>
		public static ArrayList createStatusAlertsFrequencyList()
		{
			ArrayList list = new ArrayList();
			// GetValues returns the frequencies in ascending value order, so the list runs from
			// OneDay up; the stored value is days, not the enum.
			foreach (StatusAlertsFrequency frequency in Enum.GetValues(typeof(StatusAlertsFrequency)))
			{
				int days = GlobalUtils.getStatusAlertFrequencyAsInt(frequency);
				add(list, days, days == 1 ? "Every day" : String.Format("Every {0} days", days));
			}
			return list;
		}

		/// <summary>Hours of the day a status alert may be sent at; the value is the hour (0-23).</summary>
		public static ArrayList createTimeStatusAlertsList()
		{
			ArrayList list = new ArrayList();
			for (int hour = 0; hour < 24; hour++)
				add(list, hour, new DateTime(2000, 1, 1, hour, 0, 0).ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture));
			return list;
		}

		/// <summary>How often the engine looks for records deleted in ACT!; the value is the CheckForDeleted value.</summary>
		public static ArrayList createCheckForDeletedList()
		{
			ArrayList list = new ArrayList();
			// The position is the stored value, so the order must not change.
			add(list, 0, "Every sync");
			add(list, 1, "First sync only");
			add(list, 2, "Daily");
			add(list, 3, "Weekly");
			add(list, 4, "Every two weeks");
			add(list, 5, "Never");
			return list;
		}

		/// <summary>Seconds the console waits between looks at the stopping sync service before starting it again.</summary>
		public static ArrayList createRestartAfterList()
		{
			ArrayList list = new ArrayList();
			// 0 is offered for no wait between looks.
			foreach (int seconds in new int[] { 0, 5, 10, 30, 60 })
				add(list, seconds, String.Format("{0} seconds", seconds));
			return list;
		}

		private static void add(ArrayList list, int enumValue, string data)
		{
			list.Add(new EnumeratedDataSource(enumValue, data));
		}
	}
}
