/*
 * Connects the shared watch-data interface to the Android Java service layer. It reads and writes
 * transfer preferences, starts transfers and deletions on the connected Bluetooth device, lists
 * and deletes stored data, and re-raises the service's callbacks as .NET events. All state lives
 * behind the ServiceWrapper singleton and the Java application's database helper. The class itself
 * holds only its event handlers. Each public Start method first checks that the caller's
 * identifier matches the connected device's address, then passes the work to a private helper that
 * builds a Java reader or writer. Results come back later through the wrapper events wired in the
 * constructor, while failures found locally are raised at once through the same public events.
 */
using System;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Util;
using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Airdata.Cep;
using Com.Dordario.Syrazo.Airdata.Course;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Util;
using Java.Lang;
using Java.Util;
using Java.IO;

using NativeWatchDataManager = SyraZo.Native.IWatchDataManager;
using NativeWatchData = SyraZo.Native.WatchData;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidWatchDataManager))]
namespace SyraZo.Droid
{
    /// <summary>
    /// Registered with the Xamarin.Forms DependencyService, so shared code gets an instance through
    /// the native interface. Each instance subscribes to the singleton wrapper's events in its
    /// constructor, and this class has no code that removes those subscriptions. Every instance
    /// created therefore keeps re-raising callbacks.
    /// </summary>
    public class AndroidWatchDataManager : NativeWatchDataManager
    {
        /// <summary>
        /// Captured once from the singleton. Service is read from it on every access rather than
        /// cached here, so each call sees whatever service the wrapper currently holds.
        /// </summary>
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        public bool EnabledDataTransmitOnConnection
        {
            get
            {
                // No local copy is kept, so the Java service is the single source of truth for
                // this flag.
                return mServiceWrapper.Service.EnabledDataTransmitOnConnection;
            }
            set
            {
                // The new value is logged before it is forwarded, so the log shows the request
                // even if the service assignment throws.
                Log.Debug(
                    "SyraZo",
                    $"EnabledDataTransmitOnConnection value={value}");
                mServiceWrapper.Service.EnabledDataTransmitOnConnection = value;
            }
        }

        /// <summary>
        /// Each read queries the database again with the argument 1 and copies the returned Java
        /// strings into a fresh .NET list. Callers can modify the result without touching the Java
        /// side, and two reads give two separate lists.
        /// </summary>
        public List<string> CEPAccessHistories
        {
            get
            {
                var jList = Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.GetLogList(1);
                var dotNetList = new List<string>();
                foreach (var jObject in jList)
                {
                    dotNetList.Add(jObject);
                }
                return dotNetList;
            }
        }

        /// <summary>
        /// Each event starts with an empty delegate, so raising it never needs a null check and
        /// works with no subscribers.
        /// </summary>
        public event EventHandler<Native.OnWatchDataTransmitAskedEventArgs> OnWatchDataTransmitAsked = delegate { };
        public event EventHandler<Native.OnWatchDataTransmitProgressUpdatedEventArgs> OnWatchDataTransmitProgressUpdated = delegate { };
        public event EventHandler<Native.OnWatchDataTransmitCompletedEventArgs> OnWatchDataTransmitCompleted = delegate { };
        public event EventHandler<Native.OnWatchDataTransmitNoDataEventArgs> OnWatchDataTransmitNoData = delegate { };
        public event EventHandler<Native.OnWatchDataDownloadedEventArgs> OnWatchDataDownloaded = delegate { };
        public event EventHandler<Native.OnWatchDataDeleteCompletedEventArgs> OnWatchDataDeleteCompleted = delegate { };

        public event EventHandler<Native.OnLogHeaderReceivedEventArgs> OnLogHeaderReceived = delegate { };
        public event EventHandler<Native.OnLogAndPointMemoryReceivedEventArgs> OnLogAndPointMemoryReceived = delegate { };

