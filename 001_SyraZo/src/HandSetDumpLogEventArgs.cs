/*
 * Event payload carrying one log string; it stays null unless set.
 */
using System;
namespace SyraZo
{
	public class HandSetDumpLogEventArgs : EventArgs
	{
		public string Log;
	}
}
