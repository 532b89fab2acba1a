using System;
using System.ServiceProcess;
using MelneBex.PELTERIA.SyncEngine;

namespace MelneBex.PELTERIA.Service
{
	/// <summary>
	/// The sync engine service (the console controls it by the name PELTERIA7Service): one process running
	/// the sync manager, the data sender (they share statics) and the daily summary.
	/// </summary>
	public class PELTERIA7Service : ServiceBase
	{
		public PELTERIA7Service()
		{
			ServiceName = "PELTERIA7Service";
		}

		protected override void OnStart(string[] args)
		{
			SyncManager.GetInstance().Start();
			PELTERIADataSender.GetInstance().Start();
			PELTERIADailySummary.GetInstance().Start();
		}

		public static void Main()
		{
			ServiceBase.Run(new PELTERIA7Service());
		}
	}
}
