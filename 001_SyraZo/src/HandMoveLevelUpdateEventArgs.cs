/*
 * Event payload carrying one HandMoveLevel value in a public field.
 */
using System;
namespace SyraZo
{
	public class HandMoveLevelUpdateEventArgs : EventArgs
	{
		public HandMoveLevel HandMoveLevel;
	}
}
