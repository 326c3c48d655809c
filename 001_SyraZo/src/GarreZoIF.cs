/*
 * Singleton that reads and writes reminder settings on the currently connected watch over GATT and
 * reports the outcome through two events. Reading steps through reminders 1 to 5: for each one it
 * issues a name read and a setting read, and it moves on only after both responses arrive. Writing
 * sends the name and setting together and waits until both succeed. Handlers are subscribed when a
 * request starts and removed when it finishes or fails, and request progress lives in instance
 * fields reset at each start.
 */
using SyraZo.Native;
using System;
using System.Collections.Generic;

namespace SyraZo
{
    public class GarreZoIF
    {
        public static GarreZoIF Instance { get; } = new GarreZoIF();

        public event EventHandler<OnReminderSettingListResultsEventArgs> OnReminderSettingListResults = (f, e) => { };
        public event EventHandler<OnSendReminderSettingResultsEventArgs> OnSendReminderSettingResults = (f, e) => { };

        private ConnectingWatch mConnectingWatch;
        /// <summary>
        /// Number of reminders read in each request.
        /// </summary>
        private static readonly int ReminderCount = 5;
        private readonly BLEManager mBLEManager;
        private int mReadReminderCount = 0;
        /// <summary>
        /// Bitmask of writes still pending: 1 for the name, 2 for the setting.
        /// </summary>
        private int mWriteCharacteristicFlags = 0;
        private WatchReminderNameData mReminderNameData = null;
        private WatchSettingForReminderData mReminderSettingData = null;
        private List<ReminderData> mReminderList = null;
        private const int WriteReminderNameFlag = 1;
        private const int WriteReminderSettingFlag = 2;

        private GarreZoIF()
        {
            mBLEManager = BLEManager.Instance;
        }

        /// <summary>
        /// Without a connected watch, the event is raised at once with an empty list and a null
        /// Watch, and no reads are made.
        /// </summary>
        public void RequestRemiderSettingList()
        {
            mConnectingWatch = mBLEManager.ConnectingWatch;
            if (mConnectingWatch == null)
            {
                OnReminderSettingListResults(this,
                    new OnReminderSettingListResultsEventArgs()
                    {
                        ReminderList = new List<ReminderData>(),
                        Watch = null
                    });
                return;
            }
            mReadReminderCount = 1;
            mReminderList = new List<ReminderData>();
            mConnectingWatch.OnUpdatedResponse += OnUpdateResponse;
            ReadReminder(mReadReminderCount);
        }

        /// <summary>
        /// Clears both halves so the pair check waits for fresh data for this reminder number.
        /// </summary>
        private void ReadReminder(int ReminderNo)
        {
            mReminderNameData = null;
            mReminderSettingData = null;
            mConnectingWatch.ReadCharacteristic(WatchConstants.GattTarget.ReminderName, ReminderNo);
            mConnectingWatch.ReadCharacteristic(WatchConstants.GattTarget.ReminderSetting, ReminderNo);
        }

        public void SendReminderSetting(WatchReminderNameData reminderNameData, WatchSettingForReminderData settingForReminderData)
        {
            mConnectingWatch = mBLEManager.ConnectingWatch;
            if (mConnectingWatch == null)
            {
                OnSendReminderSettingResults(this,
                    new OnSendReminderSettingResultsEventArgs()
                    {
                        Results = false,
                        Watch = null
                    });
                return;
            }
            // Both bits are set (1|2 = 3) before writing, so OnWriteResponse can tell when both
            // have succeeded, whichever response arrives first.
            mWriteCharacteristicFlags = WriteReminderNameFlag | WriteReminderSettingFlag;
            mConnectingWatch.OnWriteResponse += OnWriteResponse;
            mConnectingWatch.WriteCharacteristic(reminderNameData);
            mConnectingWatch.WriteCharacteristic(settingForReminderData);
        }

        /// <summary>
        /// Returns Disconnected when no watch is connecting or when the connecting watch has a
        /// different identifier.
        /// </summary>
        public Native.ConnectionState GetWatchStatus(string watchIdentifier)
        {
            ConnectingWatch watch = mBLEManager.ConnectingWatch;

            if (watch == null || watch.Identifier != watchIdentifier)
            {
                return Native.ConnectionState.Disconnected;
            }
            else
            {
                return watch.ConnectionState;
            }
        }

