namespace SyraZo.Internal
{
	/// <summary>
	/// Define watchface
	/// </summary>
	internal abstract class Watchface
	{
		/// <summary>
		/// Get all of defined motors
		/// </summary>
		public abstract Motor[] Motors { get; }
	}
}