        /// <summary>
        /// Wires all seven wrapper callbacks to the private translators at the bottom of the class.
        /// Because the wrapper is shared, these handlers fire for transfers started anywhere, not
        /// only by this instance.
        /// </summary>
        public AndroidWatchDataManager()
        {
            mServiceWrapper.OnWatchDataTransmitAskedEvent += OnWatchDataTransmitAskedEvent;
            mServiceWrapper.OnWatchDataTransmitProgressUpdatedEvent += OnWatchDataTransmitProgressUpdatedEvent;
            mServiceWrapper.OnWatchDataTransmitCompletedEvent += OnWatchDataTransmitCompletedEvent;
            mServiceWrapper.OnWatchDataDeleteCompletedEvent += OnWatchDataDeleteCompletedEvent;
            mServiceWrapper.OnWatchDataTransmitNoDataEvent += OnWatchDataTransmitNoDataEvent;
            mServiceWrapper.OnLogHeaderDataReceivedEvent += OnLogHeaderDataReceivedEvent;
            mServiceWrapper.OnLogAndPointMemoryDataReceivedEvent += OnLogAndPointMemoryDataReceivedEvent;
        }

        /// <summary>
        /// Only LogAndPointMemory has an auto-transmit preference. Every other kind reports false.
        /// </summary>
        public bool IsEnabledAutoTransmit(NativeWatchData watchData)
        {
            switch (watchData)
            {
                case NativeWatchData.LogAndPointMemory:
                    return SyraZoPrefs.IsWatchDataLogAutoTransmitEnabled(mServiceWrapper.Service);
            }
            return false;
        }

        /// <summary>
        /// Kinds other than LogAndPointMemory are ignored without error, so setting them has no
        /// effect.
        /// </summary>
        public void SetEnabledAutoTransmit(NativeWatchData watchData, bool enable)
        {
            switch (watchData)
            {
                case NativeWatchData.LogAndPointMemory:
                    SyraZoPrefs.SetWatchDataLogAutoTransmitEnabled(mServiceWrapper.Service, enable);
                    break;
            }
        }

        /// <summary>
        /// Only CEP has an auto-download preference. Every other kind reports false.
        /// </summary>
        public bool IsEnabledAutoDownload(NativeWatchData watchData)
        {
            switch (watchData)
            {
                case NativeWatchData.CEP:
                    return SyraZoPrefs.IsCEPDataAutoDownloadEnabled(mServiceWrapper.Service);
            }
            return false;
        }

        /// <summary>
        /// Kinds other than CEP are ignored without error.
        /// </summary>
        public void SetEnabledAutoDownload(NativeWatchData watchData, bool enable)
        {
            switch (watchData)
            {
                case NativeWatchData.CEP:
                    SyraZoPrefs.SetCEPDataAutoDownloadEnabled(mServiceWrapper.Service, enable);
                    break;
            }
        }

        /// <summary>
        /// Proceeds only when a device is connected and its Bluetooth address equals the
        /// identifier. Otherwise it raises a failed completion with connectingWatch false, which
        /// leaves Watch null. A successful start raises nothing here; progress and completion
        /// arrive later through the wrapper events.
        /// </summary>
        public void StartWatchDataTransmit(string identifier, NativeWatchData watchData, string group)
        {
            var device = mServiceWrapper.Service.ConnectionDevice;
            if (device == null || device.Address != identifier)
            {
                NotifyOnWatchDataTransmitCompleted(false, watchData, false, Native.WatchDataCannotTransmitReason.Unknown);
                return;
            }

            switch (watchData)
            {
                case NativeWatchData.LogAndPointMemory:
                    StartLogAndPointMemoryDataTransmit(device);
                    break;
                case NativeWatchData.Split:
                case NativeWatchData.SplitSingle:
                case NativeWatchData.LapSingle:
                    StartSplitDataTransmit(watchData);
                    break;
                // The guard sends a CourseDataAndPOI request with a null group to the default
                // branch. That branch reports failure with the connected watch attached.
                case NativeWatchData.CourseDataAndPOI when group != null:
                    StartCourseDataTransmit(device, group);
                    break;
                case NativeWatchData.CEP:
                    StartCEPDataTransmit(device);
                    break;
                // Catches every kind without a transmit path, plus a course request with no group,
                // and reports Unknown as the reason.
                default:
                    NotifyOnWatchDataTransmitCompleted(true, watchData, false, Native.WatchDataCannotTransmitReason.Unknown);
                    break;
            }
        }

