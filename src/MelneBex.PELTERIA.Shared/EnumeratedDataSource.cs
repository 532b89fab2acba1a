namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// One item of a combo box list: the value kept (an enum value, a number of days, minutes...) and the text shown.
	/// </summary>
	public class EnumeratedDataSource
	{
		private int m_enumValue;
		private string m_data;

		/// <summary>
		/// Both values are set only here and never change afterwards.
		/// </summary>
		public EnumeratedDataSource(int enumValue, string data)
		{
			m_enumValue = enumValue;
			m_data = data;
		}

		public int EnumValue
		{
			get { return m_enumValue; }
		}

		public string Data
		{
			get { return m_data; }
		}
	}
}
