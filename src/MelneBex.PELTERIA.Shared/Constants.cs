using System;

namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// Values shared by the console and the sync engine.
	/// </summary>
	public sealed class Constants
	{
		/// <summary>
		/// Names the mutex that keeps a single console running; also the default key of <see cref="Password"/>.
		/// </summary>
		public static readonly Guid HHCAPPStartMutexGuid = new Guid("6F1D2C47-8B3E-4A59-9C0D-1E2F3A4B5C6D");

		/// <summary>
		/// Set by the user wizard while the user being edited takes its settings from a profile.
		/// </summary>
		public static bool IsProfileUsed = false;

		/// <summary>
		/// Changing HHCAPPStartMutexGuid changes the mutex name, so consoles built with the old and
		/// new values would not block each other.
		/// </summary>
		private Constants()
		{}
	}
}
