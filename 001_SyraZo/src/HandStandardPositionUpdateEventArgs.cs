/*
 * Event payload with a single flag that defaults to false when unset.
 */
using System;
namespace SyraZo
{
	public class HandStandardPositionUpdateEventArgs : EventArgs
	{
		public bool IsHandOnStandardPosition;
	}
}
