/*
 * Holds the editing state of a world-time page. It reads the connected watch's city and history
 * once at construction and tracks the city being chosen. SendWorldtimeCity writes that city to the
 * watch, and Watch_OnWriteResponse finishes the send by updating the history and raising
 * WorldtimeCitySent. The subscription to OnWriteResponse lives only while a send is pending or
 * until Dispose. Pages read History as a list that RefreshHistory replaces rather than edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    // Model of WorldtimePage: the world-time city being set, the watch's original one, the
    // history of sent cities with favourites, and sending the city to the connected watch.
    internal class WorldtimePageModel : IDisposable
    {
        /// <summary>
        /// One row of the history; setting IsFavorite also reports the change to the watch, when
        /// there is one, by city number.
        /// </summary>
        public class HistoryEntry
        {
            readonly ConnectingWatch mWatch;
            bool mIsFavorite;

            public HistoryEntry(ConnectingWatch aWatch, City aCity, bool aFavorite)
            {
                mWatch = aWatch;
                City = aCity;
                mIsFavorite = aFavorite;
            }

            public City City { get; }

            public bool IsFavorite
            {
                get { return mIsFavorite; }
                set
                {
                    mIsFavorite = value;
                    mWatch?.UpdateWTCityHistoriesOnFavorite(City.CityNo, value);
                }
            }
        }

        ConnectingWatch mWatch;

        public event Action<WatchConstants.GattResult> WorldtimeCitySent;

        public City OriginalWTCity { get; }
        public City WTCity { get; private set; }
        public List<HistoryEntry> History { get; private set; } = new List<HistoryEntry>();
        public bool IsSending { get; private set; }
        /// <summary>
        /// Starts as Success, so callers see Success until a send has completed.
        /// </summary>
        public WatchConstants.GattResult LastResult { get; private set; } = WatchConstants.GattResult.Success;

        public WorldtimePageModel()
        {
            mWatch = BLEManager.Instance.ConnectingWatch;
            // With no connected watch, or a watch without a city, both OriginalWTCity and WTCity
            // stay null and SendWorldtimeCity does nothing.
            OriginalWTCity = mWatch?.WTCity?.Clone;
            WTCity = OriginalWTCity?.Clone;
            RefreshHistory();
        }

        /// <summary>
        /// Picking the watch's own city number restores the original, including its summer-time
        /// setting. Any other known number takes that city with Auto summer time, and an unknown
        /// number leaves WTCity as it was.
        /// </summary>
        public void SetWTCityNo(int aCityNo)
        {
            if (OriginalWTCity != null && aCityNo == OriginalWTCity.CityNo)
            {
                WTCity = OriginalWTCity.Clone;
                return;
            }
            var city = CityData.Instance.GetCity((uint)aCityNo);
            if (city != null)
            {
                WTCity = city.Clone;
                // A newly chosen city is sent with the automatic summer time, so it shows it.
                WTCity.DstSetting = CityConstants.DstSetting.Auto;
            }
        }

        /// <summary>
        /// History entries whose city number CityData cannot resolve are dropped. The new list
        /// replaces History, so a caller holding the old list keeps the old entries.
        /// </summary>
        public void RefreshHistory()
        {
            var list = new List<HistoryEntry>();
            if (mWatch != null)
            {
                foreach (var item in mWatch.WTCityHistories)
                {
                    var city = CityData.Instance.GetCity(item.CityNo);
                    if (city != null)
                    {
                        list.Add(new HistoryEntry(mWatch, city, item.Favorite));
                    }
                }
            }
            History = list;
        }

        public List<CityInfo> CreateCitiesForMapView()
        {
            // City number 0 is left out, the cities are ordered by number, and the time zone shown
            // is the standard one without summer time.
            return CityData.Instance.WTAppCityList
                .Where(city => city.CityNo != 0)
                .OrderBy(city => city.CityNo)
                .Select(city => new CityInfo
                {
                    Group = (int)city.WTGroupNo,
                    CityNo = (int)city.CityNo,
                    CityName = city.CityName,
                    Timezone = StandardTimeZone(city),
                    Latitude = city.Latitude,
                    Longitude = city.Longitude
                })
                .ToList();
        }

        // The virtual city of the city's standard time zone; with aNearest, the virtual city of
        // the closest zone when none matches.
        public City GetVirtualCity(City aCity, bool aNearest)
        {
            int tz = StandardTimeZone(aCity);
            var virtualCities = CityData.Instance.WTAppCityList
                .Where(city => CityUtils.GetCityType(city.CityNo) == CityConstants.CityType.WTAppVirtual)
                .ToList();
            var match = virtualCities.FirstOrDefault(city => StandardTimeZone(city) == tz);
            // If no virtual city shares the zone, the one with the smallest absolute zone
            // difference wins. For zone 5 with candidates at 4 and 6, OrderBy keeps list order, so
            // the earlier one is chosen. The result is null when there are no virtual cities, or
            // when there is no exact match and aNearest is false.
            if (match == null && aNearest)
            {
                match = virtualCities.OrderBy(city => Math.Abs(StandardTimeZone(city) - tz)).FirstOrDefault();
            }
            return match;
        }

        public void SendWorldtimeCity()
        {
            if (mWatch == null || WTCity == null || IsSending)
            {
                return;
            }
            // IsSending blocks a second send until the response arrives. The handler is subscribed
            // before the write is issued so the reply cannot arrive unheard.
            IsSending = true;
            mWatch.OnWriteResponse += Watch_OnWriteResponse;
            mWatch.WriteWTCity(WTCity.CityNo, WTCity.DstSetting);
        }

        void Watch_OnWriteResponse(object aSender, WriteResponseEventArgs aArgs)
        {
            // Responses for other targets are ignored and leave the subscription in place for the
            // world-time reply.
            if (aArgs.Target != WatchConstants.GattTarget.WTCity)
            {
                return;
            }
            mWatch.OnWriteResponse -= Watch_OnWriteResponse;
            LastResult = aArgs.Result;
            if (LastResult == WatchConstants.GattResult.Success)
            {
                // History on the watch and in this model changes only after a successful write.
                mWatch.UpdateWTCityHistoriesOnWrite(WTCity.CityNo);
                RefreshHistory();
            }
            // IsSending is cleared before the event is raised, so a handler may start another
            // send.
            IsSending = false;
            WorldtimeCitySent?.Invoke(LastResult);
        }

        static int StandardTimeZone(City aCity)
        {
            // Summer time is set to Off on the value from Clone before the zone is read, so the
            // zone is the standard offset.
            var city = aCity.Clone;
            city.DstSetting = CityConstants.DstSetting.Off;
            return city.CityTimeInfo.TimeZone;
        }

        public void Dispose()
        {
            if (mWatch != null)
            {
                // Unsubscribing keeps a late response from reaching a disposed model, and the null
                // watch makes later sends return at once.
                mWatch.OnWriteResponse -= Watch_OnWriteResponse;
                mWatch = null;
            }
        }
    }
}
