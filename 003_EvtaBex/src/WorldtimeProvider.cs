/*
 * Supplies the watch's world time. It uses WTCityTimeInfo from a ConnectingWatch or
 * RegisteredWatch, and falls back to the device's local time when the watch is null, of another
 * type or has no such info.
 */
using DORDARIO_UI_Kit;
using System;

namespace EvtaBex
{
	class WorldtimeProvider : IDordarioTimeProvider
	{
		readonly IWatchProvider mWatchPovider;

		public WorldtimeProvider(IWatchProvider watchPovider)
		{
			mWatchPovider = watchPovider;
		}

		public DateTime GetTime()
		{
			SyraZo.IWatch watch = mWatchPovider.GetWatch();
			SyraZo.CityTimeInfo cityTimeInfo = null;
			if (watch is SyraZo.ConnectingWatch)
			{
				cityTimeInfo = ((SyraZo.ConnectingWatch)watch).WTCityTimeInfo;
			}
			else if (watch is SyraZo.RegisteredWatch)
			{
				cityTimeInfo = ((SyraZo.RegisteredWatch)watch).WTCityTimeInfo;
			}
			if (cityTimeInfo != null)
			{
				return cityTimeInfo.DateTime;
			}
			return DateTime.Now;
		}
	}
}
