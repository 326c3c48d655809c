/*
 * Sends profile and unit settings to the connected watch and reports each outcome through an event
 * rather than a return value. Each send method first checks that BLEManager's connected watch
 * exists and matches the requested identifier; if not, it raises its event at once with Results
 * false. Profile values go out in a single GATT write. Unit values need a read of the sensor
 * setting first, then a write of the changed value, chained through callbacks. The two nested
 * helper classes turn the watch's shared response events into one-shot callbacks keyed by GATT
 * target.
 */
using System;
using System.Collections.Generic;
using SyraZo.Native;

namespace SyraZo
{
    public class MudMasterIF
    {
        /// <summary>
        /// The single shared instance; the private constructor stops other code from creating more,
        /// so every subscriber listens on the same events.
        /// </summary>
        public static MudMasterIF Instance { get; } = new MudMasterIF();

        private readonly BLEManager mBLEManager;

        /// <summary>
        /// Set to an empty delegate so the event can be raised without a null check even when
        /// nobody has subscribed.
        /// </summary>
        public event EventHandler<OnSendProfileSettingResultsEventArgs> OnSendProfileSettingResults = delegate { };
        public event EventHandler<OnSendUnitSettingResultsEventArgs> OnSendUnitSettingResults = delegate { };

        private MudMasterIF()
        {
            mBLEManager = BLEManager.Instance;
        }

        public void SendProfileSetting(ProfileSetting profileSetting, string deviceIdentifier)
        {
            var watch = mBLEManager.ConnectingWatch;

            // A different connected watch counts the same as no watch: the caller gets the failure
            // event synchronously, before this method returns.
            if (watch == null || watch.Identifier != deviceIdentifier)
            {
                var args = new OnSendProfileSettingResultsEventArgs
                {
                    Results = false,
                    Watch = null,
                };
                OnSendProfileSettingResults(this, args);
                return;
            }

            var data = new WatchSettingForExerciseData
            {
                GoalStep = (UInt32)profileSetting.GoalStep,
                Height = (UInt32)profileSetting.Height,
                Weight = (UInt32)profileSetting.Weight,
            };

            var tmpWatchWriter = new OneTimeConnectingWatchWriter(watch);
            // The callback runs when the watch reports a write response for the data's target.
            // Results is true only for GattResult.Success, and Watch is set even when the write
            // fails.
            tmpWatchWriter.WriteCharacteristic(data, (args) =>
            {
                var argsL = new OnSendProfileSettingResultsEventArgs
                {
                    Results = args.Result == WatchConstants.GattResult.Success,
                    Watch = watch,
                };
                OnSendProfileSettingResults(Instance, argsL);
            });
        }

        public void SendUnitSetting(UnitSetting unitSetting, string deviceIdentifier)
        {
            var watch = mBLEManager.ConnectingWatch;

            if (watch == null || watch.Identifier != deviceIdentifier)
            {
                var args = new OnSendUnitSettingResultsEventArgs
                {
                    Results = false,
                    Watch = null,
                };
                OnSendUnitSettingResults(this, args);
                return;
            }

            // Write前にRead
            var tmpWatchReader = new OneTimeConnectingWatchReader(watch);
            // The written value is built from the bytes just read, so every field other than the
            // three unit flags goes back to the watch as it was read.
            tmpWatchReader.ReadCharacteristic(WatchConstants.GattTarget.SensorSetting, (argsR) =>
            {
                // A failed read ends the operation with no write attempted, and the failure event
                // carries a null Watch.
                if (argsR.Result != WatchConstants.GattResult.Success)
                {
                    var argsNG = new OnSendUnitSettingResultsEventArgs
                    {
                        Results = false,
                        Watch = null,
                    };
                    OnSendUnitSettingResults(this, argsNG);
                    return;
                }

                var data = new WatchSettingForSensorData(argsR.Value);
                // Each unit field is treated as a flag: 0 gives false and any other value gives
                // true. For example, Distance 2 turns UseFeetForAlti on just as Distance 1 does.
                if (unitSetting.Distance == 0)
                {
                    data.UseFeetForAlti = false;
                }
                else
                {
                    data.UseFeetForAlti = true;
                }
                if (unitSetting.Barometer == 0)
                {
                    data.UseInHgForBaro = false;
                }
                else
                {
                    data.UseInHgForBaro = true;
                }
                if (unitSetting.Temperature == 0)
                {
                    data.UseFahrenheitForTemp = false;
                }
                else
                {
                    data.UseFahrenheitForTemp = true;
                }

                var tmpWatchWriter = new OneTimeConnectingWatchWriter(watch);
                tmpWatchWriter.WriteCharacteristic(data, (argsW) =>
                {
                    var args = new OnSendUnitSettingResultsEventArgs
                    {
                        Results = argsW.Result == WatchConstants.GattResult.Success,
                        Watch = watch,
                    };
                    OnSendUnitSettingResults(Instance, args);
                });
            });
        }

