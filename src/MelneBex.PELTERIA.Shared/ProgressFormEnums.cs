namespace MelneBex.PELTERIA.Shared
{
	/// <summary>
	/// Which notification labels a progress form shows.
	/// </summary>
	public enum LayoutType
	{
		Standard,
		OneLabel,
		TwoLabels
	}

	/// <summary>
	/// Shape a TimelessProgressBar draws: circle outlines, or filled circles.
	/// </summary>
	public enum ElementStyle
	{
		Circle,
		/// <summary>
		/// Filled fills every shape, the highlighted one in ForeColor and the rest in a lighter
		/// tint; Circle fills only the highlighted one.
		/// </summary>
		Filled
	}
}