        /// <summary>
        /// The update event also carries other GATT targets, so only reminder name and setting
        /// responses are handled here.
        /// </summary>
        private void OnUpdateResponse(object sender, UpdatedResponseEventArgs e)
        {
            if (e.Target != WatchConstants.GattTarget.ReminderName && e.Target != WatchConstants.GattTarget.ReminderSetting)
            {
                return;
            }
            if (e.Result == WatchConstants.GattResult.Success)
            {
                if (e.Target == WatchConstants.GattTarget.ReminderName)
                {
                    mReminderNameData = new WatchReminderNameData(e.Value);
                }
                else if (e.Target == WatchConstants.GattTarget.ReminderSetting)
                {
                    mReminderSettingData = new WatchSettingForReminderData(e.Value);
                }
                // Once both halves are present, the pair is appended. The count starts at 1, so
                // after the fifth pair it becomes 6 and no further read is issued.
                if (mReminderNameData != null && mReminderSettingData != null)
                {
                    ReminderData reminderData = default(ReminderData);
                    reminderData.ReminderNameData = mReminderNameData;
                    reminderData.SettingForReminderData = mReminderSettingData;
                    mReminderList.Add(reminderData);
                    mReadReminderCount++;
                    if (mReadReminderCount <= ReminderCount)
                    {
                        // Continue to read data
                        ReadReminder(mReadReminderCount);
                    }
                }
                // Checked outside the pair branch, but it only becomes true after the fifth pair
                // raises the count to 6; then the full list is reported and the handler is
                // removed.
                if (mReadReminderCount > ReminderCount)
                {
                    // It is the last reading and terminate this processing
                    OnReminderSettingListResults(this,
                        new OnReminderSettingListResultsEventArgs()
                        {
                            ReminderList = mReminderList,
                            Watch = mConnectingWatch
                        });
                    mConnectingWatch.OnUpdatedResponse -= OnUpdateResponse;
                }
            }
            else
            {
                // Any failed read discards the partial list, reports an empty one and ends the
                // request.
                OnReminderSettingListResults(this,
                    new OnReminderSettingListResultsEventArgs()
                    {
                        ReminderList = new List<ReminderData>(),
                        Watch = mConnectingWatch
                    });
                mConnectingWatch.OnUpdatedResponse -= OnUpdateResponse;
            }
        }

        private void OnWriteResponse(object sender, WriteResponseEventArgs e)
        {
            if (e.Target != WatchConstants.GattTarget.ReminderName && e.Target != WatchConstants.GattTarget.ReminderSetting)
            {
                return;
            }
            if (e.Result == WatchConstants.GattResult.Success)
            {
                if (e.Target == WatchConstants.GattTarget.ReminderName)
                {
                    // Clears this response's bit; for example, 3 & ~1 leaves 2, meaning the
                    // setting write is still pending.
                    mWriteCharacteristicFlags &= ~WriteReminderNameFlag;
                }
                else if (e.Target == WatchConstants.GattTarget.ReminderSetting)
                {
                    mWriteCharacteristicFlags &= ~WriteReminderSettingFlag;
                }
                if (mWriteCharacteristicFlags == 0)
                {
                    // It is the last writing and terminate this processing
                    OnSendReminderSettingResults(this,
                        new OnSendReminderSettingResultsEventArgs()
                        {
                            Results = true,
                            Watch = mConnectingWatch
                        });
                    mConnectingWatch.OnWriteResponse -= OnWriteResponse;
                }
            }
            else
            {
                // Any failed write reports false immediately and removes the handler, so the other
                // write's response is no longer observed.
                OnSendReminderSettingResults(this,
                    new OnSendReminderSettingResultsEventArgs()
                    {
                        Results = false,
                        Watch = mConnectingWatch
                    });
                mConnectingWatch.OnWriteResponse -= OnWriteResponse;
            }
        }
    }
}
