/*
 * Pairs one PELTERIAUser with a list of XML data items, and can drop that user's entry from the
 * shared SyncManager.UserSyncChunksTable, which is keyed by the user's PELTERIAUserName.
 */
using System;
using System.Collections;

using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.Shared.Exceptions;
using MelneBex.PELTERIA.DBManager;
using MelneBex.Logging;

namespace MelneBex.PELTERIA.SyncEngine
{
	public class DTOUserSyncChunk
	{
		public PELTERIAUser User;
		
		public ArrayList UserXmlDataList = new ArrayList();

		public DTOUserSyncChunk(PELTERIAUser pelteriaUser)
		{
			User = pelteriaUser;
		}

		public void RemoveUserSyncChunks()
		{
			// Contains is checked first, so a user with no entry leaves the table unchanged.
			if (SyncManager.UserSyncChunksTable.Contains(User.PELTERIAUserName))
			{
				SyncManager.UserSyncChunksTable.Remove(User.PELTERIAUserName);
			}
		}
	}
}
