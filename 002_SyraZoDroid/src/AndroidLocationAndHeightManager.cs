/*
 * Bridges the shared Xamarin.Forms location-and-height interface to the Android service reached
 * through ServiceWrapper.Instance, and the assembly attribute registers it with the Forms
 * DependencyService. History and saved records come from the application database helper, and one
 * shared converter turns them into LocationAndHeightInfo objects. Test and auto-correct options
 * are plain reads and writes of SyraZoPrefs, with the running service as context. Requests for a
 * GPS fix or an altimeter correction go to the service. Their outcomes come back through two
 * nested Java listener classes, which raise this object's OnGetLocationCompleted and
 * OnCorrectAltimeterCompleted events.
 */
using System;
using System.Collections.Generic;
using SyraZo.Native;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Bluetooth;
using Com.Dordario.Syrazo.Location;
using Com.Dordario.Syrazo.Location.Util;
using Com.Dordario.Syrazo.Util;
using Java.Lang;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidLocationAndHeightManager))]
namespace SyraZo.Droid
{
    public class AndroidLocationAndHeightManager : Java.Lang.Object, ILocationAndHeightManager
    {
        /// <summary>
        /// The constructor dereferences Service at once, so the service must be available when this
        /// dependency is first resolved.
        /// </summary>
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        /// <summary>
        /// This listener is the only one in this class created with a non-null outer reference, so
        /// it is the one that can raise OnGetLocationCompleted.
        /// </summary>
        private LocationAndHeightListener mLocationAndHeightListener;

        public AndroidLocationAndHeightManager()
        {
            mLocationAndHeightListener = new LocationAndHeightListener(this);
            // The listener is added once per instance and is not removed anywhere in this class.
            mServiceWrapper.Service.LocationAndHeightManager.AddLocationResultListener(mLocationAndHeightListener);
        }

        /// <summary>
        /// It is resolved from the application singleton on every access rather than stored, so
        /// each call uses whatever helper the application holds at that moment.
        /// </summary>
        private SyraZoDBHelper DBHelper
        {
            get { return Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper; }
        }

        #region Location and Height

        /// <summary>
        /// Records are numbered in the order the database helper returns them, starting at 1, so
        /// three stored results become No 1, 2 and 3. An empty result gives an empty list.
        /// </summary>
        public List<LocationAndHeightInfo> GetLocationAndHeightHistory(string identifier)
        {
            var infoList = new List<LocationAndHeightInfo>();
            var no = 1;
            foreach (var info in DBHelper.GetLocationResultInfoList(identifier))
            {
                // The counter advances even for a null record, which ConvertToLocationInfo turns
                // into a null entry, so each number matches the record's position in the source
                // list.
                infoList.Add(ConvertToLocationInfo(no++, info));
            }

            return infoList;
        }

        /// <summary>
        /// A null record yields null, so a single-record lookup that finds nothing passes straight
        /// through to the caller.
        /// </summary>
        private LocationAndHeightInfo ConvertToLocationInfo(int no, Com.Dordario.Syrazo.Location.LocationAndHeightManager.LocationResultInfo nativeInfo)
        {
            if (nativeInfo == null)
                return null;

            // The Java request-time list is copied element by element into a new .NET list, so the
            // returned object holds no reference to the Java collection.
            var timestampCollection = new List<long>();
            foreach (long time in nativeInfo.MRequestTimeList)
                timestampCollection.Add(time);

            // Float accuracies widen to double with NaN kept as NaN, so 12.5f becomes 12.5. The
            // calendar is converted through NativeConverter.GetDateTime.
            return new LocationAndHeightInfo
            {
                No = no,
                Event = nativeInfo.MEvent,
                DateTime = NativeConverter.GetDateTime(nativeInfo.MCalendar),
                Latitude = nativeInfo.MLatitude,
                Longitude = nativeInfo.MLongitude,
                Altitude = nativeInfo.MAltitude,
                GeoidHight = nativeInfo.MGeoidHeight,
                HorizontalAccuracy = float.IsNaN(nativeInfo.MAccuracy) ? double.NaN : nativeInfo.MAccuracy,
                VerticalAccuracy = float.IsNaN(nativeInfo.MVerticalAccuracy) ? double.NaN : nativeInfo.MVerticalAccuracy,
                Provider = nativeInfo.MProvider,
                TimeStampList = timestampCollection,
                Sequence = nativeInfo.MSequencePath,
                FailReason = nativeInfo.MErrorMessage,
                WatchResult = nativeInfo.MWatchResult
            };
        }

