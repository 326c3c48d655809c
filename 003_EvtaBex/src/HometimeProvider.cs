/*
 * Supplies the watch's home time. It uses HTCityTimeInfo from a ConnectingWatch or
 * RegisteredWatch, and falls back to the device's local time when the watch is null, of another
 * type or has no such info.
 */
using DORDARIO_UI_Kit;
using System;

namespace EvtaBex
{
	class HometimeProvider : IDordarioTimeProvider
	{
		readonly IWatchProvider mWatchPovider;

		public HometimeProvider(IWatchProvider watchPovider)
		{
			mWatchPovider = watchPovider;
		}

		public DateTime GetTime()
		{
			SyraZo.IWatch watch = mWatchPovider.GetWatch();
			SyraZo.CityTimeInfo cityTimeInfo = null;
			if (watch is SyraZo.ConnectingWatch)
			{
				cityTimeInfo = ((SyraZo.ConnectingWatch)watch).HTCityTimeInfo;
			}
			else if (watch is SyraZo.RegisteredWatch)
			{
				cityTimeInfo = ((SyraZo.RegisteredWatch)watch).HTCityTimeInfo;
			}
			if (cityTimeInfo != null)
			{
				return cityTimeInfo.DateTime;
			}
			return DateTime.Now;
		}
	}
}
