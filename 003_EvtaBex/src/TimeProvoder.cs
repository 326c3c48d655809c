/*
 * Supplies one city's time from its CityTimeInfo, or the device's local time when that info is
 * null.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
	class TimeProvoder : IDordarioTimeProvider
	{
		readonly SyraZo.City mCity;

		public TimeProvoder(City city)
		{
			mCity = city.Clone;
		}

		public DateTime GetTime()
		{
			if (mCity.CityTimeInfo != null)
			{
				return mCity.CityTimeInfo.DateTime;
			}

			return DateTime.Now;
		}
	}
}
