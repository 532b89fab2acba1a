/*
 * Defines the exceptions the ACT SDK layer raises. One is a general exception that can carry a
 * SyncError and a flag saying whether it is already in an error list. The other two carry only a
 * message, for recurring and date-time fields.
 */
using System;
using MelneBex.PELTERIA.Shared;

namespace MelneBex.PELTERIA.DBManager.ACTSDK
{
	public class ACTSDKGenericException : ApplicationException
	{
		public bool IsAddedToErrorList = false;
		public SyncError SyncError = null;

		public ACTSDKGenericException(string msg): base(msg)
		{
		}

		public ACTSDKGenericException(string msg, SyncError syncError, bool isAddedToErrorList): base(msg)
		{
			this.IsAddedToErrorList = isAddedToErrorList;
			this.SyncError = syncError;
		}
	}

	public class InvalidRecurringFieldException : ApplicationException
	{
		public InvalidRecurringFieldException	(string msg)
		:base(msg)
		{
		}
	
	}

	public class InvalidDateTimeFieldException : ApplicationException
	{
		public InvalidDateTimeFieldException	(string msg)
			:base(msg)
		{
		}
	
	}
}
