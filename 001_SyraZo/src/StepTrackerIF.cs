/*
 * Carries app requests to the watch currently held by BLEManager and reports every outcome through
 * events rather than return values. Apart from GetWatchStatus, each public method first checks
 * that a watch is connected and that its Identifier matches the caller's. If not, it raises its
 * result event at once with Results false and Watch null. Timer and stopwatch settings are
 * converted between colon-separated strings and watch setting objects, then written or read
 * through short-lived reader and writer helpers whose callbacks raise the events. Exercise and
 * split log data instead arrive later through WatchDataManager's transmit-completed event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SyraZo.Native;
namespace SyraZo
{
	public class StepTrackerIF
	{
		/// <summary>
		/// Every event starts with an empty delegate, so the raise calls below need no null check.
		/// </summary>
		public event EventHandler<OnIntervalTimerDataResultsEventArgs> OnIntervalTimerDataResults = delegate
		{
		};

		public event EventHandler<OnSendIntervalTimerDataEventArgs> OnSendIntervalTimerData = delegate
		{
		};

		public event EventHandler<OnSendStepTrackerDataResultsEventArgs> OnSendStepTrackerDataResults = delegate
		{
		};

		public event EventHandler<OnStopWatchDataResultsEventArgs> OnStopWatchDataResults = delegate
		{
		};

		public event EventHandler<OnSendStopWatchDataEventArgs> OnSendStopWatchData = delegate
		{
		};

		public event EventHandler<OnSendStopWatchLogDataEventArgs> OnSendStopWatchLogData = delegate
		{
		};

		public event EventHandler<OnSettingDataResultsEventArgs> OnSettingDataResults = delegate
		{
		};

		/// <summary>
		/// The handler is attached once here and never detached in this class, so transmit results
		/// keep arriving for the lifetime of the single instance.
		/// </summary>
		private StepTrackerIF()
		{
			this.mWatchDataManager = WatchDataManager.Instance;
			this.mWatchDataManager.OnWatchDataTransmitCompleted += this.OnWatchDataTransmitCompleted;
			this.mBLEManager = BLEManager.Instance;
		}

		/// <summary>
		/// Routes a finished data transmit by kind: Exercise goes to OnSendStepTrackerDataResults
		/// and Split goes to OnSendStopWatchLogData. Any other WatchData kind raises nothing.
		/// </summary>
		private void OnWatchDataTransmitCompleted(object sender, OnWatchDataTransmitCompletedEventArgs args)
		{
			ConnectingWatch connectingWatch = this.mBLEManager.ConnectingWatch;
			// With no connected watch, the result is logged and dropped, so subscribers get no
			// event at all.
			if (connectingWatch == null)
			{
				Log.Warn(Library.TAG, "StepTrackerIF.OnWatchDataTransmitCompleted() connecting watch is null.", Array.Empty<object>());
				return;
			}
			if (args.WatchData == WatchData.Exercise)
			{
				// The payload is parsed only on success; on failure subscribers get Results false
				// and a null data object, but Watch is still set.
				WatchDataForExercise watchDataForExercise = args.Success ? new WatchDataForExercise(args.Value) : null;
				this.OnSendStepTrackerDataResults(this, new OnSendStepTrackerDataResultsEventArgs
				{
					Results = args.Success,
					WatchDataForExercise = watchDataForExercise,
					Watch = connectingWatch
				});
				return;
			}
			if (args.WatchData == WatchData.Split)
			{
				WatchDataForSplitMultiRecord watchDataForSplitMultiRecord = args.Success ? new WatchDataForSplitMultiRecord(args.Value) : null;
				this.OnSendStopWatchLogData(this, new OnSendStopWatchLogDataEventArgs
				{
					Results = args.Success,
					WatchDataForSplit = watchDataForSplitMultiRecord,
					Watch = connectingWatch
				});
			}
		}

		/// <summary>
		/// Writes the repeat count and five interval items to the watch's program timer setting.
		/// The outcome comes back only through OnIntervalTimerDataResults.
		/// </summary>
		public void GetIntervalTimerData(IntervalData intervalData, string deviceIdentifier)
		{
			ConnectingWatch watch = this.mBLEManager.ConnectingWatch;
			// A missing watch or a different watch fails synchronously, before anything is parsed
			// or written.
			if (watch == null || watch.Identifier != deviceIdentifier)
			{
				this.OnIntervalTimerDataResults(this, new OnIntervalTimerDataResultsEventArgs
				{
					Results = false,
					Watch = null
				});
				return;
			}
			WatchSettingForProgramTMRData watchSettingForProgramTMRData = new WatchSettingForProgramTMRData();
			watchSettingForProgramTMRData.Repeat = intervalData.SetCount;
			// Each ItemNVal is expected as "mm:ss". For example, "05:30" splits into two parts and
			// becomes Minute 5, Second 30. A string without exactly one colon, such as "5" or
			// "1:2:3", becomes 0 minutes 0 seconds. A non-numeric part makes uint.Parse throw, and
			// a null string throws on Split; both happen before any write starts.
			string[] array = intervalData.Item1Val.Split(new char[]
			{
				':'
			});
			string[] array2 = intervalData.Item2Val.Split(new char[]
			{
				':'
			});
			string[] array3 = intervalData.Item3Val.Split(new char[]
			{
				':'
			});
			string[] array4 = intervalData.Item4Val.Split(new char[]
			{
				':'
			});
			string[] array5 = intervalData.Item5Val.Split(new char[]
			{
				':'
			});
			// Slots 1 to 5 match Item1 to Item5 in order. Beep is a direct cast of the ItemNId
			// value, with no range check.
			watchSettingForProgramTMRData.SetProgramTimerInfo(1U, new ProgramTimerInfo
			{
				Beep = (ProgramTimerBeep)intervalData.Item1Id,
				Minute = (uint)((array.Length == 2) ? uint.Parse(array[0]) : 0),
				Second = (uint)((array.Length == 2) ? uint.Parse(array[1]) : 0)
			});
			watchSettingForProgramTMRData.SetProgramTimerInfo(2U, new ProgramTimerInfo
			{
				Beep = (ProgramTimerBeep)intervalData.Item2Id,
				Minute = (uint)((array2.Length == 2) ? uint.Parse(array2[0]) : 0),
				Second = (uint)((array2.Length == 2) ? uint.Parse(array2[1]) : 0)
			});
			watchSettingForProgramTMRData.SetProgramTimerInfo(3U, new ProgramTimerInfo
			{
				Beep = (ProgramTimerBeep)intervalData.Item3Id,
				Minute = (uint)((array3.Length == 2) ? uint.Parse(array3[0]) : 0),
				Second = (uint)((array3.Length == 2) ? uint.Parse(array3[1]) : 0)
			});
			watchSettingForProgramTMRData.SetProgramTimerInfo(4U, new ProgramTimerInfo
			{
				Beep = (ProgramTimerBeep)intervalData.Item4Id,
				Minute = (uint)((array4.Length == 2) ? uint.Parse(array4[0]) : 0),
				Second = (uint)((array4.Length == 2) ? uint.Parse(array4[1]) : 0)
			});
			watchSettingForProgramTMRData.SetProgramTimerInfo(5U, new ProgramTimerInfo
			{
				Beep = (ProgramTimerBeep)intervalData.Item5Id,
				Minute = (uint)((array5.Length == 2) ? uint.Parse(array5[0]) : 0),
				Second = (uint)((array5.Length == 2) ? uint.Parse(array5[1]) : 0)
			});
			// A new writer is made per call, so each write has its own callback. Results is true
			// only when the watch answers GattResult.Success.
			StepTrackerIF.OneTimeConnectingWatchWriter oneTimeConnectingWatchWriter = new StepTrackerIF.OneTimeConnectingWatchWriter(watch);
			oneTimeConnectingWatchWriter.WriteCharacteristic(watchSettingForProgramTMRData, delegate(WriteResponseEventArgs args)
			{
				this.OnIntervalTimerDataResults(StepTrackerIF.Instance, new OnIntervalTimerDataResultsEventArgs
				{
					Results = (args.Result == WatchConstants.GattResult.Success),
					Watch = watch
				});
			});
		}

		/// <summary>
		/// Reads the program timer setting from the watch and turns it back into IntervalData,
		/// delivered through OnSendIntervalTimerData. Minutes and seconds are padded to two digits:
		/// 5 and 7 give "05:07", while a value such as 125 prints in full as "125".
		/// </summary>
		public void ReadIntervalTimerData(string deviceIdentifier)
		{
			ConnectingWatch watch = this.mBLEManager.ConnectingWatch;
			if (watch == null || watch.Identifier != deviceIdentifier)
			{
				this.OnSendIntervalTimerData(this, new OnSendIntervalTimerDataEventArgs
				{
					Results = false,
					IntervalData = default(IntervalData),
					Watch = null
				});
				return;
			}
			StepTrackerIF.OneTimeConnectingWatchReader oneTimeConnectingWatchReader = new StepTrackerIF.OneTimeConnectingWatchReader(watch);
			oneTimeConnectingWatchReader.ReadCharacteristic(WatchConstants.GattTarget.ProgramTMRSetting, delegate(UpdatedResponseEventArgs args)
			{
				// Left at its default on a failed read, so subscribers then get Results false with
				// default IntervalData but a non-null Watch.
				IntervalData intervalData = default(IntervalData);
				if (args.Result == WatchConstants.GattResult.Success)
				{
					WatchSettingForProgramTMRData watchSettingForProgramTMRData = new WatchSettingForProgramTMRData(args.Value);
					intervalData.SetCount = watchSettingForProgramTMRData.Repeat;
					ProgramTimerInfo programTimerInfo = watchSettingForProgramTMRData.GetProgramTimerInfo(1U);
					ProgramTimerInfo programTimerInfo2 = watchSettingForProgramTMRData.GetProgramTimerInfo(2U);
					ProgramTimerInfo programTimerInfo3 = watchSettingForProgramTMRData.GetProgramTimerInfo(3U);
					ProgramTimerInfo programTimerInfo4 = watchSettingForProgramTMRData.GetProgramTimerInfo(4U);
					ProgramTimerInfo programTimerInfo5 = watchSettingForProgramTMRData.GetProgramTimerInfo(5U);
					intervalData.Item1Id = (byte)programTimerInfo.Beep;
					intervalData.Item1Val = string.Format("{0:00}:{1:00}", programTimerInfo.Minute, programTimerInfo.Second);
					intervalData.Item2Id = (byte)programTimerInfo2.Beep;
					intervalData.Item2Val = string.Format("{0:00}:{1:00}", programTimerInfo2.Minute, programTimerInfo2.Second);
					intervalData.Item3Id = (byte)programTimerInfo3.Beep;
					intervalData.Item3Val = string.Format("{0:00}:{1:00}", programTimerInfo3.Minute, programTimerInfo3.Second);
					intervalData.Item4Id = (byte)programTimerInfo4.Beep;
					intervalData.Item4Val = string.Format("{0:00}:{1:00}", programTimerInfo4.Minute, programTimerInfo4.Second);
					intervalData.Item5Id = (byte)programTimerInfo5.Beep;
					intervalData.Item5Val = string.Format("{0:00}:{1:00}", programTimerInfo5.Minute, programTimerInfo5.Second);
				}
				this.OnSendIntervalTimerData(this, new OnSendIntervalTimerDataEventArgs
				{
					Results = (args.Result == WatchConstants.GattResult.Success),
					IntervalData = intervalData,
					Watch = watch
				});
			});
		}

		/// <summary>
		/// Writes the enable flag and ten target times to the watch's stopwatch target-time
		/// setting, with the result raised through OnStopWatchDataResults.
		/// </summary>
		public void GetStopWatchData(StopWatchData stopWatchData, string deviceIdentifier)
		{
			ConnectingWatch watch = this.mBLEManager.ConnectingWatch;
			if (watch == null || watch.Identifier != deviceIdentifier)
			{
				this.OnStopWatchDataResults(this, new OnStopWatchDataResultsEventArgs
				{
					Results = false,
					Watch = null
				});
				return;
			}
			WatchSettingForSTWTargetTimeData watchSettingForSTWTargetTimeData = new WatchSettingForSTWTargetTimeData();
			watchSettingForSTWTargetTimeData.EnableTargetTime = stopWatchData.Enable;
			// Each ItemNVal must split into exactly three parts, "hh:mm:ss". For example,
			// "01:02:03" gives Hour 1, Minute 2, Second 3. A two-part value such as "02:03"
			// becomes all zeros rather than minutes and seconds. Non-numeric parts make uint.Parse
			// throw before anything is written.
			string[] array = stopWatchData.Item1Val.Split(new char[]
			{
				':'
			});
			string[] array2 = stopWatchData.Item2Val.Split(new char[]
			{
				':'
			});
			string[] array3 = stopWatchData.Item3Val.Split(new char[]
			{
				':'
			});
			string[] array4 = stopWatchData.Item4Val.Split(new char[]
			{
				':'
			});
			string[] array5 = stopWatchData.Item5Val.Split(new char[]
			{
				':'
			});
			string[] array6 = stopWatchData.Item6Val.Split(new char[]
			{
				':'
			});
			string[] array7 = stopWatchData.Item7Val.Split(new char[]
			{
				':'
			});
			string[] array8 = stopWatchData.Item8Val.Split(new char[]
			{
				':'
			});
			string[] array9 = stopWatchData.Item9Val.Split(new char[]
			{
				':'
			});
			string[] array10 = stopWatchData.Item10Val.Split(new char[]
			{
				':'
			});
			// Slot numbers 1 to 10 map one-to-one onto Item1Val to Item10Val.
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(1U, new STWTargetTimeInfo
			{
				Hour = (uint)((array.Length == 3) ? uint.Parse(array[0]) : 0),
				Minute = (uint)((array.Length == 3) ? uint.Parse(array[1]) : 0),
				Second = (uint)((array.Length == 3) ? uint.Parse(array[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(2U, new STWTargetTimeInfo
			{
				Hour = (uint)((array2.Length == 3) ? uint.Parse(array2[0]) : 0),
				Minute = (uint)((array2.Length == 3) ? uint.Parse(array2[1]) : 0),
				Second = (uint)((array2.Length == 3) ? uint.Parse(array2[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(3U, new STWTargetTimeInfo
			{
				Hour = (uint)((array3.Length == 3) ? uint.Parse(array3[0]) : 0),
				Minute = (uint)((array3.Length == 3) ? uint.Parse(array3[1]) : 0),
				Second = (uint)((array3.Length == 3) ? uint.Parse(array3[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(4U, new STWTargetTimeInfo
			{
				Hour = (uint)((array4.Length == 3) ? uint.Parse(array4[0]) : 0),
				Minute = (uint)((array4.Length == 3) ? uint.Parse(array4[1]) : 0),
				Second = (uint)((array4.Length == 3) ? uint.Parse(array4[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(5U, new STWTargetTimeInfo
			{
				Hour = (uint)((array5.Length == 3) ? uint.Parse(array5[0]) : 0),
				Minute = (uint)((array5.Length == 3) ? uint.Parse(array5[1]) : 0),
				Second = (uint)((array5.Length == 3) ? uint.Parse(array5[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(6U, new STWTargetTimeInfo
			{
				Hour = (uint)((array6.Length == 3) ? uint.Parse(array6[0]) : 0),
				Minute = (uint)((array6.Length == 3) ? uint.Parse(array6[1]) : 0),
				Second = (uint)((array6.Length == 3) ? uint.Parse(array6[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(7U, new STWTargetTimeInfo
			{
				Hour = (uint)((array7.Length == 3) ? uint.Parse(array7[0]) : 0),
				Minute = (uint)((array7.Length == 3) ? uint.Parse(array7[1]) : 0),
				Second = (uint)((array7.Length == 3) ? uint.Parse(array7[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(8U, new STWTargetTimeInfo
			{
				Hour = (uint)((array8.Length == 3) ? uint.Parse(array8[0]) : 0),
				Minute = (uint)((array8.Length == 3) ? uint.Parse(array8[1]) : 0),
				Second = (uint)((array8.Length == 3) ? uint.Parse(array8[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(9U, new STWTargetTimeInfo
			{
				Hour = (uint)((array9.Length == 3) ? uint.Parse(array9[0]) : 0),
				Minute = (uint)((array9.Length == 3) ? uint.Parse(array9[1]) : 0),
				Second = (uint)((array9.Length == 3) ? uint.Parse(array9[2]) : 0)
			});
			watchSettingForSTWTargetTimeData.SetSTWTargetTimeInfo(10U, new STWTargetTimeInfo
			{
				Hour = (uint)((array10.Length == 3) ? uint.Parse(array10[0]) : 0),
				Minute = (uint)((array10.Length == 3) ? uint.Parse(array10[1]) : 0),
				Second = (uint)((array10.Length == 3) ? uint.Parse(array10[2]) : 0)
			});
			// The callback reports success only for GattResult.Success and always carries the
			// watch that was checked above.
			StepTrackerIF.OneTimeConnectingWatchWriter oneTimeConnectingWatchWriter = new StepTrackerIF.OneTimeConnectingWatchWriter(watch);
			oneTimeConnectingWatchWriter.WriteCharacteristic(watchSettingForSTWTargetTimeData, delegate(WriteResponseEventArgs args)
			{
				this.OnStopWatchDataResults(StepTrackerIF.Instance, new OnStopWatchDataResultsEventArgs
				{
					Results = (args.Result == WatchConstants.GattResult.Success),
					Watch = watch
				});
			});
		}

		/// <summary>
		/// Reads the stopwatch target-time setting and formats each slot as "hh:mm:ss", so 1, 2, 3
		/// become "01:02:03". The result goes to OnSendStopWatchData.
		/// </summary>
		public void ReadStopWatchData(string deviceIdentifier)
		{
			ConnectingWatch watch = this.mBLEManager.ConnectingWatch;
			if (watch == null || watch.Identifier != deviceIdentifier)
			{
				this.OnSendStopWatchData(this, new OnSendStopWatchDataEventArgs
				{
					Results = false,
					StopWatchData = default(StopWatchData),
					Watch = null
				});
				return;
			}
			StepTrackerIF.OneTimeConnectingWatchReader oneTimeConnectingWatchReader = new StepTrackerIF.OneTimeConnectingWatchReader(watch);
			oneTimeConnectingWatchReader.ReadCharacteristic(WatchConstants.GattTarget.STWTargetTimeSetting, delegate(UpdatedResponseEventArgs args)
			{
				// Stays at its default when the read fails, so Enable and all ten strings keep
				// default values while Results is false.
				StopWatchData stopWatchData = default(StopWatchData);
				if (args.Result == WatchConstants.GattResult.Success)
				{
					WatchSettingForSTWTargetTimeData watchSettingForSTWTargetTimeData = new WatchSettingForSTWTargetTimeData(args.Value);
					stopWatchData.Enable = watchSettingForSTWTargetTimeData.EnableTargetTime;
					STWTargetTimeInfo stwtargetTimeInfo = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(1U);
					STWTargetTimeInfo stwtargetTimeInfo2 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(2U);
					STWTargetTimeInfo stwtargetTimeInfo3 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(3U);
					STWTargetTimeInfo stwtargetTimeInfo4 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(4U);
					STWTargetTimeInfo stwtargetTimeInfo5 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(5U);
					STWTargetTimeInfo stwtargetTimeInfo6 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(6U);
					STWTargetTimeInfo stwtargetTimeInfo7 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(7U);
					STWTargetTimeInfo stwtargetTimeInfo8 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(8U);
					STWTargetTimeInfo stwtargetTimeInfo9 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(9U);
					STWTargetTimeInfo stwtargetTimeInfo10 = watchSettingForSTWTargetTimeData.GetSTWTargetTimeInfo(10U);
					stopWatchData.Item1Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo.Hour, stwtargetTimeInfo.Minute, stwtargetTimeInfo.Second);
					stopWatchData.Item2Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo2.Hour, stwtargetTimeInfo2.Minute, stwtargetTimeInfo2.Second);
					stopWatchData.Item3Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo3.Hour, stwtargetTimeInfo3.Minute, stwtargetTimeInfo3.Second);
					stopWatchData.Item4Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo4.Hour, stwtargetTimeInfo4.Minute, stwtargetTimeInfo4.Second);
					stopWatchData.Item5Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo5.Hour, stwtargetTimeInfo5.Minute, stwtargetTimeInfo5.Second);
					stopWatchData.Item6Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo6.Hour, stwtargetTimeInfo6.Minute, stwtargetTimeInfo6.Second);
					stopWatchData.Item7Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo7.Hour, stwtargetTimeInfo7.Minute, stwtargetTimeInfo7.Second);
					stopWatchData.Item8Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo8.Hour, stwtargetTimeInfo8.Minute, stwtargetTimeInfo8.Second);
					stopWatchData.Item9Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo9.Hour, stwtargetTimeInfo9.Minute, stwtargetTimeInfo9.Second);
					stopWatchData.Item10Val = string.Format("{0:00}:{1:00}:{2:00}", stwtargetTimeInfo10.Hour, stwtargetTimeInfo10.Minute, stwtargetTimeInfo10.Second);
				}
				this.OnSendStopWatchData(this, new OnSendStopWatchDataEventArgs
				{
					Results = (args.Result == WatchConstants.GattResult.Success),
					StopWatchData = stopWatchData,
					Watch = watch
				});
			});
		}

		/// <summary>
		/// Only starts a Split transmit through WatchDataManager; nothing is raised here on
		/// success. The data later arrives via OnWatchDataTransmitCompleted, which raises
		/// OnSendStopWatchLogData. Only the identifier check raises a failure event directly.
		/// </summary>
		public void ReadStopWatchLogData(string deviceIdentifier)
		{
			ConnectingWatch connectingWatch = this.mBLEManager.ConnectingWatch;
			if (connectingWatch == null || connectingWatch.Identifier != deviceIdentifier)
			{
				this.OnSendStopWatchLogData(this, new OnSendStopWatchLogDataEventArgs
				{
					Results = false,
					WatchDataForSplit = null,
					Watch = null
				});
				return;
			}
			this.mWatchDataManager.StartWatchDataTransmit(deviceIdentifier, WatchData.Split, null);
		}

		/// <summary>
		/// Writes goal step, height and weight to the watch's exercise setting. Each value is cast
		/// to uint without a range check. The outcome is raised through OnSettingDataResults.
		/// </summary>
		public void GetSettingData(ProfileSetting profileSetting, string deviceIdentifier)
		{
			ConnectingWatch watch = this.mBLEManager.ConnectingWatch;
			if (watch == null || watch.Identifier != deviceIdentifier)
			{
				this.OnSettingDataResults(this, new OnSettingDataResultsEventArgs
				{
					Results = false,
					Watch = null
				});
				return;
			}
			WatchSettingForExerciseData watchSettingForExerciseData = new WatchSettingForExerciseData();
			watchSettingForExerciseData.GoalStep = (uint)profileSetting.GoalStep;
			watchSettingForExerciseData.Height = (uint)profileSetting.Height;
			watchSettingForExerciseData.Weight = (uint)profileSetting.Weight;
			StepTrackerIF.OneTimeConnectingWatchWriter oneTimeConnectingWatchWriter = new StepTrackerIF.OneTimeConnectingWatchWriter(watch);
			oneTimeConnectingWatchWriter.WriteCharacteristic(watchSettingForExerciseData, delegate(WriteResponseEventArgs args)
			{
				this.OnSettingDataResults(StepTrackerIF.Instance, new OnSettingDataResultsEventArgs
				{
					Results = (args.Result == WatchConstants.GattResult.Success),
					Watch = watch
				});
			});
		}

		/// <summary>
		/// Returns Disconnected whenever the current watch is not the one asked about, even if that
		/// other watch is itself connected.
		/// </summary>
		public ConnectionState GetWatchStatus(string watchIdentifier)
		{
			ConnectingWatch connectingWatch = this.mBLEManager.ConnectingWatch;
			if (connectingWatch == null || connectingWatch.Identifier != watchIdentifier)
			{
				return ConnectionState.Disconnected;
			}
			return connectingWatch.ConnectionState;
		}

		public static StepTrackerIF Instance { get; } = new StepTrackerIF();

		/// <summary>
		/// Source of the Exercise and Split transmit results handled above.
		/// </summary>
		private readonly WatchDataManager mWatchDataManager;

		/// <summary>
		/// Holds the one current ConnectingWatch that every request is checked against.
		/// </summary>
		private readonly BLEManager mBLEManager;

		/// <summary>
		/// Waits for a single read response from one watch. ReadCharacteristic records the callback
		/// for its target, subscribes to the watch's OnUpdatedResponse and starts the read. The
		/// first response whose Target has a recorded callback removes that entry, unsubscribes and
		/// runs the callback once. Responses for other targets are ignored while it waits.
		/// </summary>
		private class OneTimeConnectingWatchReader
		{
			public OneTimeConnectingWatchReader(ConnectingWatch watch)
			{
				this.mWatch = watch;
			}

			public void ReadCharacteristic(WatchConstants.GattTarget target, Action<UpdatedResponseEventArgs> callback)
			{
				// Dictionary.Add throws if the same target is added twice on one instance. Each
				// caller makes a fresh reader, so there is one entry.
				this.mCallbackMap.Add(target, callback);
				this.mWatch.OnUpdatedResponse += this.OnUpdatedResponse;
				this.mWatch.ReadCharacteristic(target, -1);
			}

			private void OnUpdatedResponse(object sender, UpdatedResponseEventArgs args)
			{
				if (this.mCallbackMap.ContainsKey(args.Target))
				{
					Action<UpdatedResponseEventArgs> action = this.mCallbackMap[args.Target];
					// The entry is removed and the handler detached before the callback runs, so a
					// later response for the same target no longer reaches this helper.
					this.mCallbackMap.Remove(args.Target);
					this.mWatch.OnUpdatedResponse -= this.OnUpdatedResponse;
					action(args);
				}
			}

			private readonly ConnectingWatch mWatch;

			/// <summary>
			/// Pending callback per GATT target; it is empty again once the matching response has
			/// been handled.
			/// </summary>
			private readonly Dictionary<WatchConstants.GattTarget, Action<UpdatedResponseEventArgs>> mCallbackMap = new Dictionary<WatchConstants.GattTarget, Action<UpdatedResponseEventArgs>>();
		}

		/// <summary>
		/// Same one-shot pattern as the reader, but for write responses. The callback is keyed by
		/// the written data's Target and matched against OnWriteResponse.
		/// </summary>
		private class OneTimeConnectingWatchWriter
		{
			public OneTimeConnectingWatchWriter(ConnectingWatch watch)
			{
				this.mWatch = watch;
			}

			public void WriteCharacteristic(IWatchData data, Action<WriteResponseEventArgs> callback)
			{
				// Registering before subscribing and writing means the callback is already in the
				// map when the response arrives.
				this.mCallbackMap.Add(data.Target, callback);
				this.mWatch.OnWriteResponse += this.OnWriteResponse;
				this.mWatch.WriteCharacteristic(data);
			}

			private void OnWriteResponse(object sender, WriteResponseEventArgs args)
			{
				if (this.mCallbackMap.ContainsKey(args.Target))
				{
					Action<WriteResponseEventArgs> action = this.mCallbackMap[args.Target];
					// Removal and unsubscribe happen before the callback, so the callback fires
					// once per write.
					this.mCallbackMap.Remove(args.Target);
					this.mWatch.OnWriteResponse -= this.OnWriteResponse;
					action(args);
				}
			}

			private readonly ConnectingWatch mWatch;

			private readonly Dictionary<WatchConstants.GattTarget, Action<WriteResponseEventArgs>> mCallbackMap = new Dictionary<WatchConstants.GattTarget, Action<WriteResponseEventArgs>>();
		}
	}
}