        /// <summary>
        /// Turns the watch's OnUpdatedResponse event into a single callback. It subscribes when a
        /// read is issued and unsubscribes when a response for a registered target arrives.
        /// Responses for other targets are ignored and leave the subscription in place. Calling
        /// ReadCharacteristic twice with the same target on one instance throws from
        /// Dictionary.Add, which is why each operation here uses a fresh instance.
        /// </summary>
        private class OneTimeConnectingWatchReader
        {
            private readonly ConnectingWatch mWatch;
            private readonly Dictionary<WatchConstants.GattTarget, Action<UpdatedResponseEventArgs>> mCallbackMap = new Dictionary<WatchConstants.GattTarget, Action<UpdatedResponseEventArgs>>();

            public OneTimeConnectingWatchReader(ConnectingWatch watch)
            {
                mWatch = watch;
            }

            public void ReadCharacteristic(WatchConstants.GattTarget target, Action<UpdatedResponseEventArgs> callback)
            {
                mCallbackMap.Add(target, callback);
                mWatch.OnUpdatedResponse += OnUpdatedResponse;
                mWatch.ReadCharacteristic(target, -1);
            }

            private void OnUpdatedResponse(object sender, UpdatedResponseEventArgs args)
            {
                // The entry is removed and the handler detached before the callback runs, so a
                // response arriving during or after the callback is not delivered to it a second
                // time.
                if (mCallbackMap.ContainsKey(args.Target))
                {
                    var tmpCallback = mCallbackMap[args.Target];
                    mCallbackMap.Remove(args.Target);
                    mWatch.OnUpdatedResponse -= OnUpdatedResponse;
                    tmpCallback(args);
                }
            }
        }

        /// <summary>
        /// The write counterpart of the reader above. It is keyed by the target the data object
        /// reports, subscribes to OnWriteResponse for one write and detaches on the first matching
        /// response.
        /// </summary>
        private class OneTimeConnectingWatchWriter
        {
            private readonly ConnectingWatch mWatch;
            private readonly Dictionary<WatchConstants.GattTarget, Action<WriteResponseEventArgs>> mCallbackMap = new Dictionary<WatchConstants.GattTarget, Action<WriteResponseEventArgs>>();

            public OneTimeConnectingWatchWriter(ConnectingWatch watch)
            {
                mWatch = watch;
            }

            public void WriteCharacteristic(IWatchData data, Action<WriteResponseEventArgs> callback)
            {
                mCallbackMap.Add(data.Target, callback);
                mWatch.OnWriteResponse += OnWriteResponse;
                mWatch.WriteCharacteristic(data);
            }

            private void OnWriteResponse(object sender, WriteResponseEventArgs args)
            {
                if (mCallbackMap.ContainsKey(args.Target))
                {
                    var tmpCallback = mCallbackMap[args.Target];
                    mCallbackMap.Remove(args.Target);
                    mWatch.OnWriteResponse -= OnWriteResponse;
                    tmpCallback(args);
                }
            }
        }
    }
}
