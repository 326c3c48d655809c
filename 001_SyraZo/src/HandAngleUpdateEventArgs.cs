/*
 * Event payload carrying a HandAngle list; the field stays null unless set.
 */
using System;
using System.Collections.Generic;
namespace SyraZo
{
	public class HandAngleUpdateEventArgs : EventArgs
	{
		public List<HandAngle> HandAngleList;
	}
}
