using System;
using Newtonsoft.Json;

namespace MelneBex.PELTERIA.DomainModel
{
	/// <summary>
	/// Base of the domain objects: an identifier and disposal. Dispose() runs Dispose(true) once only,
	/// so an override may call base.Dispose() again safely.
	/// </summary>
	public abstract class DomainObject : IDisposable
	{
		private string m_id = "";
		private bool m_disposed = false;

		/// <summary>
		/// Virtual, and ID reads and writes through it, so both names follow any override.
		/// </summary>
		public virtual string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		/// <summary>
		/// The same identifier as id.
		/// </summary>
		[JsonIgnore]
		public string ID
		{
			get { return id; }
			set { id = value; }
		}

		public void Dispose()
		{
			if (m_disposed)
				return;
			// Set before Dispose(true) so an override that calls base.Dispose() re-enters, finds
			// the flag set and returns instead of recursing.
			m_disposed = true;
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
