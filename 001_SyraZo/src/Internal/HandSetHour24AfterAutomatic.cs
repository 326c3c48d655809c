namespace SyraZo.Internal
{
	/// <summary>
	/// Holding the step when setting a 24 hour hand after automatic hand set
	/// </summary>
	internal class HandSetHour24AfterAutomatic
	{
		/// <summary>
		/// The step for AM and the step for PM on a 24-hour hand after an automatic hand set.
		/// </summary>
		internal int AmStep;
		internal int PmStep;
	}
}
