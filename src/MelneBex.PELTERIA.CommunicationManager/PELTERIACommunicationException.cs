/*
 * Base exception for the communication errors here; wraps ApplicationException with a message.
 */
using System;

namespace MelneBex.PELTERIA.CommunicationManager
{
	public class PELTERIACommunicationException: System.ApplicationException
	{
		public PELTERIACommunicationException(string msg):base(msg)
		{
			
		}
	}
}