        /// <summary>
        /// Removes every stored result for the identifier. The overload below limits the deletion
        /// to one event number.
        /// </summary>
        public void ClearLocationAndHeightHistory(string identifier)
        {
            DBHelper.DeleteAllLocationResultInfo(identifier);
        }

        public void ClearLocationAndHeightHistory(string identifier, int eventNo)
        {
            DBHelper.DeleteAllLocationResultInfo(identifier, eventNo);
        }

        /// <summary>
        /// Each test option below passes straight through to SyraZoPrefs with the service as
        /// context. Values are not cached here and persist beyond this instance.
        /// </summary>
        public bool UseTestPreservationLocation
        {
            get { return SyraZoPrefs.GetLocationAndHeightUseTestPreservationLocation(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightUseTestPreservationLocation(mServiceWrapper.Service, value); }
        }

        public double TestLatitudeForPreservationLocation
        {
            get { return SyraZoPrefs.GetLocationAndHeightTestPreservationLocationLatitude(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightTestPreservationLocationLatitude(mServiceWrapper.Service, value); }
        }
        
        public double TestLongitudeForPreservationLocation
        {
            get { return SyraZoPrefs.GetLocationAndHeightTestPreservationLocationLongitude(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightTestPreservationLocationLongitude(mServiceWrapper.Service, value); }
        }

        public bool UseTestCalculatesLocation
        {
            get { return SyraZoPrefs.GetLocationAndHeightUseTestCalculatesLocation(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightUseTestCalculatesLocation(mServiceWrapper.Service, value); }
        }

        public uint TestDistanceForCalculatesLocation
        {
            // The stored distance is cast to uint when read.
            get { return (uint)SyraZoPrefs.GetLocationAndHeightTestCalculatesLocationDistance(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightTestCalculatesLocationDistance(mServiceWrapper.Service, value); }
        }
        
        public int TestAzimuthForCalculatesLocation
        {
            get { return SyraZoPrefs.GetLocationAndHeightTestCalculatesLocationAzimuth(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightTestCalculatesLocationAzimuth(mServiceWrapper.Service, value); }
        }

        public bool UseTestCorrectAltitude
        {
            get { return SyraZoPrefs.GetLocationAndHeightUseTestCorrectAltitude(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightUseTestCorrectAltitude(mServiceWrapper.Service, value); }
        }
                
        public int TestAltitudeForCorrectAlatitude
        {
            get { return SyraZoPrefs.GetLocationAndHeightTestCorrectAltitude(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightTestCorrectAltitude(mServiceWrapper.Service, value); }
        }

        /// <summary>
        /// It starts with an empty delegate so the listener can invoke it without a null check when
        /// nothing is subscribed.
        /// </summary>
        public event EventHandler<OnGetLocationCompletedEventArgs> OnGetLocationCompleted = delegate { };

        public void StartGetLocation(string identifier)
        {
            // The per-request listener has no outer reference, so its callback raises nothing.
            // Completion reaches subscribers only through the listener registered in the
            // constructor. The 4 is forwarded unchanged.
            mServiceWrapper.Service.LocationAndHeightManager.RequestGetLocationFromGps(identifier, 4, new LocationAndHeightListener(null));
        }

        public LocationAndHeightInfo GetLocationAndHeightInfoOnPreservationLocation(string identifier)
        {
            // Reads the write-watch record stored under key 1 for this identifier. The No is set
            // to -1, which lies outside the 1-based numbering used by GetLocationAndHeightHistory.
            var info = DBHelper.GetLocationResultInfoOnWriteWatch(identifier, 1);
            return ConvertToLocationInfo(-1, info);
        }

        public void DeleteLocationAndHeightInfoOnPreservationLocation(string identifier)
        {
            // Uses the same key 1 as the getter above, so it deletes exactly the record that
            // getter returns.
            DBHelper.DeleteLocationResultInfoOnWriteWatch(identifier, 1);
        }
        #endregion

        #region AutoCorrectAltimeter

        public LocationAndHeightInfo GetLocationAndHeightInfoOnAutoCorrectAltimeter(string identifier)
        {
            // This is the same lookup as the preservation-location getter, but with key 3.
            var info = DBHelper.GetLocationResultInfoOnWriteWatch(identifier, 3);
            return ConvertToLocationInfo(-1, info);
        }

        public bool GetAutoCorrectAltimeter(string identifier)
        {
            // Unlike the test options, this preference is stored per identifier.
            return SyraZoPrefs.GetLocationAndHeightUseAutoCorrectAltitude(mServiceWrapper.Service, identifier);
        }

        public void SetAutoCorrectAltimeter(string identifier, bool auto)
        {
            SyraZoPrefs.SetLocationAndHeightUseAutoCorrectAltitude(mServiceWrapper.Service, identifier, auto);
        }
        
        /// <summary>
        /// It starts with an empty delegate. It can be raised synchronously by
        /// StartCorrectAltimeter or later by ConcurrentAltimeterListener.
        /// </summary>
        public event EventHandler<OnCorrectAltimeterCompletedEventArgs> OnCorrectAltimeterCompleted = delegate { };

        public void StartCorrectAltimeter(string identifier)
        {
            var device = mServiceWrapper.Service.ConnectionDevice;
            var server = mServiceWrapper.Service.LocationAndHeightServer;
            // Fails immediately when no device is connected, when the connected device's Address
            // differs from identifier, or when the server is absent. The event is then raised on
            // the caller's thread with Watch null and Success false, so subscribers must accept a
            // null Watch.
            if (device == null || device.Address != identifier || server == null)
            {
                OnCorrectAltimeterCompleted(this, new OnCorrectAltimeterCompletedEventArgs
                {
                    Watch = null,
                    Success = false,
                });
                return;
            }

            // On this path the result arrives later through the listener, which carries a Watch
            // built from the connected device.
            server.RequestCorrectAltimeter(new ConcurrentAltimeterListener(this, new Watch(device)));
        }

        /// <summary>
        /// Performs the same checks and raises the same failure event as the overload above, and
        /// forwards the given altitude to the server with the request.
        /// </summary>
        public void StartCorrectAltimeter(string identifier, int altitude)
        {
            var device = mServiceWrapper.Service.ConnectionDevice;
            var server = mServiceWrapper.Service.LocationAndHeightServer;
            if (device == null || device.Address != identifier || server == null)
            {
                OnCorrectAltimeterCompleted(this, new OnCorrectAltimeterCompletedEventArgs
                {
                    Watch = null,
                    Success = false,
                });
                return;
            }

            server.RequestCorrectAltimeter(new ConcurrentAltimeterListener(this, new Watch(device)), altitude);
        }
        #endregion
        
        public void ExportLocationAndHeightHistory(string identifier)
        {
            mServiceWrapper.Service.LocationAndHeightManager.ExportHistory(identifier);
        }

        /// <summary>
        /// Adapts the Java request-finished callback to OnGetLocationCompleted. When built with a
        /// null outer reference it does nothing.
        /// </summary>
        private class LocationAndHeightListener : Java.Lang.Object, Com.Dordario.Syrazo.Location.LocationAndHeightManager.IRequestFinishListener
        {
            readonly AndroidLocationAndHeightManager mOuter;

            public LocationAndHeightListener(AndroidLocationAndHeightManager outer)
            {
                mOuter = outer;
            }

            public void OnRequestGetLocationFinish(Com.Dordario.Syrazo.Location.LocationAndHeightManager.LocationResultInfo result)
            {
                // Results whose event value is 3 are not reported. Success depends on latitude
                // alone, so a NaN latitude gives Success false, and the sequence path is passed as
                // Reason either way.
                if (mOuter != null && result.MEvent != 3)
                {
                    mOuter.OnGetLocationCompleted(mOuter, new OnGetLocationCompletedEventArgs
                    {
                        Success = !double.IsNaN(result.MLatitude),
                        Reason = result.MSequencePath,
                    });
                }
            }
        }

        /// <summary>
        /// Holds the Watch built when the request was made and forwards it, together with the
        /// server's success flag, in OnCorrectAltimeterCompleted.
        /// </summary>
        private class ConcurrentAltimeterListener : Java.Lang.Object, LocationAndHeightServer.IOnCorrectAltimeterListener
        {
            readonly AndroidLocationAndHeightManager mOuter;
            readonly IWatch mWatch;
            
            public ConcurrentAltimeterListener(AndroidLocationAndHeightManager outer, IWatch watch)
            {
                mOuter = outer;
                mWatch = watch;
            }

            public void OnFinishCorrectAltimeter(bool success)
            {
                if (mOuter != null)
                {
                    mOuter.OnCorrectAltimeterCompleted(mOuter, new OnCorrectAltimeterCompletedEventArgs
                    {
                        Watch = mWatch,
                        Success = success,
                    });
                }
            }
        }
    }
}