        /// <summary>
        /// Answers a transmit question the watch raised through OnWatchDataTransmitAsked. The watch
        /// is looked up by identifier, and when the wrapper has no info for it the answer is
        /// dropped with no event and only the debug log.
        /// </summary>
        public void SetWatchDataTransmitAskResult(string identifier, NativeWatchData watchData, bool transmit, string group)
        {
            Log.Debug(
                "SyraZo",
                $"SetWatchDataTransmitAskResult() identifier={identifier}, " +
                    $"watchData={watchData}, transmit={transmit}");
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null)
            {
                mServiceWrapper.Service.NotifyWatchDataTransmitAskResult(
                    watchInfo.Device,
                    NativeConverter.GetNativeWatchData(watchData),
                    transmit);
            }
        }

        /// <summary>
        /// As with the ask result, an identifier unknown to the wrapper means nothing is sent and
        /// no event is raised.
        /// </summary>
        public void CancelWatchDataTransmit(string identifier, NativeWatchData watchData, string group)
        {
            Log.Debug(
                "SyraZo",
                $"CancelWatchDataTransmit() identifier={identifier}, watchData={watchData}");
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null)
            {
                mServiceWrapper.Service.NotifyWatchDataTransmitCancelRequest(
                    watchInfo.Device,
                    NativeConverter.GetNativeWatchData(watchData));
            }
        }

        /// <summary>
        /// Only CEP has a path here. It calls the uploader's forced upload and raises
        /// OnWatchDataDownloaded from the listener, using the success flag the uploader passes. Any
        /// other kind raises a failed download event immediately.
        /// </summary>
        public void StartDownloadWatchData(NativeWatchData watchData)
        {
            if (watchData == NativeWatchData.CEP)
            {
                CEPFileUploader.UploadForceAsync(
                    mServiceWrapper.Service,
                    new CEPFileUploadedListener(success =>
                    {
                        // Runs inside the Java listener callback, so subscribers receive this
                        // event in whatever context the uploader calls back on. watchData is
                        // always CEP in this branch.
                        OnWatchDataDownloaded(
                            this,
                            new Native.OnWatchDataDownloadedEventArgs()
                            {
                                WatchData = watchData,
                                Success = success,
                            });
                    }));
                return;
            }

            // Non-CEP kinds fail synchronously, before this method returns.
            OnWatchDataDownloaded(
                this,
                new Native.OnWatchDataDownloadedEventArgs()
                {
                    WatchData = watchData,
                    Success = false,
                });
        }

        /// <summary>
        /// Names come from three sources: CEP file names from the service, course and POI file
        /// names in the given group, or database entry names for every other kind. The result is
        /// always a new list and is empty when nothing matches.
        /// </summary>
        public List<string> GetTransmittedDataList(NativeWatchData watchData, string group)
        {
            var list = new List<string>();

            if (watchData == NativeWatchData.CEP)
            {
                foreach (var name in CEPData.GetCEPFileNames(mServiceWrapper.Service))
                {
                    list.Add(name);
                }
            }
            else if (watchData == NativeWatchData.CourseDataAndPOI)
            {
                foreach (var file in CourseData.GetCourseAndPOIFiles(group))
                {
                    list.Add(file.Name);
                }
            }
            else
            {
                // A null conversion means the kind has no database category, so the list stays
                // empty.
                var nativeWatchData = NativeConverter.GetNativeWatchData(watchData);
                if (nativeWatchData != null)
                {
                    foreach (var name in Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.GetWatchDataNameList(nativeWatchData))
                    {
                        list.Add(name);
                    }
                }
            }
            return list;
        }

        public void DeleteTransmittedData(NativeWatchData watchData, string fileName, string group)
        {
            // For CEP, fileName is not consulted; all CEP data is removed.
            if (watchData == NativeWatchData.CEP)
            {
                CEPData.DeleteAllData(mServiceWrapper.Service);
            }
            else if (watchData == NativeWatchData.CourseDataAndPOI)
            {
                // The file is resolved as fileName directly under CourseData.Dir.
                CourseData.DeleteData(new File(CourseData.Dir, fileName));
            }
            else
            {
                var nativeWatchData = NativeConverter.GetNativeWatchData(watchData);
                if (nativeWatchData != null)
                {
                    // Kinds the converter maps to null leave storage untouched.
                    Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.DeleteWatchData(fileName, nativeWatchData);
                }
            }
        }

        /// <summary>
        /// The database branch fetches the full name list and deletes entries one at a time through
        /// the same call used for a single file. An empty list deletes nothing.
        /// </summary>
        public void DeleteAllTransmittedData(NativeWatchData watchData, string group)
        {
            if (watchData == NativeWatchData.CEP)
            {
                CEPData.DeleteAllData(mServiceWrapper.Service);
            }
            else if (watchData == NativeWatchData.CourseDataAndPOI)
            {
                CourseData.DeleteAllData(group);
            }
            else
            {
                var nativeWatchData = NativeConverter.GetNativeWatchData(watchData);
                if (nativeWatchData != null)
                {
                    foreach (var file in Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.GetWatchDataNameList(nativeWatchData))
                    {
                        Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.DeleteWatchData(file, nativeWatchData);
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a new object. Value keeps its default when the kind has no native mapping
        /// or no stored record matches fileName.
        /// </summary>
        public Native.WatchDataInfo GetWatchDataInfo(NativeWatchData watchData, string fileName, string group)
        {
            Native.WatchDataInfo watchDataInfo = new Native.WatchDataInfo();
            var nativeWatchData = NativeConverter.GetNativeWatchData(watchData);
            if (nativeWatchData != null)
            {
                var info = Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.GetWatchDataInfo(fileName, nativeWatchData);
                if (info != null)
                {
                    watchDataInfo.Value = info.GetData();
                }
            }

            return watchDataInfo;
        }

        /// <summary>
        /// Read-modify-write: the stored record is fetched first so that only its data is replaced
        /// before saving. If no record exists for fileName, nothing is inserted, even though the
        /// save call can insert.
        /// </summary>
        public void UpdateWatchDataInfo(Native.WatchDataInfo watchDataInfo, NativeWatchData watchData, string fileName, string group)
        {
            var nativeWatchData = NativeConverter.GetNativeWatchData(watchData);
            if (nativeWatchData != null)
            {
                var info = Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.GetWatchDataInfo(fileName, nativeWatchData);
                if (info != null)
                {
                    info.SetData(watchDataInfo.Value);
                    Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.InsertOrUpdateWatchDataInfo(info);
                }
            }
        }

        /// <summary>
        /// Groups exist only for course and POI data. Every other kind returns an empty list.
        /// </summary>
        public List<string> GetWatchDataGroupList(NativeWatchData watchData)
        {
            List<string> list = new List<string>();
            if (watchData == NativeWatchData.CourseDataAndPOI)
            {
                foreach (var group in CourseData.GroupList)
                {
                    list.Add(group);
                }
            }
            return list;
        }

        /// <summary>
        /// Applies the same address check as StartWatchDataTransmit. A mismatch or any kind other
        /// than CourseDataAndPOI raises a failed delete event with Watch left null. A started
        /// deletion reports its outcome later through OnWatchDataDeleteCompletedEvent.
        /// </summary>
        public void StartDeleteWatchData(string identifier, NativeWatchData watchData)
        {
            var device = mServiceWrapper.Service.ConnectionDevice;
            if (device == null || device.Address != identifier)
            {
                OnWatchDataDeleteCompleted(
                    this,
                    new Native.OnWatchDataDeleteCompletedEventArgs()
                    {
                        WatchData = watchData,
                        Success = false,
                        Reason = Native.WatchDataCannotTransmitReason.Unknown,
                    });
                return;
            }

            switch (watchData)
            {
                case NativeWatchData.CourseDataAndPOI:
                    DeleteCourseData(device);
                    break;

                default:
                    OnWatchDataDeleteCompleted(
                        this,
                        new Native.OnWatchDataDeleteCompletedEventArgs()
                        {
                            WatchData = watchData,
                            Success = false,
                            Reason = Native.WatchDataCannotTransmitReason.Unknown,
                        });
                    break;
            }
        }

        /// <summary>
        /// Converts each selected header date to a Java Calendar, keeping order, and passes the
        /// list to the service. An empty input sends an empty list. On a device mismatch only a
        /// warning is logged, and no event is raised.
        /// </summary>
        public void SelectLogHeaderAndTransmit(string identifier, List<DateTime> logHeaderDateList)
        {
            var device = mServiceWrapper.Service.ConnectionDevice;
            if (device == null || device.Address != identifier)
            {
                Log.Warn(
                    "SyraZo",
                    $"SelectLogHeaderAndTransmit() not connect device. identifier={identifier}");
                return;
            }

            IList<Calendar> tmpList = new List<Calendar>();

            foreach (DateTime date in logHeaderDateList)
            {
                tmpList.Add(NativeConverter.GetCalendar(date));
            }

            mServiceWrapper.Service.NotifySelectLogHeaderAndTransmit(device, tmpList);
        }

        /// <summary>
        /// Unlike the identifier-based methods, this uses whatever device is connected without
        /// comparing addresses. With no device it reports a failed course transfer with Watch null.
        /// </summary>
        public void SendRouteData(byte[] routeHeaderData, byte[] routeData)
        {
            BluetoothDevice device = mServiceWrapper.Service.ConnectionDevice;
            if (device == null)
            {
                NotifyOnWatchDataTransmitCompleted(false, NativeWatchData.CourseDataAndPOI, false, Native.WatchDataCannotTransmitReason.Unknown);
            }
            else
            {
                StartCourseDataTransmit(device, routeHeaderData, routeData);
            }
        }

        /// <summary>
        /// Builds the failure event raised by local checks. connectingWatch true attaches a Watch
        /// for the current connection when one exists, while false always leaves Watch null. Group,
        /// ShowPopup and Value keep their defaults.
        /// </summary>
        private void NotifyOnWatchDataTransmitCompleted(bool connectingWatch, NativeWatchData watchData, bool success, Native.WatchDataCannotTransmitReason reason)
        {
            IWatch watch = null;
            if (connectingWatch)
            {
                BluetoothDevice device = mServiceWrapper.Service.ConnectionDevice;
                if (device != null)
                {
                    watch = new Watch(device);
                }
            }

            OnWatchDataTransmitCompleted(
                this,
                new Native.OnWatchDataTransmitCompletedEventArgs()
                {
                    Watch = watch,
                    WatchData = watchData,
                    Success = success,
                    Reason = reason,
                });
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the instance can be handed across JNI as the Java
        /// listener interface. It simply forwards the upload result to the .NET delegate.
        /// </summary>
        private class CEPFileUploadedListener : Java.Lang.Object, CEPFileUploader.IOnFileUploadedListener
        {
            private System.Action<bool> mCallback;

            public CEPFileUploadedListener(System.Action<bool> callback)
            {
                mCallback = callback;
            }

            public void OnFileUploaded(bool success)
            {
                mCallback(success);
            }
        }

        /// <summary>
        /// A Java-callable adapter for the log receiver's finish callback, forwarding the success
        /// flag to a delegate.
        /// </summary>
        private class LogReceiverFinishListener : Java.Lang.Object, WatchDataForLogReceiver.IOnFinishListener
        {
            private readonly System.Action<bool> mCallback;

            public LogReceiverFinishListener(System.Action<bool> callback)
            {
                mCallback = callback;
            }

            public void OnFinish(bool success)
            {
                mCallback(success);
            }
        }

        /// <summary>
        /// A Java-callable adapter for the writer's finish callback, which carries no result flag.
        /// </summary>
        private class WatchDataWriterListener : Java.Lang.Object, WatchDataWriter.IWriteCallback
        {
            private readonly Action mCallback;

            public WatchDataWriterListener(Action callback)
            {
                mCallback = callback;
            }

            public void OnFinish()
            {
                mCallback();
            }
        }

        /// <summary>
        /// Creates a receiver bound to the connected device and starts loading log and point memory
        /// data. Its finish callback only logs, so this method raises no .NET event itself.
        /// </summary>
        private void StartLogAndPointMemoryDataTransmit(BluetoothDevice device)
        {
            WatchDataForLogReceiver receiver = new WatchDataForLogReceiver(
                    mServiceWrapper.Service,
                    device,
                    new LogReceiverFinishListener(success =>
                    {
                        Log.Debug("SyraZo", "LogReceiverFinishListener callbacked.");
                    }));
            receiver.LoadLogAndPointMemory();
        }

        /// <summary>
        /// Split data goes through the service's ConvoyDataReceiveServer rather than a writer. A
        /// missing server is reported as a failure with the connected watch attached.
        /// </summary>
        private void StartSplitDataTransmit(NativeWatchData watchData)
        {
            ConvoyDataReceiveServer server = mServiceWrapper.Service.ConvoyDataReceiveServer;
            if (server == null)
            {
                Log.Warn("SyraZo", "StartSplitDataTransmit() not found ConvoyDataReceiveServer.");
                NotifyOnWatchDataTransmitCompleted(true, watchData, false, Native.WatchDataCannotTransmitReason.Unknown);
                return;
            }

            // Maps the three split kinds to the server's Java DataType. Any other kind leaves type
            // null and is reported as a failure below.
            ConvoyDataReceiveServer.DataType type = null;
            switch (watchData)
            {
                case NativeWatchData.Split:
                    type = ConvoyDataReceiveServer.DataType.Split;
                    break;
                case NativeWatchData.SplitSingle:
                    type = ConvoyDataReceiveServer.DataType.SplitSingle;
                    break;
                case NativeWatchData.LapSingle:
                    type = ConvoyDataReceiveServer.DataType.LapSingle;
                    break;
            }
            if (type == null)
            {
                Log.Warn("SyraZo", $"StartSplitDataTransmit() unsupported WatchData type. type={watchData}");
                NotifyOnWatchDataTransmitCompleted(true, watchData, false, Native.WatchDataCannotTransmitReason.Unknown);
                return;
            }
            // Passes TimeOutType.Abort to the server with the chosen type. Completion is not
            // awaited here.
            server.StartDataTransfer(type, ConvoyDataReceiveServer.TimeOutType.Abort);
        }

        /// <summary>
        /// Sends the stored course and POI data for the named group. The writer's finish callback
        /// only logs, and results arrive through the wrapper events.
        /// </summary>
        private void StartCourseDataTransmit(BluetoothDevice device, string group)
        {
            var writer = new WatchDataWriter(
                mServiceWrapper.Service,
                device,
                new WatchDataWriterListener(() =>
                {
                    Log.Debug("SyraZo", "WatchDataWriter callbacked.");
                }));
            writer.WriteWatchData(
                Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Course,
                group);
        }

        /// <summary>
        /// Overload used by SendRouteData. It writes caller-supplied header and route bytes instead
        /// of stored group data.
        /// </summary>
        private void StartCourseDataTransmit(BluetoothDevice device, byte[] routeHeaderData, byte[] routeData)
        {
            var writer = new WatchDataWriter(
                mServiceWrapper.Service,
                device,
                new WatchDataWriterListener(() =>
                {
                    Log.Debug("SyraZo", "WatchDataWriter callbacked.");
                }));
            writer.WriteCourseData(routeHeaderData, routeData);
        }

        /// <summary>
        /// Starts deleting course data on the device. The outcome arrives through
        /// OnWatchDataDeleteCompletedEvent, not through this writer's callback, which only logs.
        /// </summary>
        private void DeleteCourseData(BluetoothDevice device)
        {
            var writer = new WatchDataWriter(
                mServiceWrapper.Service,
                device,
                new WatchDataWriterListener(() =>
                {
                    Log.Debug("SyraZo", "WatchDataWriter callbacked.");
                }));

            writer.DeleteCourseData();
        }

        /// <summary>
        /// Sends the stored CEP data. The call takes no group argument.
        /// </summary>
        private void StartCEPDataTransmit(BluetoothDevice device)
        {
            var writer = new WatchDataWriter(
                mServiceWrapper.Service,
                device,
                new WatchDataWriterListener(() =>
                {
                    Log.Debug("SyraZo", "WatchDataWriter callbacked.");
                }));
            writer.WriteWatchData(
                Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Cep);
        }

        /// <summary>
        /// Re-raises the watch's request for permission to transmit. The caller answers through
        /// SetWatchDataTransmitAskResult, using the watch's identifier and the same kind.
        /// </summary>
        private void OnWatchDataTransmitAskedEvent(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType nativeWatchData)
        {
            OnWatchDataTransmitAsked(
                this,
                new Native.OnWatchDataTransmitAskedEventArgs()
                {
                    Watch = new Watch(device),
                    WatchData = NativeConverter.GetWatchData(nativeWatchData),
                    Group = null,
                });
        }

        /// <summary>
        /// Canceled takes priority, then any progress under 100 counts as transmitting. For
        /// example, 40 with canceled false gives Transmitting, 100 gives Completed, and 40 with
        /// canceled true gives Canceled. Progress is passed on as an unsigned value.
        /// </summary>
        private void OnWatchDataTransmitProgressUpdatedEvent(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType nativeWatchData, int progress, bool canceled)
        {
            OnWatchDataTransmitProgressUpdated(
                this,
                new Native.OnWatchDataTransmitProgressUpdatedEventArgs()
                {
                    Watch = new Watch(device),
                    WatchData = NativeConverter.GetWatchData(nativeWatchData),
                    Group = null,
                    ProgressState = canceled ? Native.WatchDataTransmitProgressState.Canceled :
                                    progress < 100 ? Native.WatchDataTransmitProgressState.Transmitting : Native.WatchDataTransmitProgressState.Completed,
                    Progress = (uint)progress,
                });
        }

        /// <summary>
        /// The integer reason from the service is translated by NativeConverter. Any payload bytes
        /// are passed through unchanged as Value, and Group is always null.
        /// </summary>
        private void OnWatchDataTransmitCompletedEvent(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType nativeWatchData, bool success, bool showPopup, int reasonOnConvoy, byte[] data)
        {
            OnWatchDataTransmitCompleted(
                this,
                new Native.OnWatchDataTransmitCompletedEventArgs()
                {
                    Watch = new Watch(device),
                    WatchData = NativeConverter.GetWatchData(nativeWatchData),
                    Group = null,
                    Success = success,
                    ShowPopup = showPopup,
                    Reason = NativeConverter.GetWatchDataCannotTransmitReason(reasonOnConvoy),
                    Value = data,
                });
        }

        /// <summary>
        /// Translates the service's delete outcome, including its integer reason, into the public
        /// delete event.
        /// </summary>
        private void OnWatchDataDeleteCompletedEvent(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType nativeWatchData, bool success, int reasonOnConvoy)
        {
            OnWatchDataDeleteCompleted(
                this,
                new Native.OnWatchDataDeleteCompletedEventArgs()
                {
                    Watch = new Watch(device),
                    WatchData = NativeConverter.GetWatchData(nativeWatchData),
                    Success = success,
                    Reason = NativeConverter.GetWatchDataCannotTransmitReason(reasonOnConvoy),
                });
        }

        /// <summary>
        /// Raised when the watch has nothing of this kind to send, giving subscribers a separate
        /// signal from a failed transfer.
        /// </summary>
        private void OnWatchDataTransmitNoDataEvent(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType nativeWatchData)
        {
            OnWatchDataTransmitNoData(
                this,
                new Native.OnWatchDataTransmitNoDataEventArgs()
                {
                    Watch = new Watch(device),
                    WatchData = NativeConverter.GetWatchData(nativeWatchData),
                    Group = null,
                });
        }

        /// <summary>
        /// Copies each header's data count and converts its Java date into a new .NET list, keeping
        /// order. An empty input raises the event with an empty list.
        /// </summary>
        private void OnLogHeaderDataReceivedEvent(BluetoothDevice device, IList<GattClientService.WatchDataUserInterfaceBase.LogHeaderDataInfo> nativeLogHeaderDataList)
        {
            List<Native.LogHeaderInfo> dotNetLogHeaderInfoList = new List<Native.LogHeaderInfo>();

            foreach (GattClientService.WatchDataUserInterfaceBase.LogHeaderDataInfo lhInfo in nativeLogHeaderDataList)
            {
                dotNetLogHeaderInfoList.Add(new Native.LogHeaderInfo()
                {
                    DataCount = lhInfo.MDataCount,
                    Date = NativeConverter.GetDateTime(lhInfo.MDate),
                });
            }

            OnLogHeaderReceived(
                this,
                new Native.OnLogHeaderReceivedEventArgs()
                {
                    Watch = new Watch(device),
                    LogHeaderInfoList = dotNetLogHeaderInfoList,
                });
        }

        /// <summary>
        /// Builds two independent lists: log samples, each tagged with the date of its log header,
        /// and point memory entries with an icon ID. Both are converted field by field and keep
        /// their input order. Empty inputs still raise the event with empty lists.
        /// </summary>
        private void OnLogAndPointMemoryDataReceivedEvent(BluetoothDevice device, IList<GattClientService.WatchDataUserInterfaceBase.LogDataInfo> nativeLogDataList, IList<GattClientService.WatchDataUserInterfaceBase.PointMemoryDataInfo> nativePointMemoryDataList)
        {
            List<Native.LogData> dotNetLogDataList = new List<Native.LogData>();
            List<Native.PointMemoryData> dotNetPointMemoryDataList;

            foreach (GattClientService.WatchDataUserInterfaceBase.LogDataInfo lInfo in nativeLogDataList)
            {
                dotNetLogDataList.Add(new Native.LogData()
                {
                    LogHeaderDate = NativeConverter.GetDateTime(lInfo.MLogHeaderDate),
                    Date = NativeConverter.GetDateTime(lInfo.MDate),
                    Latitude = lInfo.MLatitude,
                    Longitude = lInfo.MLongitude,
                    Altitude = lInfo.MAltitude,
                    Pressure = lInfo.MPressure,
                    Temperature = lInfo.MTemperature,
                });
            }

            dotNetPointMemoryDataList = new List<Native.PointMemoryData>();

            foreach (GattClientService.WatchDataUserInterfaceBase.PointMemoryDataInfo pmInfo in nativePointMemoryDataList)
            {
                dotNetPointMemoryDataList.Add(new Native.PointMemoryData()
                {
                    Date = NativeConverter.GetDateTime(pmInfo.MDate),
                    Latitude = pmInfo.MLatitude,
                    Longitude = pmInfo.MLongitude,
                    Altitude = pmInfo.MAltitude,
                    Pressure = pmInfo.MPressure,
                    Temperature = pmInfo.MTemperature,
                    IconID = pmInfo.MIconID,
                });
            }

            OnLogAndPointMemoryReceived(
                this,
                new Native.OnLogAndPointMemoryReceivedEventArgs()
                {
                    Watch = new Watch(device),
                    logDataList = dotNetLogDataList,
                    pointMemoryDataList = dotNetPointMemoryDataList,
                });
        }
    }
}
