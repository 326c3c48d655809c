/*
 * Event payload holding a single WatchConstants.GattResult value.
 */
using System;
namespace SyraZo
{
	public class WriteHandSetResponseEventArgs : EventArgs
	{
		public WatchConstants.GattResult Result;
	}
}
